/*
 * Shows and refreshes a modal loading animation while the game starting sequence runs. Each
 * LateUpdate walks an ordered array of Description stages, each a group of task tokens with a
 * message key and an optional weighted progress bar, moving past a stage once all its tasks are
 * done and its ExtraFrame wait has passed. The animation is dismissed when another window is on
 * top, the start button is active, player data is resetting, or the opening runs without the title
 * splash; otherwise it is created once and its message, progress, tips and mask are updated every
 * frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LaunchingAnimationController : SE9Singleton<LaunchingAnimationController>
{
	private GameStartingSequenceController startAppViewController;
	private GameStartingSequence appStarter;
	private LSTitleSplash titleSplash;
	private LoadingAnimationManager loadingAnimManager;
	private LoadingAnimationMetaData loadingAnim;
	private LSOpeningSequence openingSequence;

	/// <summary>
	/// Implementing IEnumerable with Add lets the stages be filled by collection initializers;
	/// weights reach the progress calculator only when ShouldUseProgressBar is true.
	/// </summary>
	private class Description : IEnumerable
	{
		private List<GameStartingSequence.TaskToken> taskTokens = new List<GameStartingSequence.TaskToken>();
		private LSProgressCalculator<GameStartingSequence.TaskToken> progressCalc = new LSProgressCalculator<GameStartingSequence.TaskToken>();
		
		public string MessageKey { get; private set; }
		public bool ShouldUseProgressBar { get; private set; }
		public int ExtraFrame { get; set; }
		
		public Description(string messageKey, bool shouldUseProgressBar, int extraFrame = 0)
		{
			MessageKey = messageKey;
			ShouldUseProgressBar = shouldUseProgressBar;
			ExtraFrame = extraFrame;
		}

		public void Add(GameStartingSequence.TaskToken taskToken)
		{
			Add(taskToken, 1f);
		}

		public void Add(GameStartingSequence.TaskToken taskToken, float weight)
		{
			taskTokens.Add(taskToken);

			if (ShouldUseProgressBar)
			{
				progressCalc.Add(taskToken, weight);
			}
		}

		/// <summary>
		/// Syncs the calculator with the sequence's progress and returns its value, which the
		/// caller scales by 100 for the bar.
		/// </summary>
		public float GetProgress(GameStartingSequence appStarter)
		{
			progressCalc.SyncWith(appStarter.Progress);
			return progressCalc.Progress;
		}

		/// <summary>
		/// True when every listed task is done, and also for a stage with no tasks.
		/// </summary>
		public bool IsDoneWith(GameStartingSequence appStarter)
		{
			for (int i = 0; i < taskTokens.Count; i++)
			{
				if (!appStarter.IsTaskDone(taskTokens[i]))
				{
					return false;
				}
			}
			return true;
		}
		
		public IEnumerator GetEnumerator() { return taskTokens.GetEnumerator(); }
	}

	public float maxProgressBarSpeed = 50f;
	
	private int currentDescIndex = 0;
	/// <summary>
	/// -1 means the current stage has not yet been seen done.
	/// </summary>
	private int currentDescDoneFrame = -1;
	/// <summary>
	/// The order is the display order; the last stage is never advanced past.
	/// </summary>
	private Description[] descs = new Description[]
	{
		new Description("Loading_LINELogin", false, 1)
		{
			GameStartingSequence.TaskToken.CheckHSPLaunchingState,
			GameStartingSequence.TaskToken.LoginToHSP,
			GameStartingSequence.TaskToken.LoadAndSaveLineInformation
		},
		new Description("Loading_CreatePlayer", false)
		{
			GameStartingSequence.TaskToken.CreatePlayer,
		},
		new Description("Loading_Sync", false, 1)
		{
			GameStartingSequence.TaskToken.AuthUser,
			GameStartingSequence.TaskToken.Sync,
			GameStartingSequence.TaskToken.LoadGameData,
		},
		new Description("Loading_DownloadInitialResource", true, 1)
		{
			GameStartingSequence.TaskToken.DownloadInitialResource,
		},
		new Description("Loading_DownloadAssetBundle", true, 2)
		{
			{ GameStartingSequence.TaskToken.PrepareStartingPanel, 4f },
			{ GameStartingSequence.TaskToken.DownloadAssetBundle, 6f },
			{ GameStartingSequence.TaskToken.DownloadAudioClip, 0.5f },
			{ GameStartingSequence.TaskToken.QueryMarbleBalance, 0.2f },
			{ GameStartingSequence.TaskToken.LoadHarapeko, 0.2f },
			{ GameStartingSequence.TaskToken.RetryUnfixedMarbleTransactions, 0.2f },
		},
		// ロフトに来るまでの間は、必ずこのAnimが表示されている状態
		new Description(string.Empty, false)
		{
			GameStartingSequence.TaskToken.MoveToLoft,
		},
		new Description(string.Empty, false)
		{
			GameStartingSequence.TaskToken.ShowStartingPanel,
		},
	};

	protected override void Awake()
	{
		startAppViewController = GameStartingSequenceController.Instance;
		appStarter = GameStartingSequence.Instance;
		titleSplash = FindObjectOfType<LSTitleSplash>();
		loadingAnimManager = LoadingAnimationManager.Instance;
	}

	void LateUpdate()
	{
		UpdateLoadingAnimation();
	}

	void UpdateLoadingAnimation()
	{
		if(openingSequence == null)
		{
			openingSequence = LSOpeningSequence.Instance;
		}
		
		bool shouldAdvanceCurrentDesc = false;
		Description desc = descs[currentDescIndex];
		if (desc.IsDoneWith(appStarter))
		{
			if (currentDescDoneFrame < 0)
			{
				currentDescDoneFrame = Time.frameCount;
			}

			// E.g. a stage first seen done at frame 100 with ExtraFrame 2 advances at frame 102;
			// ExtraFrame 0 advances the same frame.
			if (Time.frameCount - currentDescDoneFrame >= desc.ExtraFrame)
			{
				shouldAdvanceCurrentDesc = true;
			}
		}
		
		if (shouldAdvanceCurrentDesc)
		{
			// Skips every following stage that is already done in one pass without waiting their
			// ExtraFrame, stopping at the last stage.
			while (currentDescIndex < descs.Length - 1 &&
				   desc.IsDoneWith(appStarter))
			{
				currentDescIndex++;
				desc = descs[currentDescIndex];
				currentDescDoneFrame = -1;
			}
		}
		
		// スタートパネル以外が表示されるようになったら消す．あるいは他のシーケンスに移ったら消す
		bool isAnimTarget = SE9UIManager.CurrentWindow == null || SE9UIManager.CurrentWindow is LSStartingPanel;
		// Dismissing sets loadingAnim to null, so a fresh animation is created once these
		// conditions clear.
		if(!isAnimTarget || titleSplash.IsGameStartButtonActive || startAppViewController.PlayerDataResetState == PlayerDataResetState.Resetting ||
		   (openingSequence != null && openingSequence.InSession && !titleSplash.IsShown))
		{
			if(loadingAnim != null)
			{
				loadingAnim.Dismiss();
				loadingAnim = null;
			}
			return;
		}

		bool isShowing = false;
		// isShowing makes ShowLoadingAnimation run once per created animation, after its
		// properties are set.
		if (loadingAnim == null)
		{
			loadingAnim = loadingAnimManager.CreateLoadingAnimation(LoadingAnimationType.ModalLewis , LoadingAnimationOption.UseTips);
			isShowing = true;
		}


		loadingAnim.ContentsType = DecideContentsType();
		
		// The message stays empty before the sequence runs and for stages with an empty key.
		if (!appStarter.IsExecuted || 
			string.IsNullOrEmpty(desc.MessageKey))
		{
			loadingAnim.Message = string.Empty;
		}
		else 
		{
			loadingAnim.Message = Localization.instance.Get(desc.MessageKey);
		}
		loadingAnim.UsesProgressBar = desc.ShouldUseProgressBar;
		// Tips are shown only once the Sync task is done.
		loadingAnim.UsesTips        = appStarter.IsTaskDone(GameStartingSequence.TaskToken.Sync);

		if (loadingAnim.UsesProgressBar &&
			loadingAnim.ProgressBar != null)
		{
			loadingAnim.ProgressBar.progressPercentage = desc.GetProgress(appStarter) * 100f;
		}
		
		if(appStarter.IsOpeningPlayed && appStarter.IsTaskActive(GameStartingSequence.TaskToken.MoveToLoft))
		{
			loadingAnim.MaskAlpha = 1;
		}
		else
		{
			// 同じく、ロフトまでへの遷移の遅さを隠すため
			loadingAnim.MaskAlpha = 0.75f;
		}

		if (isShowing)
		{
			LoadingAnimationManager.Instance.ShowLoadingAnimation(loadingAnim);
		}


	}
	
	/// <summary>
	/// None until fonts have loaded; then Launch for existing players and FirstLaunch for every
	/// other state.
	/// </summary>
	private LoadingAnimationContentsType DecideContentsType()
	{
		LSFontManager fontManager = LSFontManager.Instance;

		if (fontManager.HasLoadedFonts)
		{
			if (appStarter.NewOrTransferringState == GameStartingSequenceNewOrTransferringState.ExistingPlayer)
			{
				return LoadingAnimationContentsType.Launch;
			}
			else
			{
				return LoadingAnimationContentsType.FirstLaunch;
			}
		}
		else
		{
			return LoadingAnimationContentsType.None;
		}
	}

	/// <summary>
	/// The animation is dismissed on disable except while a level is loading or the application is
	/// quitting.
	/// </summary>
	void OnDisable()
	{
		if (loadingAnim != null && !Application.isLoadingLevel && !LSGameManager.applicationQuit)
		{
			loadingAnim.Dismiss();
			loadingAnim = null;
		}
	}
}
