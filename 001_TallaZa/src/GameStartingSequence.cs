/*
 * Runs the game's launch steps as a tree of promise-based tasks. ExecuteSequence first checks that
 * local player data and server registration agree. It then builds nested SequentialTask and
 * ConcurrentTask groups over leaf Task objects and executes the root once. Each leaf turns a void,
 * callback, coroutine or promise method into a promise, writes progress 0 and 1 into Progress,
 * joins the active-token set while running, and raises OnTaskStarted and OnTaskDone. A group that
 * sees a retriable LSLaunchingError waits for OnBeforeRetry and reruns only the failed child.
 * Fields such as Context, shouldRefreshAllPlayerData, preparedStartingPanel and
 * loadedCrossPromotion carry data from earlier tasks to later ones, so the order of tasks in the
 * tree matters.
 */
using MiniJSON;
using EVVEVEX;
using EVVEVEX.Promise;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System.Linq;

/// <summary>
/// Game starting sequence.
///
/// Create(or Transfer) Player
///               ↓
/// LoadGameData
/// </summary>
public class GameStartingSequence : SE9Singleton<GameStartingSequence>
{
	/// <summary>
	/// Names each launch step for progress tracking, the active-task set and error reporting;
	/// leaves and groups built with None record no progress and never enter the active set.
	/// </summary>
	public enum TaskToken
	{
		None,
		InitializeLANSDK,
		DownloadFonts,
		CheckHSPLaunchingState,
		LoginToHSP,
		RegisterForRemoteNotification,
		LoadAndSaveLineInformation,
		LoadMyMid,
		LoadMyDetaildProfile,
		CreatePlayer,
		AuthUser,
		Sync,
		ExecutePlayerDataFixes,
		LoadGameData,
		PrepareStartingPanel,
		SaveToServer,
		LoadAdsCrossPromotion,
		DownloadInitialResource,
		DownloadAssetBundle,
		QueryMarbleBalance,
		LoadHarapeko,
		LoadPet,
		WaitOpeningFinished,
		ConstructScene,
		PlayOpening,
		RetryUnfixedMarbleTransactions,
		RetryRetriableRequestActions,
		MoveToLoft,
		ShowStartingPanel,
		DownloadAudioClip,
		CheckLINEAccountChanged,
		SavePlayerData,
		Confiscate,
		InstallAdsSDK,
		ShowAdsCrossPromotion,
		FlushLogs,
		CreateHadPlayerData,
		ReceiveGiftBuilding
	}

	/// <summary>
	/// Leaf of the launch tree: a promise factory plus an optional run condition; the extra
	/// constructors adapt other method shapes to the factory form.
	/// </summary>
	private class Task
	{
		public Func<IPromise> Action { get; set; }
		public GameStartingSequence.TaskToken Token { get; set; }
		/// <summary>
		/// Becomes true when the condition returned false during Execute and is never cleared, so a
		/// skipped task reports no OnTaskDone.
		/// </summary>
		public bool IsSkipped { get; private set; }
		/// <summary>
		/// Set by the parent group's ExecuteSubTask between a retriable failure and a successful
		/// rerun; virtual so groups can report their children's state instead.
		/// </summary>
		public virtual bool IsRetrying { get; set; }

		public Task (GameStartingSequence.TaskToken token, Func<IPromise> action, Func<bool> condition = null)
		{
			this.Action = action;
			this.Token = token;
			this.condition = condition;
		}

		/// <summary>
		/// Adapts a synchronous method: it runs inside Promise.Create and the promise resolves once
		/// it returns.
		/// </summary>
		public Task (GameStartingSequence.TaskToken token, Action action, Func<bool> condition = null)
			: this (token, () => {
				return Promise.Create (delegate (Action resolve, Action<object> reject) {
					action ();
					resolve ();
				});
			}, condition)
		{

		}

		/// <summary>
		/// Adapts callback-style methods such as DownloadFonts; the promise settles when the method
		/// calls its success or error callback.
		/// </summary>
		public Task (GameStartingSequence.TaskToken token, Action<Action, Action<object>> action, Func<bool> condition = null)
			: this (token, () => {
				return Promise.Create(new Promise.CallbackAction(action));
			}, condition)
		{

		}

		/// <summary>
		/// Adapts coroutine methods; ThenCoroutine runs them on the singleton Instance, so they
		/// live on this behaviour.
		/// </summary>
		public Task (GameStartingSequence.TaskToken token, Func<IEnumerator> action, Func<bool> condition = null)
			: this (token, () => {
				return Promise.Empty.ThenCoroutine (action, Instance);
			}, condition)
		{

		}

		/// <summary>
		/// Read only inside Execute, so a lambda such as () =&gt; shouldCreatePlayer sees the value
		/// current at run time, not at construction.
		/// </summary>
		private Func<bool> condition;


		/// <summary>
		/// Progress 0 and the active-set entry are recorded before the condition check, so a
		/// skipped task still passes through 0 and then 1. IsTaskDone is therefore true for it too.
		/// </summary>
		public virtual IPromise Execute (GameStartingSequence startApp)
		{
			if (this.Token != GameStartingSequence.TaskToken.None) {
				startApp.OnProgress (this.Token, 0f);
				startApp.activeTasks.Add (this.Token);
			}
			
			IPromise promise = Promise.Empty;
			
			// A null condition means the task always runs.
			if (this.condition == null || this.condition ()) {
				// OnTaskStarted
				if (startApp.OnTaskStarted != null) {
					var eventArgs = new GameStartingSequenceTaskStartedEventArgs {
						TaskToken = this.Token,
					};
					
					startApp.OnTaskStarted (startApp, eventArgs);
				}
				
				// execute task
				promise = promise.ThenPromiseVoid (this.Action);
			} else {
				// mark as skipped
				this.IsSkipped = true;
			}
			
			
			if (this.Token != GameStartingSequence.TaskToken.None) {
				// progress 100%
				promise = promise.Then (delegate () {
					startApp.OnProgress (this.Token, 1f);
				});
				
				// OnTaskDone
				promise = promise.Finally (delegate () {
					startApp.activeTasks.Remove (this.Token);
				});
			}
			
			// The callback only observes the outcome, and the promise returned below is the chain
			// before it. OnTaskDone carries IsSucceeded from the resolved flag; skipped tasks
			// raise nothing.
			promise.Callback (delegate(bool resolved, object error) {
				if (this.IsSkipped) {
					return;
				}

				var eventArgs = new GameStartingSequenceTaskDoneEventArgs {
					TaskToken = this.Token,
					IsSucceeded = resolved,
				};
				
				if (startApp.OnTaskDone != null) {
					startApp.OnTaskDone (startApp, eventArgs);
				}
			});
			
			return promise;
		}
	}

	/// <summary>
	/// Group that runs its children one after another; it passes token None and a null factory to
	/// the base and overrides Execute, so the base Action is never used.
	/// </summary>
	private class SequentialTask : Task
	{
		private Task[] subTasks;

		public SequentialTask (params Task[] subTaskDescs)
			: base(GameStartingSequence.TaskToken.None, (Func<IPromise>)null)
		{
			this.subTasks = subTaskDescs;
		}

		/// <summary>
		/// True when any direct child reports retrying; a child group answers from its own
		/// children, so the check reaches every level. Assignment is not accepted.
		/// </summary>
		public override bool IsRetrying {
			get {
				for (int i = 0; i < subTasks.Length; i++) {
					var subTask = subTasks [i];
					if (subTask.IsRetrying) {
						return true;
					}
				}

				return false;
			}
			set {
				throw new NotSupportedException ();
			}
		}

