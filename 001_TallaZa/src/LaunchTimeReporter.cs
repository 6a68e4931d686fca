/*
 * Times app start-up, game resets and each task of the game starting sequence with stopwatches
 * keyed by ReportKey, queues each result as an Entry and sends the queue in batches through
 * LogLaunchStatisticsAPI. Stopwatches start and stop in handlers for GameStartingSequence and
 * LSGameManager events, which are wired in through the Set methods after StartNewSequence has
 * cleared the previous ones. Flush sends nothing until a sequence type is known, and only for a
 * random sample of launches decided once per instance. Entries of a failed request go back into
 * the unsent queue for a later flush.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using TallaZa.Data;

public class LaunchTimeReporter : SE9Singleton<LaunchTimeReporter>
{
	/// <summary>
	/// The numeric values are sent as "code" by ToDictionaryForAPIRequest, so renumbering a key
	/// changes what the server receives; 10–27 mirror task tokens of the same name, 50 and above
	/// are spans between milestones.
	/// </summary>
	public enum ReportKey
	{
		AppInitialization = 1,
		GameReset         = 2,

		DownloadFonts           = 10,
		CheckHSPLaunchingState  = 11,
		LoginToHSP              = 12,
		LoadMyMid               = 13,
		CreatePlayer            = 14,
		AuthUser                = 15,
		Sync                    = 16,
		ExecutePlayerDataFixes  = 17,
		LoadGameData            = 18,
		PrepareStartingPanel    = 19,
		DownloadInitialResource = 20,
		DownloadAssetBundle     = 21,
		QueryMarbleBalance      = 22,
		MoveToLoft              = 23,
		DownloadAudioClip       = 24,
		SavePlayerData          = 25,
		LoadAdsCrossPromotion   = 26,
		SaveToServer            = 27,

		GameStartingSequenceTotal                        = 50,
		GameStartingSequenceStarted_To_OpeningStarted    = 51,
		AppInitializationStarted_To_GameStartingSequenceFinished             = 52,
		AppInitializationStarted_To_OpeningStarted       = 53,
		GameResetStarted_To_GameStartingSequenceFinished = 54,
		GameResetStarted_To_OpeningStarted = 55,
		GameStartingSequenceStarted_To_OpeningFinished = 56,
		AppInitializationStarted_To_OpeningFinished      = 57,
		GameResetStarted_To_OpeningFinished = 58,
	}

	/// <summary>
	/// Produced by GetSequenceType; Unknown makes Flush keep entries queued, and ExistingPlayer
	/// selects the lower sampling rate.
	/// </summary>
	public enum SequenceType
	{
		Unknown,
		UndecidableNewOrTransferringPlayer,
		NewPlayer,
		TransferringPlayer,
		ExistingPlayer
	}

	public const int              MAIN_LEVEL_INDEX                   = 1;

	/// <summary>
	/// A launch is reported when UnityEngine.Random.value falls below the rate, e.g. 0.1f gives
	/// about one launch in ten for non-existing players and 0.01f about one in a hundred for
	/// existing ones.
	/// </summary>
	private const float              NEW_PLAYER_REPORT_PROBABILITY      = 0.1f;
	private const float              EXISTING_PLAYER_REPORT_PROBABILITY = 0.01f;
	/// <summary>
	/// Seconds both before the first automatic Flush and between later ones.
	/// </summary>
	private const float              AUTO_FLUSH_INTERVAL                = 20f;

	/// <summary>
	/// Only tasks in this set get their own stopwatch; TaskTokenToReportKey has a case for each of
	/// them and throws for any other token.
	/// </summary>
	private static readonly HashSet<GameStartingSequence.TaskToken> targetTasks = new HashSet<GameStartingSequence.TaskToken> {
		GameStartingSequence.TaskToken.DownloadFonts,
		GameStartingSequence.TaskToken.CheckHSPLaunchingState,
		GameStartingSequence.TaskToken.LoginToHSP,
		GameStartingSequence.TaskToken.LoadMyMid,
		GameStartingSequence.TaskToken.CreatePlayer,
		GameStartingSequence.TaskToken.AuthUser,
		GameStartingSequence.TaskToken.Sync,
		GameStartingSequence.TaskToken.ExecutePlayerDataFixes,
		GameStartingSequence.TaskToken.LoadGameData,
		GameStartingSequence.TaskToken.PrepareStartingPanel,
		GameStartingSequence.TaskToken.SaveToServer,
		GameStartingSequence.TaskToken.DownloadInitialResource,
		GameStartingSequence.TaskToken.DownloadAssetBundle,
		GameStartingSequence.TaskToken.QueryMarbleBalance,
		GameStartingSequence.TaskToken.MoveToLoft,
		GameStartingSequence.TaskToken.DownloadAudioClip,
		GameStartingSequence.TaskToken.SavePlayerData,
		GameStartingSequence.TaskToken.LoadAdsCrossPromotion,
	};

	/// <summary>
	/// For new players, reporting any of these keys flushes at once instead of waiting for the
	/// timer.
	/// </summary>
	private static readonly HashSet<ReportKey> newPlayerReportKeyToFlush = new HashSet<ReportKey> {
		ReportKey.CreatePlayer,
		ReportKey.AppInitializationStarted_To_OpeningStarted,
		ReportKey.Sync,
		ReportKey.LoadGameData,
		ReportKey.DownloadAssetBundle,
		ReportKey.AppInitializationStarted_To_OpeningFinished,
		ReportKey.MoveToLoft,
	};

	public class Entry
	{
		public ReportKey Key {get; set;}
		public double Time {get; set;}
		public bool IsSucceeded {get; set;}
		public string Network {get; set;}
		public DateTime LoggedAt {get; set;}
		/// <summary>
		/// Set by Flush to the batch number, so each request's callbacks remove or requeue only
		/// their own entries.
		/// </summary>
		public int RequestSeq {get; set;}

		/// <summary>
		/// RequestSeq is not sent; LoggedAt is formatted by APIUtil.FormatDateTime.
		/// </summary>
		public Dictionary<string, object> ToDictionaryForAPIRequest()
		{
			Dictionary<string,object> ret = new Dictionary<string, object>();
			ret.Add("code", (int)Key);
			ret.Add("time", Time);
			ret.Add("succeeded", IsSucceeded);
			ret.Add("network", Network);
			ret.Add("create_time", APIUtil.FormatDateTime(LoggedAt));
			return ret;
		}

		public override string ToString()
		{
			return string.Format("[Entry: Key={0}, Time={1}, IsSucceeded={2}, Network={3}, LoggedAt={4}]", Key, Time, IsSucceeded, Network, LoggedAt);
		}
	}

	/// <summary>
	/// Null until the first ShouldReport call, then fixed for the life of this instance, across
	/// resets too.
	/// </summary>
	private bool?                                  shouldReport = null;
	
	private LSGameManager                          gameManager;   // set with  SetGameManager()
	private TallaZa.Data.GameContext                               context;       // set with SetContext ()

	private Guid                                   launchGuid;
	
	private List<Entry>                            unsentEntries;
	/// <summary>
	/// Entries of requests still in flight, possibly several batches at once, told apart by
	/// RequestSeq.
	/// </summary>
	private List<Entry>                            sendingEntries;

	private Dictionary<ReportKey, Stopwatch>       activeStopwatches;

	/// <summary>
	/// Counts StartNewSequence calls: 1 means the first start after app launch, larger values mean
	/// a reset, which picks AppInitialization or GameReset keys throughout.
	/// </summary>
	private int                                    startingCount = 0;
	private GameStartingSequence                   gameStartingSequence;
	
	private bool                                   pausing = false;

	/// <summary>
	/// Next batch number; the first Flush that sends uses 0.
	/// </summary>
	private int                                    currentRequestSeq = 0;


	void Awake()
	{
		unsentEntries = new List<Entry>();
		sendingEntries = new List<Entry>();
		activeStopwatches = new Dictionary<ReportKey, Stopwatch>();

		// LSTimer is given Flush with AUTO_FLUSH_INTERVAL as both the first delay and the repeat
		// interval.
		LSTimer.InvokeRepeating(Flush, AUTO_FLUSH_INTERVAL, AUTO_FLUSH_INTERVAL);

		// Only when the main level is the loaded one does Awake begin measuring by itself.
		if (UnityEngine.Application.loadedLevel == MAIN_LEVEL_INDEX)
		{
			StartNewSequence();
		}
	}

	public void StartNewSequence()
	{
		// The first call yields 1, which starts the app initialization stopwatches further down.
		startingCount++;
		
		// Generate new GUID for each reset.
		launchGuid = System.Guid.NewGuid();
		
		// Only queued entries are dropped; entries already being sent stay in sendingEntries and,
		// if their request fails, rejoin unsentEntries.
		unsentEntries.Clear();
		
		// Only the three reset stopwatches survive this swap, so a reset timed from
		// GameManager_OnGameReseting keeps running through this call; every other stopwatch is
		// discarded.
		Dictionary<ReportKey, Stopwatch> previous = activeStopwatches;
		activeStopwatches = new Dictionary<ReportKey, Stopwatch>();

		// 常に計測しているもの
		ReportKey[] alwaysMeasuringReportKeySet = new ReportKey[] {
			ReportKey.GameReset,
			ReportKey.GameResetStarted_To_GameStartingSequenceFinished,
			ReportKey.GameResetStarted_To_OpeningStarted,
		};

		foreach (ReportKey key in alwaysMeasuringReportKeySet)
		{
			Stopwatch sw;
			if (previous.TryGetValue(key, out sw))
			{
				activeStopwatches[key] = sw;
			}
		}

		// Unsubscribing stops the old sequence's events from reaching this reporter, and nulling
		// it lets SetGameStartingSequence accept the next one instead of throwing.
		if(gameStartingSequence != null)
		{
			gameStartingSequence.OnTaskStarted -= GameStartingSequence_OnTaskStarted;
			gameStartingSequence.OnTaskDone -= GameStartingSequence_OnTaskDone;
			gameStartingSequence.OnSequenceStarted -= GameStartingSequence_OnSequenceStarted;
			gameStartingSequence.OnAllTasksDone -= GameStartingSequence_OnAllTaskDone;
			gameStartingSequence = null;
		}
		
		if(gameManager != null)
		{
			gameManager.OnGameReseting -= GameManager_OnGameReseting;
			gameManager = null;
		}
		
		// With no context and no sequence, GetSequenceType returns Unknown, so Flush keeps entries
		// queued until the new references are set.
		context                 = null;
		
		// 起動ごとに計測しているもの
		if (startingCount == 1)
		{
			OnMeasurementStarted(ReportKey.AppInitialization);
			OnMeasurementStarted(ReportKey.AppInitializationStarted_To_GameStartingSequenceFinished);
			OnMeasurementStarted(ReportKey.AppInitializationStarted_To_OpeningStarted);
		}
	}
	
	/// <summary>
	/// Each Set method accepts one value per sequence; a second call throws ArgumentException until
	/// StartNewSequence clears the field.
	/// </summary>
	public void SetGameManager(LSGameManager gameManager)
	{
		if(this.gameManager != null)
		{
			throw new ArgumentException("LSGameManager already set.");
		}
		if(gameManager == null)
		{
			throw new ArgumentNullException("gameManager");
		}

		this.gameManager = gameManager;
		gameManager.OnGameReseting += GameManager_OnGameReseting;
	}
	
	public void SetContext(TallaZa.Data.GameContext context)
	{
		if(this.context != null)
		{
			throw new ArgumentException("GameContext already set.");
		}
		if(context == null)
		{
			throw new ArgumentNullException("context");
		}
		
		this.context = context;
	}

	public void SetGameStartingSequence(GameStartingSequence gameStartingSequence)
	{
		if(this.gameStartingSequence != null)
		{
			throw new ArgumentException("GameStartingSequence already set.");
		}
		if(gameStartingSequence == null)
		{
			throw new ArgumentNullException("gameStartingSequence");
		}
		
		this.gameStartingSequence = gameStartingSequence;
		this.gameStartingSequence.OnTaskStarted += GameStartingSequence_OnTaskStarted;
		this.gameStartingSequence.OnTaskDone += GameStartingSequence_OnTaskDone;
		this.gameStartingSequence.OnSequenceStarted += GameStartingSequence_OnSequenceStarted;
		this.gameStartingSequence.OnAllTasksDone += GameStartingSequence_OnAllTaskDone;
	}

	/// <summary>
	/// Stamps the entry with the current network type and LSDateTime.JapanNow; time is in seconds
	/// when it comes from OnMeasurementFinished.
	/// </summary>
	public void Report(LaunchTimeReporter.ReportKey key, double time, bool succeeded = true)
	{
		Entry entry = new Entry
		{
			Key         = key,
			Time        = time,
			IsSucceeded = succeeded,
			Network     = NetworkInfoPlugin.GetNetworkType(),
			LoggedAt    = LSDateTime.JapanNow,
		};

		UnityEngine.Debug.Log("[LaunchTimeReporter.Report]" + entry.ToString());
		
		unsentEntries.Add(entry);

		if (GetSequenceType() == SequenceType.NewPlayer && newPlayerReportKeyToFlush.Contains(key))
		{
			Flush();
		}
	}

	/// <summary>
	/// The Unknown check comes before ShouldReport so sampling is decided only with a known type; a
	/// launch not sampled never sends, and an empty queue sends no request.
	/// </summary>
	public void Flush()
	{
		SequenceType seqType = GetSequenceType();
		if (seqType == SequenceType.Unknown)
		{
			return;
		}

		if (!ShouldReport(seqType))
		{
			return;
		}

		if (unsentEntries.Count == 0)
		{
			return;
		}

		// Copying and then clearing means entries reported while this request is in flight wait
		// for the next batch.
		List<Entry> willBeSentEntries = new List<Entry>(unsentEntries);
		unsentEntries.Clear();
		sendingEntries.AddRange(willBeSentEntries);

		int requestSeq = currentRequestSeq++;
		foreach (Entry e in willBeSentEntries)
		{
			e.RequestSeq = requestSeq;
		}

		// The second argument is true only for the first start after app launch.
		APISingletonModel<LogLaunchStatisticsAPI>.Instance
			.Call( launchGuid.ToString()
			     , startingCount == 1
			     , seqType
			     , context.Player
			     , UnityEngine.SystemInfo.operatingSystem
			     , UnityEngine.SystemInfo.deviceModel
			     , willBeSentEntries
			     )
			.Then(() => {
				// On success only this batch is dropped, leaving other in-flight batches alone.
				sendingEntries.RemoveAll(x => x.RequestSeq == requestSeq);
			})
			.Catch((object error) => {
				UnityEngine.Debug.LogWarning(error);
				// Reuse for next flush.
				unsentEntries.AddRange(sendingEntries.Where(x => x.RequestSeq == requestSeq));
				// Removing after requeueing keeps each entry in only one of the two lists.
				sendingEntries.RemoveAll(x => x.RequestSeq == requestSeq);
			});
	}

	/// <summary>
	/// Existing players are sampled at 1 percent; every other known type, including undecidable and
	/// transferring players, at 10 percent.
	/// </summary>
	private bool ShouldReport(SequenceType seqType)
	{
		if (!shouldReport.HasValue)
		{
			if (seqType == SequenceType.ExistingPlayer)
			{
				shouldReport = UnityEngine.Random.value < EXISTING_PLAYER_REPORT_PROBABILITY;
			}
			else
			{
				shouldReport = UnityEngine.Random.value < NEW_PLAYER_REPORT_PROBABILITY;
			}
		}
		return shouldReport.Value;
	}

	/// <summary>
	/// Without a sequence it falls back on the context: none gives Unknown, a context with no
	/// Player gives UndecidableNewOrTransferringPlayer, one with a Player gives ExistingPlayer.
	/// With a sequence its state maps one to one, and any other state throws.
	/// </summary>
	private SequenceType GetSequenceType()
	{
		if (gameStartingSequence == null)
		{
			if (context == null)
			{
				return SequenceType.Unknown;
			}
			if (context.Player == null)
			{
				return SequenceType.UndecidableNewOrTransferringPlayer;
			}
			else
			{
				return SequenceType.ExistingPlayer;
			}
		}

		switch (gameStartingSequence.NewOrTransferringState)
		{
			case GameStartingSequenceNewOrTransferringState.UndecidableNewOrTransferringPlayer:
				return SequenceType.UndecidableNewOrTransferringPlayer;

			case GameStartingSequenceNewOrTransferringState.NewPlayer:
				return SequenceType.NewPlayer;

			case GameStartingSequenceNewOrTransferringState.TransferringPlayer:
				return SequenceType.TransferringPlayer;

			case GameStartingSequenceNewOrTransferringState.ExistingPlayer:
				return SequenceType.ExistingPlayer;
		}

		throw new System.InvalidOperationException("unknown state.");
		
	}
	
	/// <summary>
	/// Ends AppInitialization on the first start or GameReset after a reset, then flushes; if that
	/// stopwatch was never started, OnMeasurementFinished logs an error and reports nothing.
	/// </summary>
	public void OnGameManagerInitializationFinished()
	{
		if (startingCount == 1)
		{
			OnMeasurementFinished(ReportKey.AppInitialization);
		}
		else
		{
			OnMeasurementFinished(ReportKey.GameReset);
		}

		Flush();
	}

	/// <summary>
	/// Stopping every running stopwatch while paused keeps background time out of the measurements;
	/// resuming restarts them all.
	/// </summary>
	void OnApplicationPause(bool paused)
	{
		if (paused)
		{
			pausing = true;
			foreach (var sw in activeStopwatches.Values)
			{
				sw.Stop();
			}
		}
		else
		{
			pausing = false;
			foreach (var sw in activeStopwatches.Values)
			{
				sw.Start();
			}
		}
	}

	/// <summary>
	/// Replaces any stopwatch already held for the key, so timing restarts from zero; started
	/// during a pause, it stays stopped until OnApplicationPause resumes it.
	/// </summary>
	private void OnMeasurementStarted(ReportKey key)
	{
		var sw = new Stopwatch();
		activeStopwatches[key] = sw;

		if (!pausing)
		{
			sw.Start();
		}
	}

	/// <summary>
	/// Reports the elapsed seconds, e.g. a stopwatch that ran 2.5 s gives Time 2.5; a key never
	/// started is logged and skipped.
	/// </summary>
	private void OnMeasurementFinished(ReportKey key, bool succeeded = true)
	{
		Stopwatch sw;
		if(!activeStopwatches.TryGetValue(key, out sw))
		{
			UnityEngine.Debug.LogError("started times not logged of " + key + ". something wrong...");
			return;
		}

		sw.Stop();
		Report(key, sw.Elapsed.TotalSeconds, succeeded);
	}

	ReportKey TaskTokenToReportKey(GameStartingSequence.TaskToken taskToken)
	{
		switch (taskToken)
		{
			case GameStartingSequence.TaskToken.DownloadFonts:          return ReportKey.DownloadFonts;
			case GameStartingSequence.TaskToken.CheckHSPLaunchingState: return ReportKey.CheckHSPLaunchingState;
			case GameStartingSequence.TaskToken.LoginToHSP:              return ReportKey.LoginToHSP;
			case GameStartingSequence.TaskToken.LoadMyMid:               return ReportKey.LoadMyMid;
			case GameStartingSequence.TaskToken.CreatePlayer:            return ReportKey.CreatePlayer;
			case GameStartingSequence.TaskToken.AuthUser:                return ReportKey.AuthUser;
			case GameStartingSequence.TaskToken.Sync: 	                return ReportKey.Sync;
			case GameStartingSequence.TaskToken.ExecutePlayerDataFixes:  return ReportKey.ExecutePlayerDataFixes;
			case GameStartingSequence.TaskToken.LoadGameData:            return ReportKey.LoadGameData;
			case GameStartingSequence.TaskToken.PrepareStartingPanel:    return ReportKey.PrepareStartingPanel;
			case GameStartingSequence.TaskToken.SaveToServer:            return ReportKey.SaveToServer;
			case GameStartingSequence.TaskToken.DownloadInitialResource: return ReportKey.DownloadInitialResource;
			case GameStartingSequence.TaskToken.DownloadAssetBundle:     return ReportKey.DownloadAssetBundle;
			case GameStartingSequence.TaskToken.QueryMarbleBalance:      return ReportKey.QueryMarbleBalance;
			case GameStartingSequence.TaskToken.MoveToLoft:              return ReportKey.MoveToLoft;
			case GameStartingSequence.TaskToken.DownloadAudioClip:       return ReportKey.DownloadAudioClip;
			case GameStartingSequence.TaskToken.SavePlayerData:          return ReportKey.SavePlayerData;
			case GameStartingSequence.TaskToken.LoadAdsCrossPromotion:   return ReportKey.LoadAdsCrossPromotion;
			default: throw new System.ArgumentException("unknown TaskToken: " + taskToken, "taskToken");
		}
	}

	/// <summary>
	/// PlayOpening is not in targetTasks; its start instead closes the spans measured up to the
	/// opening.
	/// </summary>
	void GameStartingSequence_OnTaskStarted(GameStartingSequence sender, GameStartingSequenceTaskStartedEventArgs ea)
	{
		if (targetTasks.Contains(ea.TaskToken))
		{
			ReportKey key = TaskTokenToReportKey(ea.TaskToken);
			OnMeasurementStarted(key);
		}

		if (ea.TaskToken == GameStartingSequence.TaskToken.PlayOpening)
		{
			if (startingCount == 1)
			{
				OnMeasurementFinished(ReportKey.AppInitializationStarted_To_OpeningStarted);
			}
			else
			{
				OnMeasurementFinished(ReportKey.GameResetStarted_To_OpeningStarted);
			}
			OnMeasurementFinished(ReportKey.GameStartingSequenceStarted_To_OpeningStarted);
		}
	}

	/// <summary>
	/// The task's own success flag is passed on, so failed tasks are still reported with
	/// IsSucceeded false.
	/// </summary>
	void GameStartingSequence_OnTaskDone(GameStartingSequence sender, GameStartingSequenceTaskDoneEventArgs ea)
	{
		if (targetTasks.Contains(ea.TaskToken))
		{
			ReportKey key = TaskTokenToReportKey(ea.TaskToken);
			OnMeasurementFinished(key, ea.IsSucceeded);
		}
	}

	/// <summary>
	/// Both spans run from the start of the sequence; the second is closed when PlayOpening starts.
	/// </summary>
	void GameStartingSequence_OnSequenceStarted(GameStartingSequence obj)
	{
		OnMeasurementStarted(ReportKey.GameStartingSequenceTotal);
		OnMeasurementStarted(ReportKey.GameStartingSequenceStarted_To_OpeningStarted);
	}

	/// <summary>
	/// Closes the span from app start or reset start, whichever applies, and the sequence total,
	/// then flushes.
	/// </summary>
	void GameStartingSequence_OnAllTaskDone(GameStartingSequence obj)
	{
		if (startingCount == 1)
		{
			OnMeasurementFinished(ReportKey.AppInitializationStarted_To_GameStartingSequenceFinished);
		}
		else
		{
			OnMeasurementFinished(ReportKey.GameResetStarted_To_GameStartingSequenceFinished);
		}
		OnMeasurementFinished(ReportKey.GameStartingSequenceTotal);

		Flush();
	}

	/// <summary>
	/// These are the three keys StartNewSequence carries over, so they time the whole reset
	/// including the new sequence.
	/// </summary>
	void GameManager_OnGameReseting()
	{
		OnMeasurementStarted(ReportKey.GameReset);
		OnMeasurementStarted(ReportKey.GameResetStarted_To_GameStartingSequenceFinished);
		OnMeasurementStarted(ReportKey.GameResetStarted_To_OpeningStarted);
	}
}
