/*
 * Runs the game's lifecycle as a scene singleton. Awake resets the static state, which survives
 * the level reload that ResetGame performs, and raises CurrentGameSequenceCount so that callbacks
 * still pending from a previous run can tell it has ended. Start opens and migrates save data,
 * loads the player context, then starts the login sequence either at once or after the start
 * button. Scene changes, friend visits and returning home all go through SwitchScene, which the
 * IsSwitchingScene and loadingFriendStreet flags guard against overlap. Pause, quit and reset
 * write pause and loft-leave times into OtherStatus, which ProcessBackgroundSales later turns into
 * offline sales.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;

using EVVEVEX;
using EVVEVEX.Promise;
using TallaZa.Data;

/// <summary>
/// Be sure to consider launching race condition when adding new OnXXReady() function.
/// </summary>
public class LSGameManager : SE9MonoBehaviour
{
	/// <summary>
	/// Cached singleton reference. Awake assigns it, and the Instance getter fills it by searching
	/// the scene when it is empty.
	/// </summary>
	private static LSGameManager instance;

	public LSConfiguration config;
	public string appVersion;

	/// <summary>
	/// scenes_id.None marks "not chosen yet". Awake stores None, and the CurrentScene getter turns
	/// None into Loft on its first read.
	/// </summary>
	private static scenes_id currentScene;

	/// <summary>
	/// Given in seconds to InvokeRepeating in MoveToLoft, both as the first delay and as the repeat
	/// period, so the first server save happens 180 s after the loft is shown.
	/// </summary>
	public const float SAVE_TO_SERVER_INTERVAL = 180f; // ３分間隔
	/// <summary>
	/// Level that ResetGame loads through Application.LoadLevel to restart the game.
	/// </summary>
	public const string SCENE_NAME_LOADING_TO_RESET = "LoadingToReset";
	
	/// <summary>
	/// Changed only through the GameState setter, so OnGameStateChanged fires exactly once for each
	/// real change.
	/// </summary>
	private static LSGameState gameState;
	public static event Action<LSGameState> OnGameStateChanged;
	
	private SceneCompositionData sceneConfig;

	/// <summary>
	/// Set to true as the last step of OnApplicationQuit.
	/// </summary>
	public static bool applicationQuit;
	/// <summary>
	/// True while the player's own street is shown and false during a friend visit.
	/// OnApplicationQuit, OnPaused, ResetGame and OnResumed_StartingPanel use it to decide whether
	/// to stamp times, save or show the starting panel.
	/// </summary>
	public static bool IsPlayerScene = true;

	/// <summary>
	/// Awake adds one on every scene load. The value is static, so after a ResetGame reload it
	/// differs from the value that ChangeFriendScene captured, and that callback chain stops.
	/// </summary>
	public static int CurrentGameSequenceCount { get; set; }

	/// <summary>
	/// Set by the OK button of the reboot dialog just before ResetGame. DoInitialSequence passes it
	/// to the login process and then clears it, so it applies to one start only.
	/// </summary>
	public static bool SkipNextServerSaveOnGameStart { get; private set; }
	/// <summary>
	/// Copied from ResetGame's argument. It is consumed and cleared by DoInitialSequence in the
	/// same way as the server-save flag.
	/// </summary>
	public static bool SkipNextMasterDataSyncOnGameStart { get; private set; }

	public Action OnSceneConstructed;
	public Action OnBackgroundSalesProcessed;
	
	#region PauseWhenUnityShouldQuitting

	/// <summary>
	/// True between a pause and the next resume. OnApplicationQuit skips its time stamps while this
	/// is true, because OnPaused has already written them.
	/// </summary>
	private bool isPausing;

	/// <summary>
	/// Raises the thread pool limits and never lowers them. Worker threads become at least 2 and
	/// completion-port threads at least 1000, so a current limit of 200 becomes 1000 while a limit
	/// of 2000 stays as it is.
	/// </summary>
	static LSGameManager()
	{
		// ApplicationNetworkLaunching前にIconなどの非同期処理がロックされないよう上限を上げておく
		int workerThreads, completionPortThreads;
		System.Threading.ThreadPool.GetMaxThreads(out workerThreads, out completionPortThreads);
		System.Threading.ThreadPool.SetMaxThreads(Math.Max(workerThreads, 2), Math.Max(completionPortThreads, 1000));
	}

	#endregion

    #region ToBeMovedToZeusClassWithGameSequenceCountVerification
	
	/// <summary>
	/// Static, so it survives the reload triggered by ResetGame(deleteSaveData: true). The next
	/// Awake then wipes the save data and clears the flag.
	/// </summary>
	private static bool deleteSaveDataOnAwake = false;	
	
	public LSTitleSplash titleSplash;

	private DateTime lastPausedTime;
	
	/// <summary>
	/// Awake sets this back to false on every load. Update will not show the reboot dialog until it
	/// is true again.
	/// </summary>
	private static bool wasPlayButtonPushed;
	public static event Action OnPlayButtonPushed;
	public static bool WasPlayButtonPushed
	{
		get { return wasPlayButtonPushed; }
		// Raises OnPlayButtonPushed only when the value actually changes, in either direction, so
		// the Awake reset to false also fires the event if the flag was true.
		set
		{
			if (wasPlayButtonPushed != value)
			{
				wasPlayButtonPushed = value;
				if (OnPlayButtonPushed != null)
					OnPlayButtonPushed();
			}
		}
	}

	/// <summary>
	/// Static, so the launch log is sent once per process and not again after a game reset.
	/// </summary>
	private static bool applicationLaunchedLogSent;

	#endregion

	private bool started;
	/// <summary>
	/// Stops a second OnResumed coroutine from running while one is still in progress.
	/// </summary>
	private bool resumingOnPlaying;
	
	public static LSConfiguration Config
	{
		// Goes through Instance, so it searches the scene if the singleton has not been cached
		// yet.
		get { return Instance.config; }
	}
	
	public static scenes_id CurrentScene
	{
		get
		{
			if (currentScene == scenes_id.None)
				currentScene = scenes_id.Loft;
			return currentScene;
		}
		internal set { currentScene = value; }
	}
	
	/// <summary>
	/// Player after Awake. During a friend visit it is Visitor or Friend, and GotoMyStreet sets it
	/// back to Player.
	/// </summary>
	public static DataType CurrentData { get; private set; }

	public static LSGameState GameState
	{
		get { return gameState; }
		private set
		{
			if (gameState != value)
			{
				gameState = value;
                if (OnGameStateChanged != null)
                    OnGameStateChanged(value);
			}
		}
	}

	public SceneCompositionData SceneConfig
	{
		// Loads the composition for the current scene on the first read and caches it. It does not
		// reload when the scene changes unless a new value is assigned.
		get
		{
			if (sceneConfig == null) 
				sceneConfig = GetSceneConfig(CurrentScene);
			
			return sceneConfig;
		}
		internal set
		{
			sceneConfig = value;
		}
	}
	
	public System.Exception ExceptionWhileLaunching { get; private set; }
	
	/// <summary>
	/// MainMenuCamera2D
	/// </summary>
	public UnityEngine.GameObject MainMenu2dCamera { get; private set; }
	/// <summary>
	/// StaticCamera2D
	/// </summary>
	public UnityEngine.GameObject StaticUI2dCamera { get; private set; }
	/// <summary>
	/// StatusBarCamera2D
	/// </summary>
	public UnityEngine.GameObject StatusBar2dCamera { get; private set; }

	/// <summary>
	/// Foreground3D-Camara
	/// </summary>
	public UnityEngine.GameObject Foreground3dCamera { get; private set; }
	/// <summary>
	/// Foreground3D-Camara_Panel_ForegroundCharacters
	/// </summary>
	public UnityEngine.GameObject ForegroundCharacters { get; private set; }
	
	/// <summary>
	/// 2DIconCamera
	/// </summary>
	public UnityEngine.GameObject Icon2dCamera { get; private set; }
	
	public UnityEngine.GameObject FlyingObject { get; private set; }
	public UnityEngine.GameObject ForegroundFlyingObject { get; private set; }

	public static TallaZa.Data.GameContext GameContext
	{
		get
		{
			// Returns null before Awake has created the context manager or when there is no
			// instance. SaveToServer and ResetGame check for this null.
			if (Instance == null || Instance.gameContextManager == null)
				return null;
			return Instance.gameContextManager.GameContext;
		}
	}

	#region PrefabReferences
	
	[HideInInspector]
	public UnityEngine.GameObject backGround;
	public UnityEngine.GameObject backgroundManagerPrefab;
	public UnityEngine.GameObject buildingManagerPrefab;
	public UnityEngine.GameObject characterManagerPrefab;
	public KeseranPasaranGameManager keseranPasaranGameManagerPrefab;
	public HarapekoManager harapekoManagerPrefab;
	[HideInInspector]
	public UnityEngine.GameObject decoFloor;
	[HideInInspector]
	public UnityEngine.GameObject floor;
	
	[HideInInspector]
	public UnityEngine.GameObject mainMenu;
	
	[HideInInspector]
	public UnityEngine.GameObject root3dPanel;
	
	//背景関連
	[HideInInspector]
	public CelestialObjectController celestialObject;

	public UnityEngine.GameObject sectionGeneratorPrefab;
	public UnityEngine.GameObject sectionManagerPrefab;

	[HideInInspector]
	public UnityEngine.GameObject scrollObject;
	[HideInInspector]
	public UnityEngine.GameObject leftScrollObject;
	[HideInInspector]
	public UnityEngine.GameObject rightScrollObject;
	
	public UnityEngine.GameObject uiroot2DPrefab;
	public UnityEngine.GameObject uiroot2DforIconsPrefab;
	public UnityEngine.GameObject uiroot3DPrefab;
	public UnityEngine.GameObject uirootForeground3DPrefab;
	public UnityEngine.GameObject uiRootMiniGameFieldPrefab;
	
	[HideInInspector]
	public UnityEngine.GameObject main3dCamera;
	
	[HideInInspector]
	public UnityEngine.GameObject characters;
	[HideInInspector]
	public UnityEngine.GameObject buildings;

	[HideInInspector]
	public UnityEngine.GameObject wallpaper;
	/// <summary>
	/// 格子状の星空背景（オブジェクトごと移動させないためにfloorから駒に分割）
	/// </summary>
	public UnityEngine.GameObject celestialObjectPrefab;

	[HideInInspector]
	public FingerGestures fingerGestures;
	/// <summary>
	/// アイコン用2Dカメラ
	/// </summary>
	public UICamera iconCamera;
	#endregion
	
	public bool isFirstSceneChangeDone = false;
	
	private static int nowUserId;

	TallaZa.Data.GameContextManager gameContextManager;
	
	public MissionManager missionManager;

	LSSectionManager _sectionManager;
	/// <summary>
	/// Returns null until ConstructScene has assigned the backing field.
	/// </summary>
	public static LSSectionManager sectionManager { get { return Instance._sectionManager; } }
	
	LSTileGenerator _tileGenerator;
	/// <summary>
	/// Filled by a scene search in ConstructScene, so it is null until then.
	/// </summary>
	public static LSTileGenerator TileGenerator { get { return Instance._tileGenerator; } }

	LSBackGroundManager _backGroundManager;
	public static LSBackGroundManager BackGroundGenerator { get { return Instance._backGroundManager; } }

	LSSceneController sceneController;
	
	public bool IsSwitchingScene { get; private set; }

	public Tutor tutorPrefab;

	#region SingletonAccesser
	public static LSGameManager Instance
	{
		get
		{
			// Falls back to searching the scene when the cached reference is empty. It returns
			// null if no LSGameManager exists.
			if (instance == null)
			{
				instance = FindObjectOfType(typeof(LSGameManager)) as LSGameManager;
			}
			return instance;
		}
	}
	#endregion
	
	private void Awake()
	{
		// The dispatcher and log callback are set up first, so that logs and errors from the later
		// steps go through HandleUnityLog.
		UniRx.MainThreadDispatcher.Initialize();
		Application.RegisterLogCallback(HandleUnityLog);

		SE9Logger.SetLogLevel(config.logLevel);
		SE9Logger.SetOutputMode(config.logOutputMode);
		
		// Static state is reset here because it keeps its values across the LoadLevel performed by
		// ResetGame.
		instance = this;
		CurrentData = DataType.Player;
		GameState = LSGameState.Launching;
		
		IsPlayerScene = true;

		currentScene = scenes_id.None;
		WasPlayButtonPushed = false;
		gameContextManager = new TallaZa.Data.GameContextManager();
		
		if (deleteSaveDataOnAwake)
		{
			// Wipes sync data, registration, asset bundles and the user, support and cache
			// folders. It runs only when a reset asked for it, then clears the flag so the wipe
			// happens once.
			SyncDataManager.Instance.ResetSyncData();
			PlayerRegistrationDataManager.Instance.ResetRegistrationData();
			SE9AssetBundleManager.DeleteAll();
			SE9IOHelper.DeleteFilesUnderDirectory(SE9IOHelper.GetUserDataPath());
			SE9IOHelper.DeleteFilesUnderDirectory(SE9IOHelper.GetSupportDataPath());
			SE9IOHelper.DeleteFilesUnderDirectory(SE9IOHelper.GetCachePath());
			deleteSaveDataOnAwake = false;
		}

		// SetFps always returns 30.
		Application.targetFrameRate = SetFps();
		HSPCore.CreateInstance(
			LSHSPGameInfomation.GameNo,
			LSHSPGameInfomation.GameName,
			this.appVersion
		);

		// Unloads both asset bundle managers so that bundles from a run before a reset are not
		// reused.
		SE9AssetBundleManager.UnloadAll(true);
		SE9Singleton<LSAssetBundleManager>.Instance.UnloadAll(true);
		
		CurrentGameSequenceCount += 1;
	}
	
	private void Start()
	{
		this.started = true;

		// TryCoroutine runs _Start and passes any exception to the common start-failure handler.
		TryCoroutine(this._Start(), CommonExceptionHandlers.OnUnexpectedExceptionWhileStartingGame);
	}

	/// <summary>
	/// Each `yield return null` spreads the work over frames. Order matters here: old data is
	/// relocated before the folders are ensured, the save connection is opened before Migrate, and
	/// the context is created before the player's language is read.
	/// </summary>
	private IEnumerator _Start()
	{		
		SE9Singleton<LSAssetBundleLoadErrorHandler>.Instance.Initialize();
		yield return null;
		
		LSSaveDataMigrator.RelocateDataFor1_2_1();
		LSSaveDataMigrator.RelocateAssetBundlesInCacheDir();
		EnsureSaveDataDirectory();
		yield return null;
		
		SaveDataConnectionProvider.Open(true);
		LSSaveDataMigrator.Migrate();
		yield return null;

		this.InstancePlayerGameInfomation();
		
		var player = GameContext.Player;
		// A first launch has no saved player yet, so the device language chooses the fonts.
		LSUserLanguage lang = (player != null) ? player.Language : LSUserLanguage.CurrentDeviceLanguage;
		LSFontManager.Instance.LoadFonts(lang);
		
		LSLocalization.Initialize();

		if (!LSGameManager.applicationLaunchedLogSent)
		{
			APISingletonModel<LogActionAPI>.Instance.LogApplicationLaunched();
			LSGameManager.applicationLaunchedLogSent = true;
		}
		yield return null;
		
		LSErrorReport.SendCrashReportIfExists();
		
		this.InitializeLaunchTimeReporter();
		SE9Singleton<LaunchTimeReporter>.Instance.OnGameManagerInitializationFinished();

		// A registered player logs in at once. A new player must press the start button first.
		if (this.IsPlayerRegistered())
		{
			titleSplash.SetGameStartButtonActive(false);
			TryCoroutine(this.DoInitialSequence(), CommonExceptionHandlers.OnUnexpectedExceptionWhileStartingGame);
		}
		else
		{
			titleSplash.SetGameStartButtonActive(true);
			// The button is hidden as soon as it is clicked, so the initial sequence does not
			// start twice from repeated clicks.
			titleSplash.OnGameStartButtonClick += _ => 
			{
				titleSplash.SetGameStartButtonActive(false);
				TryCoroutine(this.DoInitialSequence(), CommonExceptionHandlers.OnUnexpectedExceptionWhileStartingGame);
			};
		}

		// Counts every Start, including the ones after a reset. AppRatingSetup needs at least 10
		// before it offers the rating prompt.
		GameContext.Street.OtherStatus.StartGameNumber++;

		SE9Singleton<FPSOptimizer>.Instance.Initialize();

		// A failure to restore the HSP login status resets the game.
		SE9Singleton<LSHSPManager>.Instance.OnFailedToResumeLoginStatus += this.OnFailedToResumeHSPLoginStatus;
	}
	
	private IEnumerator DoInitialSequence()
	{
		var appStarter = GameStartingSequenceController.Instance;
		// Waits for the whole login process. The skip flags are cleared afterwards so that they
		// affect this one start only.
		yield return appStarter.StartLoginProcess(GameContext, LSGameManager.SkipNextServerSaveOnGameStart, LSGameManager.SkipNextMasterDataSyncOnGameStart);
		LSGameManager.SkipNextServerSaveOnGameStart = false;
		LSGameManager.SkipNextMasterDataSyncOnGameStart = false;

		this.titleSplash.gameObject.SetActive(false);

		// Moves to Playing only from Launching or Opening, so a ReLaunching state set by a reset
		// during login is kept.
		if (GameState == LSGameState.Launching || GameState == LSGameState.Opening)
			GameState = LSGameState.Playing;
	}

	/// <summary>
	/// Dismisses the title splash after 2 s and builds the opening. It returns a promise that
	/// resolves when the opening sequence raises OnFinished.
	/// </summary>
	public IPromise PlayOpening()
	{
		StartCoroutine(SE9UnityTools.CallAfter(2.0f, titleSplash.Dismiss));
		SE9Singleton<OpeningConstructor>.Instance.ConstructOpening();
		GameState = LSGameState.Opening;
		
		var deferred = Promise.Defer ();
		LSOpeningSequence.Instance.OnFinished += _ => deferred.Resolve();
		return deferred.Promise;
	}
	
	/// <summary>
	/// Valid only from Launching or Opening, and it throws otherwise. Offline sales are applied
	/// before the loft is shown, and the cameras that ConstructScene disabled are enabled here.
	/// After the switch to Loft, periodic saving starts and listeners of OnMovedToStreet are
	/// notified.
	/// </summary>
	public System.Collections.IEnumerator MoveToLoft()
	{
		if (GameState != LSGameState.Launching && GameState != LSGameState.Opening)
			throw new System.InvalidOperationException("Invalid GameState: " + GameState);
		
		ProcessBackgroundSales();

		// Ignore return value
		LSAssetBundleDownloader downloader = new LSAssetBundleDownloader();
		// The prefetch is started and not waited for.
		downloader.DownloadToPrefetch();
		
		//背景画像をshowする
		main3dCamera.camera.enabled = true;
		// ConstructScene left these cameras disabled, so nothing is drawn until this point.
		Foreground3dCamera.camera.enabled = true;
		MainMenu2dCamera.camera.enabled = true;
		StaticUI2dCamera.camera.enabled = true;
		StatusBar2dCamera.camera.enabled = true;
		SE9Singleton<LSClock>.Instance.StartTimeZoneInvoking();

		//ロフト（最初のシーン）に遷移
		yield return SwitchScene(scenes_id.Loft, true, null, true);
		
		//星空を移動しつつ表示する
		celestialObject.SetCelestialObject();

		//定期的にサーバに保存を掛ける
		InvokeRepeating("SaveToServer", SAVE_TO_SERVER_INTERVAL, SAVE_TO_SERVER_INTERVAL);

		var player = GameContext.Player;
		player.CheckLevelUp();

		if (OnMovedToStreet != null)
			OnMovedToStreet();
	}

	/// <summary>
	/// Called by name through InvokeRepeating every 180 s. It returns without saving when no game
	/// context is available.
	/// </summary>
	private void SaveToServer()
	{
		if (GameContext == null || this.gameObject == null)
		{
			Debug.Log ("SaveToServer cancelled (game reset?)");
			return;
		}
		GameContext.SaveToServer (false);
	}

	public event Action OnGameReseting;
	public event Action OnBeforeSceneSwitched;	
	public event Action OnSceneSwitched;
	public event Action OnMovedToStreet;
	public event Action OnApplicationPaused;
	public event Action OnApplicationResumed;
	
	private bool processingRebootRequest;
	
	private void Update () 
	{
		// Shows the reboot dialog once per request, and only after play was pressed and while no
		// other window is open. processingRebootRequest is cleared when the dialog closes.
		if (LSRebootRequestService.IsRebootRequested
			&& LSGameManager.WasPlayButtonPushed
			&& !SE9UIManager.AreAnyWindowsShown
			&& !this.processingRebootRequest)
		{
			this.processingRebootRequest = true;
			this.ShowRebootDialog();
		}
		
		// On Android, holding Escape saves the player data and quits the application.
		if (Application.platform == RuntimePlatform.Android && Input.GetKey(KeyCode.Escape)) 
		{
			SavePlayerData();
			Application.Quit();
		}
	}

	public void ShowRebootDialog()
	{
		// Request types other than the two handled in the switch below leave the title and message
		// empty.
		LSRebootRequestService.RequestType requestType = LSRebootRequestService.CurrentRequestType;
		bool skipNextServerSaveOnGameStart = LSRebootRequestService.ShouldSkipNextServerSaveOnGameStart;
		
		Localization loc = Localization.instance;
		string title    = string.Empty;
		string message  = string.Empty;
		
		switch (requestType)
		{
		case LSRebootRequestService.RequestType.MasterDataUpdated:
			title   = loc.Get("RebootDialog_MasterDataUpdated_Title");
			message = loc.Get("RebootDialog_MasterDataUpdated_Message");
			break;
		case LSRebootRequestService.RequestType.Maintenance:
			title   = loc.Get("RebootDialog_Maintenance_Title");
			message = loc.Get("RebootDialog_Maintenance_Message");
			break;
		}
		
		LSConfirmDialogOverlap confOv = SE9UIManager.CreateWindow<LSConfirmDialogOverlap>(string.Empty, true);
		confOv.SetDialogType(ConfirmDialogType.NoCancel);
		confOv.SetTitle(title);
		confOv.SetMessage(message);
		
		// Accepting the dialog skips the server save on the next start. ResetGame(false, true,
		// false) saves local data and does not skip the master data sync.
		confOv.OnOkClick += (GameObject window) => {
			LSRebootRequestService.AcceptRequest();
			LSGameManager.SkipNextServerSaveOnGameStart = true;
			this.ResetGame(false, true, false);
		};
		confOv.OnClose += () => {
			this.processingRebootRequest = false;
		};
		
		// The dialog stays open through an application pause and is not force-closed.
		confOv.closesWindowOnPaused = false;
		confOv.forceClose = false;
		
		SE9UIManager.ShowWindow(confOv, false, true);
	}

	public void AppRatingSetup()
	{
		// Both conditions must hold: the settings enable the popup and the reward has not been
		// received. The date and launch-count checks follow.
		if(GameContext.BalanceSettings.EnableReviewPopup != 0 && GameContext.Player.ReceivedReviewReward == 0)//0で非表示、１で表示
		{
			string appName = Localization.instance.Get("AppRating_Title");
			string message = Localization.instance.Get("AppRating_Message");
			string rateLaterTitle = Localization.instance.Get("AppRating_Btn_Later");
			string rateNowTitle = Localization.instance.Get("AppRating_Btn_OK");

			// Example: a first launch on the 1st gives a date of the 8th, so the prompt can appear
			// from the 8th, once StartGameNumber is at least 10.
			DateTime addedDate = GameContext.Player.InitialLaunchDatetime.AddDays(7);
			int minLaunches = 10;
			
			// The prompt needs at least 7 days since the first launch and at least minLaunches launches,
			// counted by StartGameNumber.
			if(addedDate <= LSDateTime.JapanNow && minLaunches <= GameContext.Street.OtherStatus.StartGameNumber)
				AppRating.Setup (appName, message, rateLaterTitle, rateNowTitle, "YOUR_APP_ID", 0, 0, false);
		}
	}

	public void AddReviewReward(string empty)
	{
		// Grants the reward at most once, because ReceivedReviewReward becomes 1 and later calls
		// find it non-zero. The save takes effect only in the Playing state.
		if(GameContext.Player.ReceivedReviewReward == 0)
		{
			GameContext.Player.ReceivedReviewReward = 1;
			SavePlayerData();
		}
	}
	
	public LSDialogReceivedReviewReward PresentReward()
	{
		// Creates and shows the reward dialog and returns it to the caller.
		var rewardDialog = SE9UIManager.CreateWindow<LSDialogReceivedReviewReward>(string.Empty, true);
		SE9UIManager.ShowWindow(rewardDialog, false, true);
		return rewardDialog;
	}
	
	int SetFps()
	{
		return 30;
	}

	private void InstancePlayerGameInfomation()
	{			
		// The context must be initialized before Player and OtherStatus are loaded into the
		// street. _Start then reads GameContext.Player right after this call.
		gameContextManager.InitializeGameContext();

		GameContext.Street.Load<Player>();
		GameContext.Street.Load<OtherStatus>();
		
		if (OnInstancePlayerGameInfomationd != null)
			OnInstancePlayerGameInfomationd();
	}

	#region OnInstancePlayerGameInfomationdEvent
	
	public event Action OnInstancePlayerGameInfomationd;

	#endregion

	private void InitializeLaunchTimeReporter()
	{
		LaunchTimeReporter reporter = SE9Singleton<LaunchTimeReporter>.Instance;
		reporter.SetGameManager(this);
		reporter.SetContext(GameContext);
	}
	
	/// <summary>
	/// Instantiates the manager prefabs in the order their dependency notes require, then looks up
	/// cameras and panels by child path or tag. Transform.Find returns null for a missing path, and
	/// the following .gameObject then throws. Cameras stay disabled until MoveToLoft, which relies
	/// on the references stored here, so this method must run first.
	/// </summary>
	public void ConstructScene()
	{
		//同じシーンを複数読みこまないので、ロフトのシーンから取得する
		SE9UnityTools.InstantiateWithOriginalName(this.backgroundManagerPrefab);	// Depends on SectionManager, TileGenerator
		SE9UnityTools.InstantiateWithOriginalName(this.buildingManagerPrefab);		// Depends on TileGenerator, BackGroundGenerator
        SE9UnityTools.InstantiateWithOriginalName(this.sectionGeneratorPrefab);		// Depends on LSBackGroundManager (BackGroundGenerator)
        SE9UnityTools.InstantiateWithOriginalName(this.sectionManagerPrefab);      	// Depends on SectionGenerator
		SE9UnityTools.InstantiateWithOriginalName(this.uiroot2DPrefab);
		SE9UnityTools.InstantiateWithOriginalName(this.uiRootMiniGameFieldPrefab);
		GameObject uiroot2DforIcons = SE9UnityTools.InstantiateWithOriginalName(this.uiroot2DforIconsPrefab);
		GameObject uiroot3D = SE9UnityTools.InstantiateWithOriginalName(this.uiroot3DPrefab);	// Depends on BackGroundGenerator
		GameObject uirootForeground3D = SE9UnityTools.InstantiateWithOriginalName(this.uirootForeground3DPrefab);	// Depends on BackGroundGenerator
		SE9UnityTools.InstantiateWithOriginalName(this.characterManagerPrefab);
		
		GameContext.Street.PlayerCharacters.ResumeCorruptData();

		this.main3dCamera = uiroot3D.transform.Find("Camera").gameObject;
		this.Foreground3dCamera = uirootForeground3D.transform.Find("Camera").gameObject;
		this.ForegroundCharacters = uirootForeground3D.transform.Find("Panel/ForegroundCharacters").gameObject;
		this.MainMenu2dCamera = GameObject.FindWithTag("MainMenuCamera2D");
		this.StaticUI2dCamera = GameObject.FindWithTag("StaticCamera2D");
		this.StatusBar2dCamera = GameObject.FindWithTag("StatusBarCamera2D");
		this.Icon2dCamera = uiroot2DforIcons.transform.Find("Camera").gameObject;
		// The cameras are turned off until MoveToLoft shows the street.
		this.main3dCamera.camera.enabled = false;
		this.Foreground3dCamera.camera.enabled = false;
		this.MainMenu2dCamera.camera.enabled = false;
		this.StaticUI2dCamera.camera.enabled = false;
		this.StatusBar2dCamera.camera.enabled = false;

		this.floor = uiroot3D.transform.Find("Panel/Floor").gameObject;
		this.backGround = uiroot3D.transform.Find("Panel/BackGround").gameObject;
		this.scrollObject = uiroot3D.transform.Find("Panel/ScrollObject").gameObject;
		this.leftScrollObject = uiroot3D.transform.Find("Panel/ScrollObject/LeftScrollObject").gameObject;
		this.rightScrollObject = uiroot3D.transform.Find("Panel/ScrollObject/RightScrollObject").gameObject;

		this.characters = uiroot3D.transform.Find("Panel/Characters").gameObject;
		this.buildings = uiroot3D.transform.Find("Panel/Buildings").gameObject;
		this.wallpaper = uiroot3D.transform.Find("Panel/BackGround/Wallpaper").gameObject;
		this.decoFloor = uiroot3D.transform.Find("Panel/DecoFloor").gameObject;
		
		
		this.mainMenu = GameObject.FindWithTag("DropMenu");
		this.FlyingObject = uiroot3D.transform.Find("Panel/FlyingObject").gameObject;
		this.ForegroundFlyingObject = uirootForeground3D.transform.Find("Panel/ForegroundFlyingObject").gameObject;

		this.root3dPanel = GameObject.FindWithTag("root3dPanel");
		// The starry sky is added as a child of root3dPanel rather than of the floor, so it is not
		// moved along with the floor.
		this.celestialObject = NGUITools.AddChild(this.root3dPanel, this.celestialObjectPrefab).GetComponent(typeof (CelestialObjectController)) as CelestialObjectController;
		
		this.iconCamera = SE9UnityTools.GetOrAddComponent<UICamera>(GameObject.FindWithTag("2DIconCamera"));
		this.fingerGestures = FindObjectOfType(typeof (FingerGestures)) as FingerGestures;
		
		this.missionManager = MissionManager.Instance;
		
		// Finds the camera that renders the MiniGame layer. Gestures are then enabled for it and
		// for the six UI and world cameras.
		Camera mg_camera = NGUITools.FindCameraForLayer(LayerMask.NameToLayer("MiniGame"));
		Camera[] activateCameras = new Camera[] { 
			mg_camera,
			StatusBar2dCamera.camera,
			StaticUI2dCamera.camera,
			MainMenu2dCamera.camera,
			Foreground3dCamera.camera,
			Icon2dCamera.camera,
			main3dCamera.camera,
		};
		
		SE9Singleton<FingerGesturesActivator>.Instance.ActivateAll(activateCameras);
		SE9Singleton<FingerGesturesActivator>.Instance.SetRaycaster(Foreground3dCamera.camera, main3dCamera.camera);

		// These fields back the static sectionManager, TileGenerator and BackGroundGenerator
		// accessors.
		this._sectionManager    = SE9Singleton<LSSectionManager>.Instance;
		this._tileGenerator     = FindObjectOfType(typeof(LSTileGenerator)) as LSTileGenerator;
		this._backGroundManager = FindObjectOfType(typeof(LSBackGroundManager)) as LSBackGroundManager;
		
		PasserbyManager.Instance.Initialize();

		SE9Singleton<LSScrollManager>.Instance.Initialize();
		CharacterObjectManager.Instance.Initialize();
		Foreground3DCameraController.Instance.Initialize();
		ConstructionWorkerManager.Instance.Initialize();
		SE9Singleton<LSLocalNotificationManager>.Instance.Initialize();

		KeseranPasaranGameManager.Instance.Initialize();
		HarapekoManager.Instance.Initialize();
		SE9Singleton<NotifyIconManager>.Instance.Initialize();
		SE9Singleton<PetManager>.Instance.Initialize();
		SE9Singleton<ResourceInjectionSlotManager>.Instance.Initialize(GameContext.Street);

		if (this.main3dCamera != null)
			this.main3dCamera.camera.transparencySortMode = TransparencySortMode.Orthographic;

		if (this.Foreground3dCamera != null)
			this.Foreground3dCamera.camera.transparencySortMode = TransparencySortMode.Orthographic;

		Instantiate(tutorPrefab);

		SE9Singleton<LSLocalNotificationManager>.Instance.RemoveNotification(NotifyType.AllShopsGetCollectable);

		// Raised last, after every manager has been initialized.
		if (OnSceneConstructed != null)
			OnSceneConstructed();
	}

	/// <summary>
	/// Returns null when a switch is already running or when the entrance check fails. A caller
	/// that yields on null just waits one frame. When switchEvenIfNoEntrances is false, Forest,
	/// Craft, Sweets and Warehouse each need their entrance building, while Loft and other scenes
	/// are always allowed.
	/// </summary>
	public SE9TriedCoroutine SwitchScene(scenes_id scene, bool switchEvenIfNoEntrances = true, Action<System.Exception> onException = null, bool initialStartUp = false, System.Action action = null)
	{
		if (IsSwitchingScene)
		{
			Debug.LogWarning("Now already switching scene!");
			return null;	
		}
		
		if (!switchEvenIfNoEntrances)
		{
			switch (scene)
			{
			case scenes_id.Forest:
				if (!GameContext.ActiveStreet.PlayerBuildings.Has(buildings_id.ForestDoor))
					return null;
				break;
			case scenes_id.Craft:
				if (!GameContext.ActiveStreet.PlayerBuildings.Has(buildings_id.CraftDoor))
					return null;
				break;
			case scenes_id.Sweets:
				if (!GameContext.ActiveStreet.PlayerBuildings.Has(buildings_id.SweetsDoor))
					return null;
				break;
			case scenes_id.Warehouse:
				if (!GameContext.ActiveStreet.PlayerBuildings.Has(buildings_id.WaterWheel))
					return null;
				break;
			}
		}

		// Errors are reported as SceneSwitched first and then passed on to the caller's
		// onException.
		return TryCoroutine(this._SwitchScene(scene, initialStartUp, action), delegate(Exception exp) {
			LSErrorReport.OnUnexpectedException(exp, LSErrorReportType.SceneSwitched);
			if (onException != null)
				onException(exp);
		});
	}
	
	/// <summary>
	/// IsSwitchingScene is set at the start and cleared in finally, so a failed switch does not
	/// block later ones. The loading animation is dismissed and the callback `action` runs whether
	/// the switch succeeds or fails.
	/// </summary>
	private IEnumerator _SwitchScene(scenes_id scene, bool initialStartUp, System.Action action)
	{
		IsSwitchingScene = true;
		LoadingAnimationMetaData loadingAnim = null;
		
		try
		{
			// The first start-up uses the darker loading animation.
			loadingAnim = LoadingAnimationManager.Instance.ShowLoadingAnimation(
				initialStartUp ? LoadingAnimationType.ExtraDarkLariette : LoadingAnimationType.ModalLariette);
			loadingAnim.ContentsType = LoadingAnimationContentsType.MoveStreet;
			
			if (OnBeforeSceneSwitched != null)
				OnBeforeSceneSwitched();

			// ロビー以外では街に必要なAssetBundleを全て読み込んでおく
			loadingAnim.Message = Localization.instance.Get("Loading_DowjLoadSiteimasu"); // ダウンロード中です
			// The bar animates to 40 percent first, and the download fills the remaining 60, so a
			// download progress of 0.5 shows 40 + 60 * 0.5 = 70 percent. An animation queued behind
			// another (a friend's town loading) has no bar yet.
			if (loadingAnim.ProgressBar != null)
				loadingAnim.ProgressBar.ExecuteUpdateWithAnimation(0, 40f, 0.5f); // 事前にダウンロードしているので、割合は半分とする
			
			// Only the bundles the target scene needs are downloaded. Each entry gets 0 as its
			// first argument.
			var abList = GameContext.AssetBundleData.GetAssetBundleDataForScene(scene);
			var downloader = new LSAssetBundleDownloader();
			// A failed download is thrown here as an exception of this
			// coroutine, which TryCoroutine passes to the handler given to SwitchScene; the
			// finally block still dismisses the loading animation.
			var download = downloader.Download(abList.Select(x => new LSAssetBundleDownloaderBase.AssetBundleDownloadEntry(0, x)), delegate(float percent) {
				if (loadingAnim.ProgressBar != null)
					loadingAnim.ProgressBar.progressPercentage = 40f + 60f * percent;
			});
			yield return download.Wait();
			if (download.State == PromiseState.Rejected)
				throw download.Error as Exception ?? new Exception("asset bundle download failed: " + download.Error);
			
			ActionCounterSender.Instance.Regist(ActionCounterType.SCENE_CHANGE);
			loadingAnim.ContentsType = LoadingAnimationContentsType.None;
			loadingAnim.Message = "";
			
			// The actual scene change is done by the LSSceneController found in the scene.
			sceneController = ObjectUtil.FindObjectOfType<LSSceneController>() as LSSceneController;
			
			yield return sceneController.SwitchScene(scene);

			if (OnSceneSwitched != null)
				OnSceneSwitched();
			
			//ロフトの時はBGMをそのまま流す。（何度かロフト遷移する際にBGMが途切れないように）
			if (scene != scenes_id.Loft || isFirstSceneChangeDone == false)
			{
				// The BGM queue is cleared unless the target is Loft and isFirstSceneChangeDone is
				// already true.
				SoundManager.Instance.ClearBGMQueue();
			}
			else
			{
				isFirstSceneChangeDone = true;
			}
			// Updated only after the controller's switch has finished, so PlayCurrentBGM and the
			// floor toggles below see the new scene.
			currentScene = scene;
			
			SoundManager.Instance.PlayCurrentBGM();
			
			// The floor, background and deco floor are visible only in the Loft.
			if (currentScene == scenes_id.Loft)
			{
				this.floor.SetActive(true);
				this.backGround.SetActive(true);
				this.decoFloor.SetActive(true);
			}
			else
			{
				this.floor.SetActive(false);
				this.backGround.SetActive(false);
				this.decoFloor.SetActive(false);
			}

			wallpaper.GetComponent<LSTexturePrefetcher>().Prefetch();

			LayerMask layerMask = LayerMask.NameToLayer("Character");
			// ~(1 << layer) keeps every bit except the Character layer. For layer 9, for example,
			// the mask is all bits except bit 9.
			main3dCamera.camera.cullingMask = ~(1 << layerMask);	// すべてのレイヤーを表示しつつ, Character だけ非表示に
			Foreground3dCamera.camera.cullingMask = ~(1 << layerMask);	// すべてのレイヤーを表示しつつ, Character だけ非表示に
			// The icon camera draws only the Icon layer.
			Icon2dCamera.camera.cullingMask = 1 << LayerMask.NameToLayer("Icon");
			
			// The mask is held opaque for 0.2 s, then faded out linearly over 0.8 s. At a = 0.4
			// the alpha is 1 - 0.4/0.8 = 0.5.
			loadingAnim.MaskAlpha = 1.0f;
			yield return new WaitForSeconds(0.2f);
			
			for (float a = 0f; a < 0.8f; a += Time.deltaTime)
			{
				loadingAnim.MaskAlpha = 1.0f - a / 0.8f;
				yield return null;
			}
			
			// Loop steps rarely land exactly on 0.8, so the alpha is set to fully clear at the
			// end.
			loadingAnim.MaskAlpha = 0f;
			
			yield return null;
		}
		finally
		{
			IsSwitchingScene = false;
			
			if (loadingAnim != null)
				loadingAnim.Dismiss();
			
			if (action != null)
				action();
		}
	}

	/// <summary>
	/// True while a friend-street load is running, from the start of the promise chain in
	/// ChangeFriendScene until its Finally. New visit requests are ignored while it is set.
	/// </summary>
	private bool loadingFriendStreet;

	#region FriendScene
	
	/// <summary>
	/// Id of the street being shown. It is set on a friend visit and by GotoMyStreet.
	/// </summary>
	public int NowUserId()
	{
		return nowUserId;
	}

	/// <summary>
	/// Collects the priority-1 bundles, the friend's requirements and any lucky-reward requirements
	/// into one download. Progress p is shown as 40 + 60p percent, so p = 0.5 shows 70. The promise
	/// resolves on success and rejects with the download's error.
	/// </summary>
	public IPromise DownloadAssetBundleForFriendStreet(PlayerInfoContainer container, ProgressBar progressBar)
	{
		return Promise.Create(delegate(Action onSuccess, Action<object> onError) {
			// ロフトだけでなく家具・道路・キャラ・背景も含めて、表示に必須のファイルはすべて先読みする
			Debug.Log("download asset bundles.");
			
			var abList = new List<AssetBundleData>();

			abList.AddRange(GameContext.AssetBundleData.GetAssetBundleDataOfPriority(1));
			abList.AddRange(container.GetAssetBundleRequirementsForFriendStreet());

			var luckyFriendReward = container.luckyFriendReward;
			if (luckyFriendReward != null)
				abList.AddRange(luckyFriendReward.GetAssetBundleRequirements());

			var downloader = new LSAssetBundleDownloader();
			downloader.Download(0, abList, (isABDownloadSucceeded, abExp) => {
				if (isABDownloadSucceeded)
				{
					onSuccess();
				}
				else
				{
					onError(abExp);
				}
			}, delegate(float progress) {
				// A null progress bar only skips the display update. The download carries on.
				if (progressBar == null)
					return;

				progressBar.progressPercentage = 40.0f + (60.0f * progress);
			});
		});
	}

	// Friend街に移動する時（最初のロフトはLoftで呼ばれる)
	public void ChangeFriendScene( int playerId )
	{
		// Visiting one's own id goes back home instead. Otherwise the chain loads the friend list,
		// then the player info, then the bundles, and finally switches to the friend's Loft.
		if (this.loadingFriendStreet)
		{
			Debug.LogWarning("Now, loading another friend street.");
			return;
		}

		// Unused assets are unloaded before a new street is loaded.
		Resources.UnloadUnusedAssets();
		
		if (GameContext.Player.Id == playerId)
		{
			StartCoroutine(GotoMyStreet());
			return;
		}
		
		var loadingAnim = LoadingAnimationManager.Instance.ShowLoadingAnimation(LoadingAnimationType.ModalLewis, LoadingAnimationOption.UseProgressBar | LoadingAnimationOption.UseTips);
		loadingAnim.ContentsType = LoadingAnimationContentsType.VisitingFriend;
		loadingAnim.Message = Localization.instance.Get("Loading_DowjLoadSiteimasu"); // ダウンロード中です
		
		// Player data is saved before leaving the own street.
		this.SavePlayerData();
		
		PlayerInfoContainer playerInfo = null;	
		    
		//If not equal at the time of complete loading, finish loading process because game was resetted.
		int sequenceAtLoadingStarted = CurrentGameSequenceCount;
		
		var friendType = LSFriendManager.FriendFilterType.OnlyGamePlayers;
		this.loadingFriendStreet = true;
		// Each step compares the sequence count captured above and the ReLaunching state. After a
		// reset the step returns Promise.NeverEnd, so none of the later steps run.
		SE9Singleton<LSFriendManager>.Instance
			.LoadAllFromCacheOrServer(false, friendType, LSFriendManager.CacheRefreshOptions.None)
			.ThenPromise(friendDataList => {
				return APISingletonModel<PlayerInfoAPI>.Instance.GetPlayerInfo(playerId, friendDataList.Select(x => x.HashedMid).ToList());
			})
			.ThenPromiseVoid(_playerInfo => {
				if (sequenceAtLoadingStarted != CurrentGameSequenceCount || GameState == LSGameState.ReLaunching)
					return Promise.NeverEnd;

				playerInfo = _playerInfo;
				
				// Animates the bar to 30 percent. The bundle download then sets it from 40 upward.
				if (loadingAnim.ProgressBar != null)
					loadingAnim.ProgressBar.ExecuteUpdateWithAnimation(0, 30, 0.5F);
				
				return this.DownloadAssetBundleForFriendStreet(playerInfo, loadingAnim.ProgressBar);
			})
			.ThenPromiseVoid(() => {
				if (sequenceAtLoadingStarted != CurrentGameSequenceCount || GameState == LSGameState.ReLaunching)
					return Promise.NeverEnd;

				// The loft-leave time is stamped only when leaving the player's own Loft.
				// ProcessBackgroundSales uses it later.
				if (nowUserId == GameContext.Player.Id && currentScene == scenes_id.Loft)
					GameContext.Street.OtherStatus.LastLeftPlayerLoftTime = LSDateTime.JapanNow;
				
				nowUserId = playerInfo.StreetContext.Player.Id;
				IsPlayerScene = false;
				// A player id of 2 is marked as Visitor. Every other id is marked as Friend.
				DataType dataType = (nowUserId == 2) ? DataType.Visitor : DataType.Friend;
				CurrentData = dataType;
				GameContext.Player.VisitCount++;
				
				this.InitializeFriendScene(playerInfo);
				
				loadingAnim.MaskAlpha = 1f;
				return Promise.FromCoroutine(() => SwitchScene(scenes_id.Loft, true, null, false));
			})
			.Catch(error => {
				// HSP, API and asset bundle errors are logged only as warnings. Any other error is
				// wrapped in an Exception if needed, reported and logged.
				if (error is HSPResult || error is LSAPIResponse || error is SE9AssetBundleError)
				{
					Debug.LogWarning(string.Format("Error while visiting to friend street of {0}: {1}", playerId, error));
				}
				else
				{
					error = (error is System.Exception) ? error : new System.Exception(error.ToString());
					LSErrorReport.OnUnexpectedException((System.Exception) error, LSErrorReportType.VisitToFriendFailed);
					Debug.LogException((System.Exception) error);
				}
				
				// No error dialog is shown if the game was reset during the load.
				if (sequenceAtLoadingStarted != CurrentGameSequenceCount || GameState == LSGameState.ReLaunching)
					return;
				
				this.ShowErrorDialogForGoToFriendStreet(error.ToString());
			})
			.Finally(() => {
				loadingAnim.Dismiss();
				this.loadingFriendStreet = false;
			});
	}

	/// <summary>
	/// Closing the error dialog takes the player back to their own street.
	/// </summary>
	public void ShowErrorDialogForGoToFriendStreet(string error = null)
	{
		var option = new LSShowDialog.DialogOptions();
		option.UseHelpButton = true;
		option.Error = error;

		LSShowDialog.ShowErrorDialogFromLocalizeKey(
			"CommonErrorDialogTitle",
			"ErrorGotoFriendStreet",
			null,
			() => {
				StartCoroutine(this.GotoMyStreet());
			},
			option
		);
	}
	
	/// <summary>
	/// Does nothing if the player's own data is already shown. It switches the context back first
	/// and then the scene. On failure it restores the friend flags, shows a dialog whose button
	/// resets the game, and rethrows the exception.
	/// </summary>
	private IEnumerator GotoMyStreet()
	{
		if( CurrentData != DataType.Player )
		{
			nowUserId = GameContext.Player.Id;
			IsPlayerScene = true;
			GameContext.SwitchActiveStreetToPlayer();
			CurrentData = DataType.Player;
			
			yield return SwitchScene(scenes_id.Loft, true, exp => {
					IsPlayerScene = false;
					CurrentData = DataType.Friend;
				
					var option = new LSShowDialog.DialogOptions();
					option.UseHelpButton = true;
				
					LSShowDialog.ShowErrorDialogFromLocalizeKey(
						"Error_UnknownTitle",
						"Error_UnknownMessage",
						null,
						() => {
							this.ResetGame();
		              	},
					    option
					);
				
					throw exp;						
				}
			);
	        
			// Saves only after the switch has completed.
			SavePlayerData();
		}
	}

	private void InitializeFriendScene(PlayerInfoContainer container)
	{
		// The lucky reward is attached after the active street is switched, so it lands on the
		// friend's player.
		HarapekoManager.Instance.SetFriendHarapeko(container.playerHarapeko);
		GameContext.SwitchActiveStreetToFriends(container.StreetContext);
		GameContext.ActiveStreet.Player.LuckyFriendRewardData = container.luckyFriendReward;
	}

	#endregion

	/// <summary>
	/// isPause true means the application is going to the background, and false means it is coming
	/// back.
	/// </summary>
	private void OnApplicationPause(bool isPause)
	{
		SE9Logger.LogDebug("OnApplicationPause");
		
		if(isPause)
		{
			//do something when game end
			OnPaused();
			isPausing = true;
		}
		else
		{
			//do something when game restart
			StartCoroutine(OnResumed());
			isPausing = false;

			// Fired right away, while the OnResumed coroutine is still running.
			if (OnApplicationResumed != null)
				OnApplicationResumed();
		}
	}

	private void OnPaused()
	{
		// Records the UTC time of the pause on the instance.
		this.lastPausedTime = System.DateTime.UtcNow;

		// Time stamps and the notification are written only while playing the player's own street.
		// The save below runs every time but still only takes effect in the Playing state.
		if( GameState == LSGameState.Playing )
		{
			GameContext.Street.OtherStatus.LastPausedTime = LSDateTime.JapanNow;
		
			if (IsPlayerScene)
			{
				if (CurrentScene == scenes_id.Loft)
					GameContext.Street.OtherStatus.LastLeftPlayerLoftTime = LSDateTime.JapanNow;

				// The notification is scheduled only when the time falls within 10 years. The
				// delay is given in seconds, so a time 2 h ahead gives 7200.
				DateTime time = GameContext.Street.PlayerBuildings.CalcNextTimeWhenAllShopCollectCountReachLimit();
				if (time < LSDateTime.JapanNow.AddYears(10))
				{
					LSLocalNotificationManager notiMngr = SE9Singleton<LSLocalNotificationManager>.Instance;
					notiMngr.RegisterNotification(NotifyType.AllShopsGetCollectable, (int)(time - LSDateTime.JapanNow).TotalSeconds);
				}
			}
		}

		SavePlayerData();

		if (OnApplicationPaused != null)
			OnApplicationPaused();
	}
	
	/// <summary>
	/// Skips if a resume is already running or if CheckNowPlaying returns false. It shows an
	/// overlay, checks the HSP launching state when logged in via HSP, then runs the sync check and
	/// the starting panel one after the other.
	/// </summary>
	private IEnumerator OnResumed()
	{
		if (this.resumingOnPlaying || !SE9UnityTools.CheckNowPlaying())
			yield break;

		this.resumingOnPlaying = true;
		LoadingAnimationMetaData launchAnim = null;

		try
		{
			HSPCore core = HSPCore.GetInstance();
			LoadingAnimationManager loadingMngr = LoadingAnimationManager.Instance; 
			launchAnim = loadingMngr.ShowLoadingAnimation(LoadingAnimationType.ModalFirstStart);

			bool loginViaHSP = (core.hspLoginStatus == HSPProperties.HSPLoginStatus.LoginViaHSP);
			bool hspLoginSucceded = (core.hspLoginResult == HSPProperties.HSPLoginResult.LoginSucceeded);
			if (loginViaHSP && hspLoginSucceded)
			{			
				yield return HSPCore.GetInstance().GetHSPLaunchingState(GameContext.Player.Name).WaitUntilRoutine(
					onSucess: (state) => {
						// A result of an unexpected type is logged and treated as NoState.
						if (!(state is HSPServiceProperties.HSPLaunchingState))
						{
							Debug.LogError("invalid cast");
							state = HSPServiceProperties.HSPLaunchingState.NoState;
						}
						HSPServiceProperties.HSPLaunchingState launchingState = (HSPServiceProperties.HSPLaunchingState) state;
						
						Debug.Log("launchingState: " + launchingState);
						var util = LSHSPLaunchingStateForCheckDialog.HSPLaunchingStateUtil.GetInstance();
						bool okToContinue = !util.NeedReLogin(launchingState) && !util.NeedHSPChangeHandlenameForThisGame(launchingState);

						// The dialog is not shown if a reset has already destroyed this object.
						if (SE9UnityTools.IsDestroyed(this))
							return;

						SE9Singleton<LSHSPLaunchingStateChecker>.Instance.ShowDialogAccordingToState(launchingState, () => { 
							if (!okToContinue)
							{
								// The game resets after the dialog closes when the state requires
								// a new login or a handle-name change.
								this.ResetGame();
							}
						});
					},
					onError: (result) => {
						Debug.LogWarning(result.GetDetail());
						Debug.LogWarning("failed to get HSPLaunchingState");
						this.ResetGame();
					}
				);
			}

			yield return StartCoroutine(OnResumed_Sync());
			yield return StartCoroutine(OnResumed_StartingPanel());

			// A reset on the way has already dismissed the overlay with all the others.
			if (launchAnim.State != LoadingAnimationState.Dismissed)
				launchAnim.Dismiss();
		}
		finally
		{
			// Runs even when the coroutine is stopped early, so a later resume is not blocked.
			this.resumingOnPlaying = false;

			if (launchAnim != null && launchAnim.State != LoadingAnimationState.Dismissed)
				launchAnim.Dismiss();
		}
	}

	/// <summary>
	/// Skips the sync when it ran less than MinimumSecondsSpanMasterDataSync ago. With a span of
	/// 300 s and 200 s elapsed, nothing happens.
	/// </summary>
	private IEnumerator OnResumed_Sync()
	{
		// 軽量だが影響は大きいので、課金直後問題対応のみ

		var context = GameContext;
		var elapsedFromLastSync = LSDateTime.JapanNow - TallaZa.Data.GameContext.LastSyncAt;

		if (elapsedFromLastSync.TotalSeconds < context.BalanceSettings.MinimumSecondsSpanMasterDataSync)
			yield break;

		var sync = context.SyncDataFromServer();
		yield return StartCoroutine(sync.Wait());

		// A sync that changed tables resets the game and skips the sync on the next start. A sync
		// with no changes does nothing. A failed sync resets without skipping the sync.
		bool resetGame = false;
		bool skipSyncAfterReset = false;
		if (sync.State == PromiseState.Resolved)
		{
			if (sync.Result.SyncTables.Count > 0)
			{
				resetGame = true;
				skipSyncAfterReset = true;	// シンクした結果影響なしならすでにコンテキスト上に最新状態はあるのでreset時にsyncのapiを叩くのは全く意味がないため
			}
		}
		else
		{
			resetGame = true;
		}

		if (resetGame)
			this.ResetGame(false, true, skipSyncAfterReset);
	}

	private IEnumerator OnResumed_StartingPanel()
	{
		// Shown only on the own street, not during a switch or a friend visit, and only after a
		// pause strictly longer than the threshold.
		if (!IsPlayerScene)
			yield break;

		if (this.IsSwitchingScene || this.loadingFriendStreet)
			yield break;
		
		var context = GameContext;		
		var elapsedFromPause = LSDateTime.JapanNow - context.Street.OtherStatus.LastPausedTime;
		
		if (elapsedFromPause.TotalSeconds <= context.BalanceSettings.MinimumSecondsSpanStartingPanelShowed)
			yield break;

		// Every open window and list view is closed before the starting panel appears.
		SE9UIManager.DismissAllWindow(true);
		SE9UIManager.DismissAllListView();
		var startingPanel = SE9UIManager.CreateWindow<LSStartingPanel> (string.Empty, true);

		yield return StartCoroutine(startingPanel.Prepare(showNotices:true).Wait());
		startingPanel.Show (false);
	}

	private void OnFailedToResumeHSPLoginStatus()
	{
		this.ResetGame();
	}

	/// <summary>
	/// A loft-leave time at or before 1900-01-01 means none was recorded, and nothing is processed.
	/// Leaving at 10:00 and returning at 12:30 gives 9000 s. Experience is computed first, because
	/// its per-shop results (dicExp) feed into the sales.
	/// </summary>
	public void ProcessBackgroundSales()
	{
		DateTime now = LSDateTime.JapanNow;
		DateTime lastLeftPlayerLoftTime = GameContext.Street.OtherStatus.LastLeftPlayerLoftTime;
		DateTime invalidTime = new DateTime(1900, 1, 1);

		if (lastLeftPlayerLoftTime > invalidTime)
		{
			float backgroundDeltaTime = (float)(now - lastLeftPlayerLoftTime).TotalSeconds;
			Dictionary<PlayerShopBuilding, int> dicExp;
			GameContext.Street.PlayerCharacters.AcquireBackgroundExperience(now, backgroundDeltaTime, out dicExp);
			GameContext.Street.PlayerBuildings.AcquireBackgroundSales(backgroundDeltaTime, dicExp);

			if (OnBackgroundSalesProcessed != null)
				OnBackgroundSalesProcessed();
		}
	}
	
	

	private void OnApplicationQuit()
	{
		// When the application quits while paused, OnPaused has already stamped the times, so they
		// are written only when not paused.
		if (!isPausing && IsPlayerScene)
		{
			if (GameState == LSGameState.Playing)
			{
				GameContext.Street.OtherStatus.LastPausedTime = LSDateTime.JapanNow;
				if (CurrentScene == scenes_id.Loft)
					GameContext.Street.OtherStatus.LastLeftPlayerLoftTime = LSDateTime.JapanNow;
			}
		}
	
		// Only the own street is saved, and the save connection is closed afterwards.
		if( IsPlayerScene == true )
		{
			SavePlayerData();
			
			// onDestroyもしくはonquit
			// 全dataを解放する
			SaveDataConnectionProvider.Close();
		}
		
		SE9Logger.LogDebug("OnApplicationQuit");

		Destroy(instance);
		LSGameManager.applicationQuit = true;
	}

	public void SavePlayerData()
	{
		SavePlayerData(true);
	}
	
	/// <summary>
	/// Ignored in any state other than Playing. This is why ResetGame saves before switching to
	/// ReLaunching.
	/// </summary>
	public void SavePlayerData(bool transaction)
	{
		if (GameState != LSGameState.Playing)
			return;
		
		GameContext.SaveChanges(transaction);
	}

	#region SceneConfig

	/// <summary>
	/// Maps each known scene to its composition asset under AssetFile/. Any other id loads from the
	/// bare "AssetFile/" path.
	/// </summary>
	public SceneCompositionData GetSceneConfig(scenes_id sceneId)
	{
		string path = "AssetFile/";
		SceneCompositionData config;
		
		switch(sceneId)
		{		
		case scenes_id.Loft:
			path += "LoftSceneComposition";
			break;

		case scenes_id.Forest:
			path += "ForestSceneComposition";
			break;
			
		case scenes_id.Craft:
			path += "CraftSceneComposition";
			break;
			
		case scenes_id.Sweets:
			path += "SweetsSceneComposition";
			break;

		case scenes_id.Warehouse:
			path += "WarehouseComposition";
			break;
		}
		
		// The `as` cast gives null when nothing is found or the asset has a different type.
		config = Resources.Load(path, typeof(SceneCompositionData)) as SceneCompositionData;
		return config;

	}

	#endregion

	private void HandleUnityLog(string unityMsg, string stackTrace, LogType type)
	{
		// Exceptions are reported in every output mode, before the early return below.
		if (type == LogType.Exception)
		{
			LSErrorReport.OnUnexpectedException(string.Format("By Unity Log Callback\nMessage = {0}\nStackTrace = {1}", 
			                                                  unityMsg, stackTrace), LSErrorReportType.UnexpectedException);
		}
		
		// When logs already go to the Unity log, writing them again is skipped.
		if (SE9Logger.CurrentOutputMode == SE9Logger.OutputMode.UnityLog)
			return;
		
		LogLevel level;
		// Assert, Error and Exception map to Error, Warning maps to Warning, and plain logs are
		// dropped.
		switch (type) {
		case LogType.Assert:
		case LogType.Error:
		case LogType.Exception:
			level = LogLevel.Error;
			break;
		case LogType.Warning:
			level = LogLevel.Warning;
			break;
		default:
			return;
		}
		
		var sb = new System.Text.StringBuilder();
		sb.Append("Unity Log\n");
		sb.AppendFormat("type: {0}\n", type);
		sb.AppendFormat("message: {0}\n", unityMsg);
		if (!string.IsNullOrEmpty(stackTrace))
			sb.AppendFormat("stack trace:\n{0}\n", stackTrace);
		
		SE9Logger.LogWrite(level, sb.ToString());
	}

	public void ResetGame(bool deleteSaveData = false, bool savePlayerData = true, bool skipNextMasterDataSyncOnGameStart = false)
	{
		// A second call during a reset, or a call after this object is destroyed, is ignored.
		if (SE9UnityTools.IsDestroyed(this) || GameState == LSGameState.ReLaunching)
		{
			Debug.LogWarning("already reset?");
			return;
		}
	
		if (OnGameReseting != null)
		{
			// A failing listener is logged and does not stop the reset.
			try {
				OnGameReseting();
			} catch (Exception exp) {
				Debug.LogException(exp);
			}
		}
		
		// Stamps pause and loft-leave times so that offline sales after the restart are computed
		// from this moment.
		if (GameContext != null && GameContext.Street != null && GameContext.Street.OtherStatus != null && IsPlayerScene && GameState == LSGameState.Playing)
		{
			var otherStatus = GameContext.Street.OtherStatus;
			otherStatus.LastPausedTime = LSDateTime.JapanNow;
			
			if (CurrentScene == scenes_id.Loft)
				otherStatus.LastLeftPlayerLoftTime = LSDateTime.JapanNow;
		}
		
		// Must happen before the switch to ReLaunching, because SavePlayerData only saves in the
		// Playing state.
		if (savePlayerData)
			this.SavePlayerData();

		GameState = LSGameState.ReLaunching;

		// The wipe itself happens in the next Awake, after the reload.
		if (deleteSaveData)
			deleteSaveDataOnAwake = true;
		
		// すでにmasterdata同期済みだがリセット中にまた要求があるので取り下げられるかどうか（エンベ対策用）
		LSGameManager.SkipNextMasterDataSyncOnGameStart = skipNextMasterDataSyncOnGameStart;

		if (GameContext != null)
		{
			if (GameContext.PlayerMarbleActionTransactions != null)
			{
				GameContext.PlayerMarbleActionTransactions.InterruptAllRequests();
			}
			
			// To resolve promises bound to gamecontext
			GameContext.Inactivate();
		}
		
		Application.LoadLevel(SCENE_NAME_LOADING_TO_RESET);

		SaveDataConnectionProvider.Close();
	}


	/// <summary>
	/// A player counts as registered when registration data exists.
	/// </summary>
	private bool IsPlayerRegistered()
	{
		var registrationData = PlayerRegistrationDataManager.Instance.GetRegistrationData();
		return registrationData != null;
	}
	
	private void EnsureSaveDataDirectory()
	{
		
		var userDataDirPath = SE9IOHelper.GetUserDataPath();
		var cacheDirPath = SE9IOHelper.GetCachePath();
		var supportDataPath = SE9IOHelper.GetSupportDataPath();
		
		// Creates each of the three data folders that is missing. CreateDirectory also creates any
		// missing parent folders.
		foreach( var path in new string[]{ userDataDirPath, cacheDirPath, supportDataPath })
		{
			if( !System.IO.Directory.Exists( path ) )
			{
				System.IO.Directory.CreateDirectory( path );
			}
		}
	}
}