		public override IPromise Execute (GameStartingSequence startApp)
		{
			// Builds the whole chain up front with Aggregate. Each child starts only after the
			// previous link, and null entries are passed over without adding a link.
			return subTasks.Aggregate (Promise.Empty, (promise, subTask) => {
				if (subTask == null) {
					return promise;
				}
				
				return promise
					.ThenPromiseVoid (delegate {
						return this.ExecuteSubTask (subTask, startApp);
					})
					.ThenPromiseVoid (delegate {
						// After each child: once the sequence is destroyed, NeverEnd stops every
						// later step; a skipped child moves on at once; otherwise one frame passes
						// before the next child. For example, three children with one skipped give
						// two frame waits.
						return startApp.destroyed ? Promise.NeverEnd : (subTask.IsSkipped ? Promise.Resolve() : this.WaitForOneFrame (startApp));
					});
			});
		}

		/// <summary>
		/// Catches LSLaunchingError from one child. A retriable error marks the child as retrying,
		/// waits for OnBeforeRetry and reruns the child through this same method, so a failing
		/// rerun is caught again. No retry count is kept. A non-retriable error is rejected upward
		/// unchanged.
		/// </summary>
		private IPromise ExecuteSubTask (Task subTask, GameStartingSequence startApp)
		{
			return subTask.Execute (startApp).CatchToPromise<LSLaunchingError> (delegate(LSLaunchingError error) {
				if (error.IsRetriable) {
					subTask.IsRetrying = true;

					return startApp.OnBeforeRetry(error)
						.ThenPromiseVoid (delegate {
						return this.ExecuteSubTask (subTask, startApp);
						})
						.Then (delegate {
						// Runs only after a rerun succeeds, so IsRetrying stays true through any
						// number of consecutive failed reruns.
						var retrying = false;
						subTask.IsRetrying = retrying;
						return retrying;
						});
				}
				
				return Promise.Reject (error);
			});
		}

		/// <summary>
		/// Runs a one-frame wait coroutine on the given behaviour, giving Unity a frame between
		/// sequential steps.
		/// </summary>
		private IPromise WaitForOneFrame (SE9MonoBehaviour behaviour)
		{
			return Promise.Empty.ThenCoroutine (() => {
				return SE9UnityTools.WaitForFrames(1);
			}, behaviour);
		}
	}

	/// <summary>
	/// Group that starts all of its children at once and completes through Promise.All.
	/// </summary>
	private class ConcurrentTask : Task
	{
		private Task[] subTasks;

		public ConcurrentTask (params Task[] subTaskDescs)
			: base(GameStartingSequence.TaskToken.None, (Func<IPromise>)null)
		{
			this.subTasks = subTaskDescs;
		}

		public override bool IsRetrying {
			get {
				for (int i = 0; i < subTasks.Length; i++) {
					var subTask = subTasks [i];
					if (subTask.IsRetrying) {
						return true;
					}
				}
			
				return false;
			}
			set {
				throw new NotSupportedException ();
			}
		}

		public override IPromise Execute (GameStartingSequence startApp)
		{
			// Select is lazy, so ToArray is what actually starts every child now; null entries
			// become Promise.Empty.
			IPromise[] subTaskPromises = subTasks.Select (x => {
				return (x == null) ? Promise.Empty : this.ExecuteSubTask (x, startApp);
			}).ToArray ();
			
			return Promise.All (subTaskPromises);
		}

		/// <summary>
		/// Same retry rule as in SequentialTask, but applied to each child on its own, so one
		/// child's retry does not restart its siblings.
		/// </summary>
		private IPromise ExecuteSubTask (Task subTask, GameStartingSequence startApp)
		{
			return subTask.Execute (startApp).CatchToPromise<LSLaunchingError> (delegate(LSLaunchingError error) {
				if (error.IsRetriable) {
					subTask.IsRetrying = true;
					
					return startApp.OnBeforeRetry(error)
						.ThenPromiseVoid (delegate {
						return this.ExecuteSubTask (subTask, startApp);
						})
						.Then (delegate {
						var retrying = false;
						subTask.IsRetrying = retrying;
						return retrying;
						});
				}
				
				return Promise.Reject (error);
			});
		}
	}

	/// <summary>
	/// Nickname sent to CreatePlayerAPI when a player is registered.
	/// </summary>
	private const string DEFAULT_NICKNAME = "未登録";
	/// <summary>
	/// Window used by SaveToServer: when the last successful server save falls within this many
	/// launches, the save result is not awaited.
	/// </summary>
	private const int SAVE_TO_SERVER_IF_NOT_SAVED_WHILE_RECENT_N_LAUNCH = 3;

	/// <summary>
	/// Set once in ExecuteSequence; every task reads and writes game data through it.
	/// </summary>
	public TallaZa.Data.GameContext Context {
		get;
		private set;
	}
	// Player 対応のデータの取得/作成/取り込みが終了しているか
	public bool IsPlayerDataTransfered {
		get;
		set;
	}
	/// <summary>
	/// Optional hook called with the error before each retry; the retry proceeds only when the
	/// returned promise resolves. When the hook is null, the retry starts immediately.
	/// </summary>
	public System.Func<LSLaunchingError, IPromise> BeforeRetryAction;

	/// <summary>
	/// Maps a token to progress from 0 to 1. OnProgress writes it; GetProgress, IsTaskDone and
	/// WaitOpeningFinished read it.
	/// </summary>
	public Dictionary<TaskToken, float> Progress {
		get;
		private set;
	}
	/// <summary>
	/// Makes ExecuteSequence one-shot for this instance; it is set before validation, so even a
	/// rejected first call blocks a second.
	/// </summary>
	public bool IsExecuted {
		get;
		private set;
	}
	/// <summary>
	/// Set when PlayOpening starts; MoveToLoft and IsNeedToShowStartingPanel read it.
	/// </summary>
	public bool IsOpeningPlayed {
		get;
		private set;
	}
	/// <summary>
	/// True while any leaf anywhere in the running tree is between a retriable failure and a
	/// successful rerun; false before the tree exists.
	/// </summary>
	public bool IsRetrying {
		get {
			return this.startingTask != null && this.startingTask.IsRetrying;
		}
	}
	/// <summary>
	/// ExecuteSequence sets ExistingPlayer or UndecidableNewOrTransferringPlayer; CreatePlayer then
	/// narrows the undecided case to NewPlayer or TransferringPlayer.
	/// </summary>
	public GameStartingSequenceNewOrTransferringState NewOrTransferringState {
		get;
		private set;
	}

	// #0 ITaskStarted イベント
	public event Action<GameStartingSequence, GameStartingSequenceTaskStartedEventArgs> OnTaskStarted;
	// #0 ITaskDone イベント
	public event Action<GameStartingSequence, GameStartingSequenceTaskDoneEventArgs> OnTaskDone;
	/// <summary>
	/// Raised synchronously just before the root task executes; OnAllTasksDone fires only if the
	/// whole tree resolves.
	/// </summary>
	public event Action<GameStartingSequence> OnSequenceStarted;
	public event Action<GameStartingSequence> OnAllTasksDone;
	
	/// <summary>
	/// Set when the launching-state check forbids continuing; while it is set, OnApplicationPause
	/// resets the game each time the app resumes.
	/// </summary>
	private bool isUnderHSPStateError = false;
	/// <summary>
	/// Created by PrepareStartingPanelIfNeed and shown by ShowStartingPanelIfNeed; null means no
	/// panel is shown.
	/// </summary>
	private LSStartingPanel preparedStartingPanel;
	/// <summary>
	/// Set by ExecutePlayerDataFixes when a fix was applied; LoadGameData uses it for a full reload
	/// and then clears it.
	/// </summary>
	private bool shouldRefreshAllPlayerData;
	/// <summary>
	/// Loaded by LoadAdsCrossPromotion, presented by ShowAdsCrossPromotion, and cleaned on reload
	/// or destroy.
	/// </summary>
	private LASCrossPromotion loadedCrossPromotion = null;

	// 現在対象が実行中の TaskToken
	private HashSet<TaskToken> activeTasks = new HashSet<TaskToken> ();
	/// <summary>
	/// Set in OnDestroy; callbacks and the sequential chain check it so they stop instead of
	/// touching torn-down state.
	/// </summary>
	private bool destroyed = false;

	/// <summary>
	/// Root of the task tree; IsRetrying reads it.
	/// </summary>
	private Task startingTask;

	protected override void Awake ()
	{
		base.Awake ();

		// Progress is created here, so ExecuteSequence and the progress queries depend on Awake
		// having run.
		this.Progress = new Dictionary<TaskToken, float> ();
	}

	/// <summary>
	/// skipServerSave and skipMasterDataSync disable SaveToServer and Sync through their
	/// conditions; executeMinimumProcessForDebug only has an effect in the editor.
	/// </summary>
	public IPromise ExecuteSequence (TallaZa.Data.GameContext context, bool skipServerSave, bool skipMasterDataSync, bool executeMinimumProcessForDebug)
	{
		if (context == null) {
			throw new ArgumentNullException ("context");
		}

		if (this.IsExecuted) {
			throw new Exception ("login process already executed.");
		}

		this.Context = context;
		this.IsExecuted = true;

		Debug.Log ("execute game starting process...");

		// Registration data and local player data must both exist or both be absent. Either
		// mismatch rejects with LSLaunchingErrorToDeleteSaveData before any task runs.
		bool hasPlayerRegistrationData = PlayerRegistrationDataManager.Instance.IsPlayerRegistered ();

		if (hasPlayerRegistrationData && context.Player == null) {
			Debug.LogWarning ("A player has already registered to server, but player data was not found. An exception might occured while creating player data?");
			return Promise.Reject (new LSLaunchingErrorToDeleteSaveData ("PlayerRegistrationData eixsits, but player data was not found."));
		}

		if (!hasPlayerRegistrationData && context.Player != null) {
			Debug.LogWarning ("A player data was found, but not yet registered to server.");
			return Promise.Reject (new LSLaunchingErrorToDeleteSaveData ("Player data was found, but PlayerRegistrationData not exists."));
		}


		bool shouldCreatePlayer;

		// ExistsPlayerData looks only at registration data; after the checks above, that matches
		// whether context.Player exists.
		if (this.ExistsPlayerData ()) {
			this.NewOrTransferringState = GameStartingSequenceNewOrTransferringState.ExistingPlayer;
			shouldCreatePlayer = false;


		} else {
			this.NewOrTransferringState = GameStartingSequenceNewOrTransferringState.UndecidableNewOrTransferringPlayer;
			// Captured by the conditions on CreatePlayer and DownloadInitialResource, so both run
			// only for a device without registration data.
			shouldCreatePlayer = true;
		}

		// Clears the mid cache so that LoadMyMid asks for a fresh value during this launch.
		this.ResetProgress ();
		LSHSPManager.Instance.ClearMidCache ();
		
		// First comes a linear prefix ending with the optional CreatePlayer. It is followed by a
		// concurrent block with two branches: fonts, then wait for retries, then the opening; and
		// authentication/sync, fixes and game data, then scene work. A linear tail of saves and UI
		// steps follows. ConstructScene links the branches: WaitOpeningFinished polls PlayOpening
		// progress written by the other branch.
		this.startingTask = new SequentialTask (
			new Task (TaskToken.InitializeLANSDK, this.InitializeLANSDK),
			new Task (TaskToken.CheckHSPLaunchingState, this.CheckHSPLaunchingState),
			new Task (TaskToken.LoginToHSP, this.LoginToHSP),
			new Task (TaskToken.RegisterForRemoteNotification, this.RegisterForRemoteNotification),
			new Task (TaskToken.LoadAndSaveLineInformation, this.LoadAndSaveLineInformation),
			new Task (TaskToken.CreatePlayer, this.CreatePlayer, () => shouldCreatePlayer),
			new ConcurrentTask (
				new SequentialTask (
					new Task (TaskToken.DownloadFonts, this.DownloadFonts),
		            new Task (TaskToken.None, this.WaitRetryFinishedForOpening),
		            new Task (TaskToken.PlayOpening, this.PlayOpening,() => this.IsNeedToPlayOpening())
				),
				new SequentialTask (
					new ConcurrentTask(
						new Task(TaskToken.AuthUser, this.AuthUser),
						new Task(TaskToken.Sync, this.Sync, () => !skipMasterDataSync)
					),
					new Task (TaskToken.ExecutePlayerDataFixes, this.ExecutePlayerDataFixes),
					new Task (TaskToken.LoadGameData, this.LoadGameData),
					new ConcurrentTask (
						new Task (TaskToken.PrepareStartingPanel, this.PrepareStartingPanelIfNeed),
						new SequentialTask (
							new ConcurrentTask (
								new Task (TaskToken.ReceiveGiftBuilding, this.ReceiveGiftBuilding),
								new Task (TaskToken.LoadAdsCrossPromotion, this.LoadAdsCrossPromotion),
								new SequentialTask (
									new Task (TaskToken.DownloadInitialResource, this.DownloadInitialResource, () => shouldCreatePlayer),
									new Task (TaskToken.DownloadAssetBundle, this.DownloadAssetBundle),
									new Task (TaskToken.DownloadAudioClip, this.DownloadAudioClip)
								),
								new SequentialTask (
									new Task(TaskToken.QueryMarbleBalance, this.QueryMarbleBalance),
									new Task(TaskToken.Confiscate, this.Confiscate)
									),
			                    	new Task(TaskToken.LoadHarapeko, this.LoadHarapeko)
								),
							new SequentialTask (
								new Task (TaskToken.WaitOpeningFinished, this.WaitOpeningFinished),
								new Task (TaskToken.ConstructScene, this.ConstructScene)
								),
							new Task (TaskToken.RetryUnfixedMarbleTransactions, this.RetryUnfixedMarbleTransactions),
							new Task (TaskToken.RetryRetriableRequestActions, this.RetryRetriableRequestActions),
							new Task (TaskToken.MoveToLoft, this.MoveToLoft)
							)
						)
				)
			),
	
			new Task (TaskToken.SavePlayerData, this.SavePlayerData),
			new Task (TaskToken.SaveToServer, this.SaveToServer, () => !skipServerSave),
			new Task (TaskToken.CreateHadPlayerData, this.CreateHadPlayerData),
			new Task (TaskToken.ShowAdsCrossPromotion, this.ShowAdsCrossPromotion),
			new Task (TaskToken.ShowStartingPanel, this.ShowStartingPanelIfNeed),
			new Task (TaskToken.InstallAdsSDK, this.InstallAdsSDK),
			new Task (TaskToken.FlushLogs, this.FlushLogs)
		);

		// 以下のコードは見なかったことにしていただいて
		if (Application.isEditor) {
			// In the editor with this flag, the full tree is replaced by a short sequence whose
			// final None task marks the play button as pushed.
			if (executeMinimumProcessForDebug) {
				this.startingTask = new SequentialTask (
					new Task (TaskToken.InitializeLANSDK, this.InitializeLANSDK),
					new Task (TaskToken.LoadGameData, this.LoadGameData),
					new Task (TaskToken.ConstructScene, this.ConstructScene),
					new Task (TaskToken.MoveToLoft, this.MoveToLoft),
					new Task (TaskToken.SavePlayerData, this.SavePlayerData),
					new Task(TaskToken.None, () => { LSGameManager.WasPlayButtonPushed = true; } ));
			}
		}

		if (this.OnSequenceStarted != null) {
			this.OnSequenceStarted (this);
		}

		// The returned promise settles with the root; a rejection reaches the caller without
		// OnAllTasksDone.
		return this.startingTask.Execute (this).Then (delegate () {

			if (this.OnAllTasksDone != null) {
				this.OnAllTasksDone (this);
			}
		});
	}

	private void ResetProgress ()
	{
		this.Progress.Clear ();
	}

	/// <summary>
	/// 数個のフォントをダウンロードする.
	/// </summary>
	public void DownloadFonts (Action onSuccess, Action<object> onError)
	{
		this.DownloadFonts (false, onSuccess, onError);
	}

	/// <summary>
	/// Resolves at once when the latest fonts for the player's language, or the device language
	/// when there is no player, are already present. Download exceptions become retriable errors.
	/// skipProgressReports lets callers leave Progress untouched.
	/// </summary>
	public void DownloadFonts (bool skipProgressReports, Action onSuccess, Action<object> onError)
	{
		if (this.HasLatestFont ()) {
			onSuccess ();
			return;
		}

		Debug.Log ("download fonts.");

		var player = this.Context.Player;
		var userLanguage = ((player != null) ? player.Language : LSUserLanguage.CurrentDeviceLanguage);
		var fontMgr = LSFontManager.Instance;
		var coroutine = fontMgr.DownloadLatestFonts (userLanguage, onSuccess, delegate (float p) {
			if (!skipProgressReports) {
				this.OnProgress (TaskToken.DownloadFonts, p);
			}
		});

		coroutine.OnException+= delegate(Exception exp) {
			onError(new LSLaunchingError(exp, TaskToken.DownloadFonts, true));
		};
	}

	/// <summary>
	/// The dialog for the reported state is shown first, and the outcome is decided only in its
	/// callback. When continuing is not allowed, neither callback is called, so the task stays
	/// pending and isUnderHSPStateError is raised.
	/// </summary>
	public void CheckHSPLaunchingState (Action onSuccess, Action<object> onError)
	{
		Debug.Log ("check hsp launching state.");
		this.OnProgress (TaskToken.CheckHSPLaunchingState, 0f);
		
		var launchingStateChecker = SE9Singleton<LSHSPLaunchingStateChecker>.Instance;
		
		launchingStateChecker.CheckState(
			(HSPServiceProperties.HSPLaunchingState state, bool canContinue) => {
				
				// Marked retriable, but OnBeforeRetry returns NeverEnd once destroyed, so no rerun
				// follows.
				if (this.destroyed) {
					onError(new LSLaunchingError("GameStartingSequence Destroyed.", GameStartingSequence.TaskToken.CheckHSPLaunchingState, true));
					return;
				}
				
				launchingStateChecker.ShowDialogAccordingToState (state, delegate {
					if (canContinue) {
						this.isUnderHSPStateError = false;
						this.OnProgress (TaskToken.CheckHSPLaunchingState, 1f);
						onSuccess();
					} else {
						this.isUnderHSPStateError = true;
					}
				});
			},
			(HSPResult error) => {
				onError(new LSLaunchingError(error, TaskToken.CheckHSPLaunchingState, true));
			});
	}

	/// <summary>
	/// After login, the editor succeeds at once. On a device, a changed account resets the game and
	/// returns NeverEnd, so this task never completes. Otherwise the LAN SDK is initialized again
	/// with the member number from the login.
	/// </summary>
	private void LoginToHSP (Action onSuccess, Action<object> onError)
	{
		Debug.Log ("login to hsp.");
		this.OnProgress (TaskToken.LoginToHSP, 0f);

		LSHSPManager.Instance.LoginToHSP (true).Then (isPlayable => {

			if (this.destroyed) {
				onError(new LSLaunchingError("GameStartingSequence Destroyed.", GameStartingSequence.TaskToken.LoginToHSP, true));
				return;
			}

			if(Application.isEditor) {
				onSuccess();
				return;
			}

			Debug.Log("isPlayable = " + isPlayable);

			CheckLineAccountChanged().ThenPromiseVoid(delegate(bool changed) {

				if (this.destroyed) {
					return Promise.Reject(new LSLaunchingError("GameStartingSequence Destroyed.", GameStartingSequence.TaskToken.LoginToHSP, true));
				}

				if(changed) {
					LSGameManager.Instance.ResetGame(true, true, false);
					return Promise.NeverEnd;
				} else {
					this.InitializeLANSDK(HSPCore.GetInstance().GetMemberNo());
					onSuccess();
					return Promise.Resolve();
				}

			}).Catch(delegate(object error) {
				// Values that are not exceptions are wrapped as retriable errors so that the
				// group's retry logic sees an LSLaunchingError.
				var exp = error as Exception ?? new LSLaunchingError(error.ToString(), TaskToken.LoginToHSP, true);
				onError(exp);
			});

		}).Catch<HSPResult> (delegate(HSPResult error) {
			onError (new LSLaunchingError (error, TaskToken.LoginToHSP, true));
		}).Catch(delegate(object error) {
			var exp = (error as Exception) ?? new Exception(error.ToString());
			onError(new LSLaunchingError(exp, TaskToken.LoginToHSP, true));
		});
	}

	/// <summary>
	/// Has no body, so its task resolves at once and reports 0 then 1.
	/// </summary>
	private void RegisterForRemoteNotification ()
	{
	}
	
	/// <summary>
	/// Does nothing when a valid profile is already saved. Otherwise it loads the mid and the
	/// detailed profile together and saves the hashed member number, sno, player type, age and
	/// gender.
	/// </summary>
	private IPromise LoadAndSaveLineInformation ()
	{
		LineProfileDataManager dataMgr = new LineProfileDataManager ();
		
		if (dataMgr.IsValidProfileSaved ()) {
			return Promise.Resolve ();
		}
		
		Debug.Log ("load and save line information.");
		this.OnProgress (TaskToken.LoadAndSaveLineInformation, 0f);
		
		return Promise.CollectAllResults (new IPromise[] {
			this.LoadMyMid (),
			this.LoadMyDetailedProfile ()
		}).Then (results => {
			// CollectAllResults keeps input order: index 0 is the mid and index 1 is the profile.
			var mid = (string)results [0];
			var profile = (HSPDetailedProfile)results [1];
			
			var hspMemberNo = this.GetHSPMemberNoFromMid (mid);
			var sno = this.GetMySno (mid);
			var playerType = this.GetMyPlayerType ();
			// A null profile (editor, or unauthorized account) saves age 0 and gender value 0.
			var age = 0;
			var gender = (HSPDetailedProfile.HSPGender)0;
			
			if (profile != null) {
				age = profile.GetAge ();
				gender = profile.GetGender ();
			}

			dataMgr.Save (hspMemberNo, sno, playerType, age, gender);
			this.OnProgress (TaskToken.LoadAndSaveLineInformation, 1f);
		});
	}

	private IPromise<string> LoadMyHSPMemberNo ()
	{
		return this.LoadMyMid ().Then (mid => {
			return this.GetHSPMemberNoFromMid (mid);
		});
	}

	/// <summary>
	/// The stored member number is the hashed mid, the same value CheckLineAccountChanged compares
	/// against.
	/// </summary>
	private string GetHSPMemberNoFromMid (string mid)
	{
		return LSHSPUtil.HashMid (mid);
	}

	/// <summary>
	/// In the editor each call produces a new 16-character random value from two 8-character
	/// slices, so two calls in one launch differ. On a device, both error types from QueryMyMid
	/// become retriable errors.
	/// </summary>
	private IPromise<string> LoadMyMid ()
	{
		Debug.Log ("load my mid.");
		
		if (Application.isEditor) {
		    string mid = null;

			// Editorで使うmid
			if (string.IsNullOrEmpty (mid)) {
				mid = Path.GetRandomFileName ().Substring (0, 8) + Path.GetRandomFileName ().Substring (0, 8);
			}
			return Promise.Resolve (mid);
		}
		
		return LSHSPManager.Instance.QueryMyMid (true, false)
			.PipeError<string>(error => new LSLaunchingError(error, TaskToken.LoadMyMid, true))
			.PipeError<HSPResult>(error => new LSLaunchingError(error, TaskToken.LoadMyMid, true));
	}

	/// <summary>
	/// Resolves null in the editor or when the account is not authorized. A null result from
	/// LoadDetail becomes a retriable error; a coroutine exception is passed on as is, so the
	/// groups do not retry it.
	/// </summary>
	private IPromise<HSPDetailedProfile> LoadMyDetailedProfile ()
	{
		Debug.Log ("load my detailed profile.");
		
		if (Application.isEditor || !HSPLine.IsAccountAuthorized ()) {
			return Promise.Resolve<HSPDetailedProfile> (null);
		}
		
		return Promise.Create<HSPDetailedProfile> (delegate(Action<HSPDetailedProfile> onSuccess, Action<object> onError) {
			LSMyProfileController profileManager = SE9Singleton<LSMyProfileController>.Instance;

			this.TryCoroutine (profileManager.LoadDetail (true, delegate(HSPDetailedProfile profile) {
				if (profile != null) {
					onSuccess (profile);
				} else {
					onError (new LSLaunchingError (profileManager.LastLoadDetailedError,
					                              GameStartingSequence.TaskToken.LoadMyDetaildProfile, true));
				}
			}), delegate(Exception exp) {
				onError (exp);
			});
		});
	}

	/// <summary>
	/// The editor reuses the mid; a device uses the HSP member number as text.
	/// </summary>
	private string GetMySno (string mid)
	{
		if (Application.isEditor) {
			return mid;
		}

		var hspCore = HSPCore.GetInstance ();
		return hspCore.GetMemberNo ().ToString ();
	}
	
	private int GetMyPlayerType ()
	{
		if (Application.isEditor) {
			return (int)PlayerType.Guest;
		}
		
		var hspManager = SE9Singleton<LSHSPManager>.Instance;
		
		if (hspManager.LoggedInAsGuest) {
			return (int)PlayerType.Guest;
		}
		
		return (int)PlayerType.User;
	}

	/// <summary>
	/// Registers through CreatePlayerAPI and saves the registration data. A new player gets a local
	/// Player row. Otherwise the save data is taken over, Player is reloaded, and
	/// InitialDownloadFlag is set, which later makes IsNeedToPlayOpening false. API error responses
	/// become retriable errors.
	/// </summary>
	public IPromise CreatePlayer ()
	{
		Debug.Log ("create player.");

		this.OnProgress (TaskToken.CreatePlayer, 0f);

		var playerRegistrationDataManager = PlayerRegistrationDataManager.Instance;
		// Despite its name, this holds Context.Street, which owns the Players set.
		var context = this.Context.Street;

		return APISingletonModel<CreatePlayerAPI>.Instance
			.Call (DEFAULT_NICKNAME)
			.Then (resp => {
			if (this.destroyed) {
				throw new LSLaunchingError("GameStartingSequence Destroyed.", GameStartingSequence.TaskToken.CreatePlayer, true);
			}
			
			var registrationData = playerRegistrationDataManager.SaveRegistrationData (resp);
			
			if (resp.IsNewPlayer) {
				context.Players.Create (registrationData);
				context.SaveChanges ();
				
				this.NewOrTransferringState = GameStartingSequenceNewOrTransferringState.NewPlayer;
			} else {
				playerRegistrationDataManager.TakeOverSaveData (resp);
				context.Load<Player> (true);
				context.OtherStatus.InitialDownloadFlag = true;
				
				this.NewOrTransferringState = GameStartingSequenceNewOrTransferringState.TransferringPlayer;
			}
		}).Then (delegate () {
			LSLocalization.ResetLanguage ();
		}).Then (delegate () {
			this.OnProgress (TaskToken.CreatePlayer, 1f);
		}).PipeError<LSAPIResponse>(
			errorResp => new LSLaunchingError (errorResp, TaskToken.CreatePlayer, true));
	}

	/// <summary>
	/// Presents only when a cross promotion was loaded and reports ready; otherwise it does
	/// nothing.
	/// </summary>
	public void ShowAdsCrossPromotion ()
	{
		if (this.loadedCrossPromotion != null && this.loadedCrossPromotion.isReady) {
			this.loadedCrossPromotion.Present ();
		}
	}

	/// <summary>
	/// Returns before the mid has loaded, so its task resolves without waiting for the install
	/// request.
	/// </summary>
	public void InstallAdsSDK ()
	{
		this.LoadMyMid ().Then (mid => {
			var sno = this.GetMySno (mid);

			LineAdsSdkNativeBridge.RequestInstall (mid, sno);
		});
	}

	private void FlushLogs ()
	{
		APISingletonModel<LogActionAPI>.Instance.LogDailyIfNeed ();
		APISingletonModel<LogActionAPI>.Instance.FlushLogsIfNeed ();

		APISingletonModel<LogConsumptionAPI>.Instance.SendLogsIfNeed ();
	}

	/// <summary>
	/// 必須データをダウンロードする.
	/// Seed, HinaArare 等のデータがダウンロードされる.
	/// </summary>
	public void DownloadInitialResource (Action onSuccess, Action<object> onError)
	{
		Debug.Log ("download initial resource.");
		
		var downloader = new LSInitialResourceDownloader ();
		
		LSGameManager.Instance.TryCoroutine (
			downloader.Download (delegate(LSInitialResourceDownloadError error) {
				if (error == null) {
					onSuccess ();

				} else {
					onError (new LSLaunchingError (error, TaskToken.None, true));
				}
			}, delegate(float p) {
				this.OnProgress (TaskToken.DownloadInitialResource, p);
			}), delegate(Exception exp) {
				onError (exp);
			}
		);
	}

	/// <summary>
	/// Failing to decide whether the stored member number needs fixing is a non-retriable error.
	/// When a fix is needed, the hashed member number and player type are refreshed and sent;
	/// otherwise AuthAPI is called with null and -1. The response fills the confiscation, data-fix
	/// and gift-building sets that later tasks read.
	/// </summary>
	private IPromise AuthUser ()
	{
		Debug.Log ("auth user.");

		this.OnProgress (TaskToken.AuthUser, 0f);

		var lineProfileDataManager = new LineProfileDataManager();
		var lineProfileData = lineProfileDataManager.GetLineProfileData();
		
		bool needsToFixHSPMemberNo;

		if (!lineProfileData.TryCheckNeedOfHSPMemberNoFix (out needsToFixHSPMemberNo)) {
			var fixChecingError = new LSLaunchingError ("Failed to check need of hsp member no", TaskToken.AuthUser, false);

			return Promise.Reject (fixChecingError);
		}

		return Promise<AuthAPI.Response>.If(needsToFixHSPMemberNo)
			.Invoke (delegate {
				Debug.LogWarning ("Needs to fix hsp member no");
				return LoadMyHSPMemberNo ().ThenPromise (delegate(string hspMemberNo) {
					lineProfileData.encryptedMidAsMemberNo = hspMemberNo;
					lineProfileData.playerType = GetMyPlayerType ();
					return APISingletonModel<AuthAPI>.Instance.Call (hspMemberNo, lineProfileData.playerType);
				});
			}, delegate {
				return APISingletonModel<AuthAPI>.Instance.Call (null, -1);
			})
			.Then(delegate(AuthAPI.Response resp) {

                SE9Singleton<AuthResponseStore>.Instance.Store(resp);

				var context = this.Context;
				context.Confiscations = new TallaZa.Data.EntitySet<TallaZa.Data.GameContext, Confiscation>(context, resp.Confiscations);
				context.PlayerDataFixes = new PlayerDataFixSet(context, resp.PlayerDataFixes);
				context.PlayerDataFixQueries = new TallaZa.Data.EntitySet<TallaZa.Data.GameContext, PlayerDataFixQuery>(context, resp.PlayerDataFixQueries);
				context.PlayerDataFixFilterQueries = new TallaZa.Data.EntitySet<TallaZa.Data.GameContext, PlayerDataFixFilterQuery>(context, resp.PlayerDataFixFilterQueries);
				context.PlayerGiftBuildings = new TallaZa.Data.EntitySet<TallaZa.Data.GameContext, PlayerGiftBuilding>(context, resp.PlayerGiftBuildings);
				
				// The corrected profile is saved only after authentication succeeds, so a failed
				// call leaves the stored profile unchanged.
				if(needsToFixHSPMemberNo) {
					lineProfileDataManager.Save(lineProfileData);
				}

				this.OnProgress (TaskToken.AuthUser, 1f);
			})
			.PipeError<AuthAPI.Response>(errorResp => new LSLaunchingError (errorResp.APIResponse, TaskToken.AuthUser, true));
	}

	/// <summary>
	/// Pulls master data through the context; error responses become retriable errors. Skipped when
	/// skipMasterDataSync is set.
	/// </summary>
	public IPromise Sync ()
	{
		Debug.Log ("sync.");
		this.OnProgress (TaskToken.Sync, 0f);

		return this.Context.SyncDataFromServer ()
			.Then (delegate () {
			this.OnProgress (TaskToken.Sync, 1f);
		}).PipeError<LSAPIResponse>(
			errorResp => new LSLaunchingError (errorResp, TaskToken.Sync, true));
	}

	/// <summary>
	/// Exceptions from ExecuteFixes are logged and swallowed, so this task always succeeds; after
	/// an exception fixAppeared stays false and no full reload is requested.
	/// </summary>
	private void ExecutePlayerDataFixes ()
	{
		// データ修正処理に時間がかかっている可能性を低くするために,
		// Fix 処理実行の前に Save する.

		var context = this.Context.Street;

		context.SaveChanges ();

		Debug.Log ("execute player data fixes.");

		bool fixAppeared = false;

		try {
			fixAppeared = this.Context.PlayerDataFixes.ExecuteFixes ();
		} catch (Exception exp) {
			Debug.LogException (exp);
			Debug.LogError ("exception thrown while executing fixes.");
		}

		if (fixAppeared) {
			Debug.Log ("player data fixed. refresh player data.");
			this.shouldRefreshAllPlayerData = true;
		}
	}

	/// <summary>
	/// An InvalidOperationException is treated as corrupt saved data and becomes non-retriable;
	/// other exceptions are rethrown. A full reload also resets the language and clears the flag.
	/// Resource schedules are injected after loading.
	/// </summary>
	private IEnumerator LoadGameData ()
	{
		var context = this.Context;

		yield return this.TryCoroutine (context.LoadAll (this.shouldRefreshAllPlayerData), delegate(Exception e) {
			if(e is InvalidOperationException) {
				// ClientContext 回りのエラーは、シリアライズデータが不正とみなすことにする.
				throw new LSLaunchingError(e, TaskToken.LoadGameData, false);
			}
			throw e;
		});

		if (this.shouldRefreshAllPlayerData) {
			LSLocalization.ResetLanguage ();

			this.shouldRefreshAllPlayerData = false;
		}

		context.ResourceSchedules.MakeInjectionToResources ();
	}

	/// <summary>
	/// Creates and prepares the panel early so it can be shown at once near the end; the decision
	/// reads IsOpeningPlayed at this point.
	/// </summary>
	private IEnumerator PrepareStartingPanelIfNeed ()
	{
		if (this.IsNeedToShowStartingPanel ()) {
			Debug.Log ("prepare starting panel");
			this.preparedStartingPanel = SE9UIManager.CreateWindow<LSStartingPanel> (string.Empty, true);
			yield return this.TryCoroutine(this.preparedStartingPanel.Prepare(true).Wait());
		}
	}

	/// <summary>
	/// The server save is always issued. When a successful save is recent, its result is ignored;
	/// otherwise the task waits for it and maps HSP and API errors to retriable errors. Each retry
	/// issues a new save.
	/// </summary>
	private IPromise SaveToServer ()
	{
		IPromise savePromise = this.Context.SaveToServer (false);
		
		if (this.IsSavedToServerRecently (SAVE_TO_SERVER_IF_NOT_SAVED_WHILE_RECENT_N_LAUNCH)) {
			// return immediately because the latest save has been success.
			return Promise.Resolve ();
		} else {
			// check success of save.
			return savePromise
				.PipeError<HSPResult> (hspError => new LSLaunchingError (hspError, TaskToken.SaveToServer, true))
				.PipeError<LSAPIResponse> (errorResp => new LSLaunchingError (errorResp, TaskToken.SaveToServer, true));
		}
	}
	
	/// <summary>
	/// For example, StartGameNumber 10 with LastServerSavedLaunch 7 gives 3, within n = 3, so true;
	/// a value of 6 gives 4, so false. A missing Street or OtherStatus returns false, which makes
	/// the save awaited.
	/// </summary>
	private bool IsSavedToServerRecently (int n)
	{
		if (this.Context.Street == null) {
			Debug.LogWarning ("Street not yet loaded.");
			return false;
		}

		var os = this.Context.Street.OtherStatus;

		if (os == null) {
			Debug.LogWarning ("OtherStatus not yet loaded.");
			return false;
		}

		return os.StartGameNumber - os.LastServerSavedLaunch <= n;
	}

	/// <summary>
	/// Acts on the first pending gift only. It needs a configured gift building id, its building
	/// data and a vacant Loft section. The building is built in the API callback, so the task
	/// resolves before the server answers.
	/// </summary>
	private void ReceiveGiftBuilding ()
	{
		var entitySet = this.Context.PlayerGiftBuildings;

		if (!entitySet.Any ()) {
			return;
		}

		var maybeGiftFriendBuildingId = LSGameManager.GameContext.BalanceSettings.GiftFriendBuildingId;

		if (!maybeGiftFriendBuildingId.HasValue) {
			return;
		}

		Building buildingData = LSGameManager.GameContext.Buildings.Get(maybeGiftFriendBuildingId.Value);

		if (buildingData == null) {
			return;
		}

		var vacantSections = this.Context.Street.PlayerBuildings.GetValidVacantSections(buildingData.LaneType, scenes_id.Loft, buildingData.Width);

		if (!vacantSections.Any ()) {
			return;
		}

		var playerGiftBuilding = entitySet.FirstOrDefault ();

		int toPlayerId = playerGiftBuilding.PlayerId;

		APISingletonModel<ReceiveGiftBuildingAPI>.Instance.Call(toPlayerId, callback => {

			if(callback.IsSucceeded) {
				this.Context.Street.PlayerBuildings.BuildBuilding(scenes_id.Loft, buildingData);
			}

		});
	}

	/// <summary>
	/// Any earlier promotion is cleaned first, and nothing more happens unless EnableLineAds is 1.
	/// The coroutine waits for the connect callback, then loads the promotion and polls
	/// LineAdsSdk.isLoadFinish.
	/// </summary>
	private IEnumerator LoadAdsCrossPromotion ()
	{
		if (this.loadedCrossPromotion != null) {
			this.loadedCrossPromotion.Clean ();
			this.loadedCrossPromotion = null;
		}

		var enableLineAds = false;

		enableLineAds =	LSGameManager.GameContext.BalanceSettings.EnableLineAds == 1 ? true : false;

		if (enableLineAds) {
			bool isDone = false;

			string mId = string.Empty;
			string sNo = string.Empty;

			this.LoadMyMid ().Then (mid => {

				mId = mid;
				sNo = this.GetMySno (mId);

				LineAdsSdk.RequestConnect (LineAdsSdkNativeBridge._secretKey, LineAdsSdkNativeBridge._appId, sNo,
				() => {
					isDone = true;
				});
			});


			while(!isDone) { yield return null; }


			this.loadedCrossPromotion = new LASCrossPromotion (mId, LineAdsSdkNativeBridge._publisherId,
			                                               LineAdsSdk.Orientation.Landscape);

			// Cleared before Load so the loop below waits for this load's completion, not an
			// earlier one.
			LineAdsSdk.isLoadFinish = false;

			this.loadedCrossPromotion.Load ();

			float timer = 0f;

			// Time.deltaTime accumulates per frame; after more than 10 seconds (about 600 frames
			// at 60 fps) the wait ends with a warning, and the task still succeeds.
			while(!LineAdsSdk.isLoadFinish) {
				timer += Time.deltaTime;

				if(timer > 10f) {
					Debug.LogWarning("Ads Cross Promotion TimeOut");
					break;
				}

				yield return null;
			}
		}
	}

	/// <summary>
	/// Download asset bundles.
	/// </summary>
	public IPromise DownloadAssetBundle ()
	{
		return Promise.Create (delegate(Action onSuccess, Action<object> onError) {
			Debug.Log ("download asset bundles.");
			this.OnProgress (GameStartingSequence.TaskToken.DownloadAssetBundle, 0f);
			
			var downloader = new LSAssetBundleDownloader ();

			downloader.DeleteUnneededAssetBundles ();

			downloader.DownloadOnLaunch ((bool succeeded, Exception exp) => {
				if (succeeded) {
					onSuccess ();
				} else {
					onError (exp);
				}
			}, (float progress) => {
				this.OnProgress (GameStartingSequence.TaskToken.DownloadAssetBundle, progress);
			});
		}).Then (() => {
			this.OnProgress (GameStartingSequence.TaskToken.DownloadAssetBundle, 1f);
		}).Catch<SE9AssetBundleError> (e => {
			var error = new LSLaunchingError (e, TaskToken.DownloadAssetBundle, true);
			if (e.AssetBundleErrorCode == SE9AssetBundleErrorCode.NetworkError || e.AssetBundleErrorCode == SE9AssetBundleErrorCode.UnknownHttpError){
				error.IsRetriable = true;
			}
			else{
				error.IsRetriable = false;
			}
			throw error ;
		});
	}

	/// <summary>
	/// Download errors of the manager's own type become retriable errors for this token.
	/// </summary>
	public IPromise DownloadAudioClip ()
	{
		return LSDownloadedAudioManager.DownloadToStartGame ().Catch<LSDownloadedAudioManager.DownloadError> (e => {
			throw new LSLaunchingError (e, TaskToken.DownloadAudioClip, true);
		});
	}

	/// <summary>
	/// Resolves or rejects through a deferred when the balance callback returns; a failed HSPResult
	/// becomes a retriable error.
	/// </summary>
	public IPromise QueryMarbleBalance()
	{
		Debug.Log ("query marble balance");

		var deferr = Promise.Defer();

		this.Context.Player.UpdateMarbleBalance(delegate(long freeCoinBalance, long paidCoinBalance, long totalCoinBalance, HSPResult result) {

			if(result.IsSuccess()) {
				deferr.Resolve();
			} else {
				deferr.Reject(new LSLaunchingError(result, TaskToken.QueryMarbleBalance, true));
			}
		});

		return deferr.Promise;
	}

	public IPromise Confiscate()
	{
		Debug.Log ("confiscate");

		return this.Context.Street.PlayerConfiscations.ExecuteConfiscations ();
	}

	/// <summary>
	/// Loads the pet data from the server and then its asset bundle when model master data exists.
	/// Every failure is logged and swallowed, so this task always succeeds, though progress reaches
	/// 1 only on the success path.
	/// </summary>
	public IPromise LoadHarapeko ()
	{
		Debug.Log ("load harapeko.");
		this.OnProgress (GameStartingSequence.TaskToken.LoadHarapeko, 0f);

		HarapekoManager hara =  HarapekoManager.Instance;

		return LSAPIHelper.ToPromise (hara.LoadHarapekoFromServer)
			.ThenPromiseVoid (delegate {
				var modelData = HarapekoManager.Instance.MyHarapekoModelData;

				if (modelData == null || modelData.MasterData == null) {
					return Promise.Resolve();
				}
				
				var assetBundleDownloader = new LSAssetBundleDownloader();
				
				return assetBundleDownloader.Download(0 ,modelData.MasterData.AssetBundleData);
			}).Then(delegate () {
				this.OnProgress(TaskToken.LoadHarapeko, 1f);
			}).Catch(delegate(object error) {
				Debug.LogWarning("harapeko load failed.");
				Debug.LogWarning(error);
			});
	}

	/// <summary>
	/// Finishes at once when the opening has not started and is not needed. Otherwise it polls each
	/// frame until PlayOpening reaches 1, which Task.Execute writes after the opening resolves or
	/// when it was skipped.
	/// </summary>
	private IEnumerator WaitOpeningFinished ()
	{
		if (this.GetProgress (TaskToken.PlayOpening) == 0f && !IsNeedToPlayOpening ()) {
			yield break;
		}
		
		while (this.GetProgress(GameStartingSequence.TaskToken.PlayOpening) < 1f) {
			yield return null;
		}
	}

	/// <summary>
	/// Must follow WaitOpeningFinished, which its parent sequence guarantees.
	/// </summary>
	private void ConstructScene ()
	{
		Debug.Log ("construct scene");
		LSGameManager.Instance.ConstructScene ();
		
	}

	/// <summary>
	/// Holds the opening branch back for as long as any task in the tree is retrying.
	/// </summary>
	private IEnumerator WaitRetryFinishedForOpening ()
	{
		while (this.IsRetrying) {
			yield return null;
		}
	}
	
	private IPromise PlayOpening ()
	{
		Debug.Log ("play opening");
		
		// Set before the opening promise starts, so MoveToLoft deconstructs the opening even if
		// playback did not finish normally.
		this.IsOpeningPlayed = true;
		return LSGameManager.Instance.PlayOpening ();
	}

	private IEnumerator RetryUnfixedMarbleTransactions ()
	{
		yield return LSMarbleActionHandler.Instance.RetryUnfixedTransactionsForLaunching ();
	}

	/// <summary>
	/// ExecuteAll starts all stored actions. The result is awaited only when the retry limit was
	/// exceeded, with those two error types ignored; otherwise the task resolves at once.
	/// </summary>
	private IPromise RetryRetriableRequestActions()
	{
		var retriableRequestActions = this.Context.RetriableRequestActions;

		bool isRetryLimitExceeded;
		var promise = retriableRequestActions.ExecuteAll (out isRetryLimitExceeded);

		if (isRetryLimitExceeded) {
			return promise
				.Ignore<RetriableRequestRetryLimitExceededError> ()
				.Ignore<RetriableRequestCancelledError> ();
		} else {
			return Promise.Resolve ();
		}
	}

	/// <summary>
	/// Releases the opening graphics when an opening was played, waits every frame until no
	/// player-data reset is in progress, and then moves to the loft.
	/// </summary>
	private IEnumerator MoveToLoft ()
	{
		if (this.IsOpeningPlayed) {
			Debug.Log ("deconstruct opening");
			// 開始シーケンスから戻る必要があるなら、開始シーケンス分のグラフィックスを解放.
			yield return OpeningConstructor.Instance.DeConstructOpening ();
		}

		while (GameStartingSequenceController.Instance.PlayerDataResetState != PlayerDataResetState.None) {
			yield return null;
		}

		yield return this.TryCoroutine (LSGameManager.Instance.MoveToLoft ());
	}

	/// <summary>
	/// Persists local changes before the server save that follows it in the tail.
	/// </summary>
	private void SavePlayerData ()
	{
		this.Context.SaveChanges ();
	}

	/// <summary>
	/// Seeds each history set only when it is empty. Buildings are grouped by id, so three
	/// buildings with id 5 give Create(5, 0, 3); items are copied with their current quantity.
	/// </summary>
	private void CreateHadPlayerData ()
	{
		var hadBuildings = this.Context.Street.PlayerHadBuildings;

		if (!hadBuildings.Any ()) {

			var lookup = this.Context.Street.PlayerBuildings.ToLookup (x => x.BuildingId);

			foreach (var kv in lookup) {
				hadBuildings.Create(kv.Key, 0, kv.Count());
			}
		}

		var hadItems = this.Context.Street.PlayerHadItems;

		if (!hadItems.Any ()) {

			var items = this.Context.Street.PlayerItems.ToList ();

			foreach (var item in items) {
				hadItems.Create(item.ItemId, 0, item.Quantity);
			}
		}
	}

	/// <summary>
	/// Accepts pending reboot requests, then shows the prepared panel and waits until it is opened
	/// plus one more frame.
	/// </summary>
	private IEnumerator ShowStartingPanelIfNeed ()
	{
		if (this.preparedStartingPanel != null) {
			LSRebootRequestService.AcceptRequest ();
			
			this.preparedStartingPanel.Show (false);

			while (this.preparedStartingPanel.State != SE9UIWindowState.Opened) {
				yield return null;
			}
			yield return null;
		}
	}

	/// <summary>
	/// With no saved profile, or when the stored number still needs fixing, the account counts as
	/// unchanged. A failed check is a non-retriable rejection. Otherwise the hash of the current
	/// mid is compared with the stored one.
	/// </summary>
	private IPromise<bool> CheckLineAccountChanged()
	{
		LineProfileDataManager dataMgr = new LineProfileDataManager ();
		LineProfileData profileData = dataMgr.GetLineProfileData();

		if (profileData == null) {
			return Promise.Resolve(false);
		}

		bool needsToFixHSPMemberNo;

		if (!profileData.TryCheckNeedOfHSPMemberNoFix (out needsToFixHSPMemberNo)) {
			var fixChecingError = new LSLaunchingError ("Failed to check need of hsp member no", TaskToken.CheckLINEAccountChanged, false);

			return Promise.Reject<bool> (fixChecingError);
		}

		if(needsToFixHSPMemberNo) {
			return Promise.Resolve(false);
		}

		return LoadMyMid().Then(currentMid => {
			var hashedCurrentMId = LSHSPUtil.HashMid(currentMid);
			var currentHashedMId = profileData.encryptedMidAsMemberNo;

			return hashedCurrentMId != currentHashedMId;
		});
	}

	/// <summary>
	/// Returns the first LGLANUnityBehavior in the scene; with createIfNotFound it adds a new
	/// root-level one when none exists.
	/// </summary>
	private LGLANUnityBehavior FindLGLANUnityBehavior (bool createIfNotFound)
	{
		var unityBehavior = UnityEngine.Object.FindObjectOfType<LGLANUnityBehavior>();
		
		if (createIfNotFound && unityBehavior == null) {
			unityBehavior = NGUITools.AddChild<LGLANUnityBehavior>(null);
		}
		
		return unityBehavior;
	}

	private void InitializeLANSDK ()
	{
		this.InitializeLANSDK (HSPCore.GetInstance ().GetMemberNo ());
	}

	/// <summary>
	/// Does nothing in the editor; LoginToHSP calls it a second time with the member number from
	/// the login.
	/// </summary>
	private void InitializeLANSDK (long memberNo)
	{
		Debug.Log ("initialize LAN SDK");

		if (Application.isEditor) {
			return;
		}

		var lgLANUnityBehavior = this.FindLGLANUnityBehavior(true);
		
		if (lgLANUnityBehavior == null) {
			Debug.LogWarning("LGLANUnityBehaviour not found!");
			return;
		}

		lgLANUnityBehavior.initLANSDK("YOUR_LAN_GAME_ID", memberNo.ToString(), LSGameManager.Instance.config.connectionName);
	}

	/// <summary>
	/// Uses the same language choice as DownloadFonts, so the check and the download agree.
	/// </summary>
	private bool HasLatestFont ()
	{
		var player = this.Context.Player;
		var userLanguage = ((player != null) ? player.Language : LSUserLanguage.CurrentDeviceLanguage);
		
		return LSFontManager.Instance.HasLatestFontsOf (userLanguage);
	}

	/// <summary>
	/// On resume after a blocked launching state, all HSP views are closed and the game is reset.
	/// </summary>
	private void OnApplicationPause (bool paused)
	{
		if (!paused) {
			if (this.isUnderHSPStateError) {
				HSPUiLauncher.GetInstance ().CloseAllView ();
				LSGameManager.Instance.ResetGame (false, true, false);
			}
		}
	}

	/// <summary>
	/// Only the presence of registration data counts here, not the local Player row.
	/// </summary>
	public bool ExistsPlayerData ()
	{
		var registrationData = PlayerRegistrationDataManager.Instance.GetRegistrationData ();
		return (registrationData != null);
	}

	// オープニング再生の必要あり？
	private bool IsNeedToPlayOpening ()
	{
		var context = this.Context.Street;

		// A player who took over save data, or whose registration says transferring, skips the
		// opening; missing registration also returns false with a warning.
		if (context.OtherStatus.InitialDownloadFlag) {
			return false;
		}
		else {
			var registrationData = PlayerRegistrationDataManager.Instance.GetRegistrationData ();

			if (registrationData == null) {
				Debug.LogWarning ("please create player before decide whether to play opening.");
				return false;
			} else if (registrationData.newPlayer == (int)NewOrTransferringPlayer.Transferring) {
				return false;
			} else {
				return true;
			}
		}
	}

	/// <summary>
	/// The panel is shown only when the opening neither is needed nor has already started.
	/// </summary>
	private bool IsNeedToShowStartingPanel ()
	{
		return 	!this.IsNeedToPlayOpening () && !this.IsOpeningPlayed;
	}

	/// <summary>
	/// Overwrites the last value, so progress can move backward if a retried task reports 0 again.
	/// </summary>
	private void OnProgress (TaskToken token, float progress)
	{
		this.Progress [token] = progress;
	}

	/// <summary>
	/// Tokens with no entry read as 0.
	/// </summary>
	public float GetProgress (TaskToken taskToken)
	{
		float progress;
		if (!this.Progress.TryGetValue (taskToken, out progress)) {
			progress = 0f;
		}
		return progress;
	}

	public bool IsTaskActive (TaskToken token)
	{
		return this.activeTasks.Contains (token);
	}
		
	/// <summary>
	/// Also true for skipped tasks, because Execute writes 1 for them.
	/// </summary>
	public bool IsTaskDone (TaskToken token)
	{
		return this.GetProgress (token) >= 1f;
	}

	/// <summary>
	/// Once destroyed, NeverEnd keeps a retry from ever starting; otherwise the hook decides when
	/// it proceeds.
	/// </summary>
	private IPromise OnBeforeRetry (LSLaunchingError error)
	{
		if (destroyed) {
			return Promise.NeverEnd;
		}

		if(this.BeforeRetryAction != null) {
			return this.BeforeRetryAction(error);
		}

		return Promise.Empty;
	}

	/// <summary>
	/// The flag stops pending chains and callbacks; the loaded promotion is cleaned so it outlives
	/// nothing.
	/// </summary>
	void OnDestroy ()
	{
		this.destroyed = true;

		if (this.loadedCrossPromotion != null) {
			this.loadedCrossPromotion.Clean ();
			this.loadedCrossPromotion = null;
		}
	}
}
