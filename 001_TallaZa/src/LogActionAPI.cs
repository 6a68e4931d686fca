/*
 * Queues analytics events about gameplay, social actions, gacha use and player assets, and posts
 * them in batches to the server's "log_action" API. Each public Log method reduces game objects to
 * a kind, a code and up to four numeric fields, and every one reaches EnqueueLog, which adds the
 * player level and a timestamp, appends to the queue and may start a flush. FlushLogs sends each
 * Waiting log and marks it Sending; the response callback then marks the batch Sent and prunes it,
 * or puts it back to Waiting to retry later. The queue, the last send times and the daily counters
 * share one LogActionAPIInformation object, which Awake loads from an XML file and which pause or
 * quit saves back. LogDailyIfNeed adds a once-per-day snapshot of counters and asset totals.
 */
using System.Collections.Generic;
using System;
using System.IO;
using UnityEngine;
using System.Linq;
using TallaZa.Data;
using MiniJSON;


/// <summary>
/// Calls such as CallByTypeAorB and the base Awake and OnApplicationPause are not defined here, so
/// they come from APISingletonModel; every method in this class reads or changes the single
/// information object.
/// </summary>
public class LogActionAPI : APISingletonModel<LogActionAPI> {

	// APIのname
	private const string API_NAME = "log_action";

	// send token method
	public const APIUtil.SendTokenMethod TOKEN_METHOD = APIUtil.SendTokenMethod.PlayerID;

	// for persistense
	public const string LOG_INFORMATION_FILE_PATH = "log_action_api_information.xml";

	// max size of log queue
	public const int MAX_QUEUE_SIZE = 500;

	// api field
	private const string POST_KEY_LOGS = "logs";
	/// <summary>
	/// FlushLogs builds one dictionary per log with exactly these eight keys; the list of those
	/// dictionaries goes under "logs", wrapped in an object keyed by API_NAME.
	/// </summary>
	private const string POST_KEY_LOGS_PLAYER_LEVEL = "player_level";
	private const string POST_KEY_LOGS_TARGET_ID = "target_id";
	private const string POST_KEY_LOGS_KIND = "kind";
	private const string POST_KEY_LOGS_CODE = "code";
	private const string POST_KEY_LOGS_RESULT = "result";
	private const string POST_KEY_LOGS_RESULT2 = "result2";
	private const string POST_KEY_LOGS_RESULT3 = "result3";
	private const string POST_KEY_LOGS_LOGGING_DATE = "logging_date";

	// api respond
	private const string RESPONSE_KEY_RESULT = "result";

	// information
	private LogActionAPIInformation information;

	// log kind
	public enum LogKind {
		/// <summary>
		/// Sent as its integer value in the kind field. Which code enum gives meaning to the code
		/// field depends on this kind, so the same number can mean different events under different
		/// kinds.
		/// </summary>
		ActivityAnalysis = 100,
		SocialActivityAnalysis = 200,
		GachaAnalysis = 300,
		AssetsAnalysis = 400,
	}

	// log code
	public enum LogActivityAnalysisCode {
		/// <summary>
		/// Codes go out as plain ints, so values need only be unique within this enum; the gaps in
		/// the numbering carry no meaning in the shown code.
		/// </summary>
		TutorialCompleted = 10,
		MissionCompleted = 20,
		MissionActivated = 21,
		MissionTimeOut = 22,
		MissionContinued = 23,
		ApplicationLaunched = 30,
		BuildingCompleted = 40,
		BuildingSold = 50,
		NumberOfBuildings = 60,
		NumberOfStockReplenishment = 70,
		BuildingUpgradingCompleted = 80,
		BuildingUpgradingStarted = 90,
		NumberOfPasserbyTapped = 100,
		CarnivalStarted = 110,
		PresentSent = 120,
		PresentReceived = 130,
		HelpExecuted = 140,
		HelpReceived = 150,

		GenerationStarted = 170,
		AddHearts = 180,
		AcquireLoginBonus = 190,
		ReleaseMissionLibraryGroup = 200,
		AcquireBroughtItem = 210,
		VehicleCalled = 220,
		AddGachaStamp = 230,
		ReceivedGachaStampReward = 240,
		ReplacedGachaStampItemAnBuilding = 250,
		BuildingLevelChangeCompleted = 260,

		PurchaseTakarakujiTicket = 270,
		GetTakarakujiPrize = 280,

		ReservationGenerationStarted = 290,
		Fishing = 300,

		PetGetEgg = 310,
		PetAction = 320,
		PetEvolution = 330,
		PetWalk = 340,
		PetHotel = 350,

		ItemAutoCollectionStarted = 360,
		ItemAutoCollectionReceived = 361,
	};

	public enum LogSocialActivityAnalysisCode {
		InvitationSent = 10,
	}

	public enum LogGachaAnalysisCode {
		PremiumGachaBought = 10,
		NumberOfVacantSectionsWhenPremiumGachaBought = 20,
		FortuneTellingGachaExecuted = 30,
	}

	public enum LogAssetsAnalysisCode {
		NumberOfMarbles = 10,
		NumberOfHearts = 20,
		NumberOfCoins = 30,
		NumberOfItems = 40,
		NumberOfGachaTickets = 41,
		NumberOfSPGachaTickets = 42,
		NumberOfLoftSections = 50,
		NumberOfVacantLoftSections = 60,
		NumberOfForestSections = 70,
		NumberOfVacantForestSections = 80,
		NumberOfCraftSections = 90,
		NumberOfVacantCraftSections = 100,
		NumberOfNumberOfCombos = 110,
		NumberOfSweetsSections = 120,
		NumberOfVacantSweetsSections = 130,
		NumberOfWarehouseSections = 140,
		NumberOfVacantWarehouseSections = 150,
		NumberOfGachaStamp = 160,
	}

	// log state
	public enum LogState {
		/// <summary>
		/// A log moves from Waiting to Sending in FlushLogs, then to Sent or back to Waiting in the
		/// response callback. Only Waiting logs are picked for sending, and only Sent logs are
		/// removed from the queue.
		/// </summary>
		Waiting = 0, // 送信待ち状態
		Sending = 1, // 送信中状態
		Sent = 2,    // 送信済み状態
	}

	// send log request interval
	public int SEND_LOG_INTERVAL_SECONDS = 3600;

	/// <summary>
	/// Runs the base setup first, then makes sure information and its queue are non-null, because
	/// every later method uses them without checking.
	/// </summary>
	protected override void Awake() {

		base.Awake();

		// シーン切り替え時には破棄されないようにする
		// シーン切り替え検知用
		DontDestroyOnLoad(this.gameObject);

		// load from file
		try {
			// A missing or unreadable save file only logs the exception; the null checks below
			// then start with an empty state, so queued logs from earlier sessions are lost in
			// that case.
			information = new SE9SaveManager().Load<LogActionAPIInformation>(LOG_INFORMATION_FILE_PATH, true);

		}
		catch (Exception exception) {
			Debug.LogException(exception);
		}
		// Either the load threw or it returned nothing; a fresh object has no queue and default
		// timestamps, so the first flush and the first daily snapshot are not held back.
		if (information == null) {
			information = new LogActionAPIInformation();
		}
		// A saved file can deserialize without a queue, and EnqueueLog and FindWaitingLogs need a
		// list.
		if (information.queue == null) {
			information.queue = new List<LogActionAPILog>();
		}
	}

	// 必要に応じてログを送りつける
	// 最後にログを送った時間をみて送るかどうか決めている
	public void FlushLogsIfNeed() {

		// 送る意味がないときはbreak
		if (LSGameManager.GameContext == null || LSGameManager.GameContext.Player == null) {
			// Without a game context or player there is nothing useful to send, so queued logs
			// stay Waiting until a later call.
			return;
		}
		// か最後のログ送信から間もないとき
		if ((LSDateTime.JapanNow - information.lastLogSentAt).TotalSeconds <= SEND_LOG_INTERVAL_SECONDS) {
			// The interval runs from the last send attempt, not the last success. With the default
			// 3600, a last send 3000 seconds ago returns here, while one 3601 seconds ago goes on
			// to flush. Being a public instance field, the interval can also be changed from
			// outside this class.
			return;
		}

		FlushLogs();

	}


	// キューに入っているログを全てサーバに送る
	public void FlushLogs() {

		// IOException only produces a warning; any other exception is also passed to the error
		// report, so a failed flush never reaches the caller of EnqueueLog.
		try {
			// ToArray takes a fixed snapshot before any state changes. Passed to the callback as a
			// lazy sequence, it would be re-run against Waiting state after these logs became
			// Sending, and the callback would see none of them.
			LogActionAPILog[] sentLogs = FindWaitingLogs().ToArray();

			if (sentLogs.Length == 0) {
				// An empty queue makes no request and leaves lastLogSentAt alone.
				return;
			}

			List<SerializableDictionary<string, object>> apiLogs = new List<SerializableDictionary<string, object>>();

			foreach (LogActionAPILog log in sentLogs) {
				// Marking Sending before the request stops a second flush, made while this one is
				// still waiting for a response, from sending the same logs again.
				log.state = LogState.Sending;

				SerializableDictionary<string, object> apiLog = new SerializableDictionary<string, object>();

				// Null targetId and result values are stored as null entries; the kind enum is
				// cast to int here, while code is already an int.
				apiLog[POST_KEY_LOGS_PLAYER_LEVEL] = log.playerLevel;
				apiLog[POST_KEY_LOGS_TARGET_ID] = log.targetId;
				apiLog[POST_KEY_LOGS_KIND] = (int)log.kind;
				apiLog[POST_KEY_LOGS_CODE] = log.code;
				apiLog[POST_KEY_LOGS_RESULT] = log.result;
				apiLog[POST_KEY_LOGS_RESULT2] = log.result2;
				apiLog[POST_KEY_LOGS_RESULT3] = log.result3;
				// The time is formatted by APIUtil, so the logged moment is sent as text and not
				// as a DateTime object.
				apiLog[POST_KEY_LOGS_LOGGING_DATE] = APIUtil.FormatDateTime(log.loggingDate);

				apiLogs.Add(apiLog);
			}

			SerializableDictionary<string, object> apiField = new SerializableDictionary<string, object>();
			// The resulting JSON shape is { "log_action": { "logs": [ {...}, ... ] } }.
			apiField[POST_KEY_LOGS] = apiLogs;

			// APIi name で包む
			SerializableDictionary<string, object> dictionary = new SerializableDictionary<string, object>();
			dictionary[API_NAME] = apiField;

			// The callback is built around the same array that was marked Sending, so the response
			// settles exactly this batch.
			CallByTypeAorB(API_NAME, TOKEN_METHOD, Json.Serialize(dictionary), OnLogSentCallback(sentLogs));
			// Set right after the request is issued, before any response, so a failed send still
			// waits a full interval before FlushLogsIfNeed tries again.
			information.lastLogSentAt = LSDateTime.JapanNow;

		}
		catch (IOException e) {
			Debug.LogWarning("An IOException thrown while logging action: " + e);
		}
		catch (Exception e) {
			Debug.LogException(e);
			LSErrorReport.OnUnexpectedException(e);
		}
	}

	// 送信待ちのログをenumerate
	private IEnumerable<LogActionAPILog> FindWaitingLogs() {

		// Iterates lazily over the live queue; callers must materialize the result before changing
		// the queue or the state of the logs.
		foreach (LogActionAPILog log in information.queue) {
			if (log.state == LogState.Waiting) {
				yield return log;
			}
		}
	}

	// api called callback
	private APICallback OnLogSentCallback(IEnumerable<LogActionAPILog> sentLogs) {

		// Only changes the state of the captured logs. Logs queued while the request was in flight
		// stay Waiting and are left alone.
		return (resp => {
			if (resp.IsSucceeded) {

				foreach (LogActionAPILog log in sentLogs) {
					log.state = LogState.Sent;
				}
				// Removes every Sent log, which includes this batch.
				CleanUpQueue();
			}
			else {
				// ログをまた送る
				Debug.LogWarning("log action api failed. " + resp.ApiErrorCode);

				// Failed logs go back to Waiting and are sent again on the next flush once the
				// interval has passed; nothing limits how often they retry.
				foreach (LogActionAPILog log in sentLogs) {
					log.state = LogState.Waiting;
				}
			}
		});
	}

	// 投稿済みのログをキューから削除
	public void CleanUpQueue() {
		// Builds a new list rather than removing in place, so code that still holds the old list
		// keeps its old contents.
		information.queue = information.queue.Where(l => l.state != LogState.Sent).ToList();
	}

	// アプリケーションが一時停止あるいは再開したとき
	protected override void OnApplicationPause(bool paused) {
		// Saves on both pause and resume, so the queue and counters survive the app being killed
		// while in the background.
		base.OnApplicationPause(paused);
		SaveInformation();
	}

	// on quit
	protected void OnApplicationQuit() {
		SaveInformation();
	}

	// 単純にファイルセーブ
	private void SaveInformation() {
		// save to file
		try {
			SE9SaveManager manager = new SE9SaveManager();
			// Saves the whole information object, including the queue with each log's current
			// state.
			manager.Save<LogActionAPIInformation>(information, LOG_INFORMATION_FILE_PATH);

		}
		catch (IOException e) {
			// Only these two exception types are caught; any other failure while saving propagates
			// to the Unity callback that called SaveInformation.
			Debug.LogException(e);
		} catch (System.IO.IsolatedStorage.IsolatedStorageException e) {
			Debug.LogException(e);
		}
	}

	// エンキューする
	private void EnqueueLog(LogKind kind, int code, long? targetId, long? result) {
		// Short form for events with at most a target and one result; result2 and result3 become
		// null and the time becomes now.
		EnqueueLog(kind, code, targetId, result, null, null);
	}

	private void EnqueueLog(LogKind kind, int code, long? targetId, long? result, long? result2, long? result3) {
		// The timestamp comes from LSDateTime.JapanNow, the same clock used for the flush interval
		// and the daily check.
		EnqueueLog(kind, code, targetId, result, result2, result3, LSDateTime.JapanNow);
	}

	private void EnqueueLog(LogKind kind, int code, long? targetId, long? result, DateTime loggingDate) {
		// Lets daily counters be stamped with the day they were counted in and not with the time
		// they are sent.
		EnqueueLog(kind, code, targetId, result, null, null, loggingDate);
	}

	private void EnqueueLog(LogKind kind, int code, long? targetId, long? result, long? result2, long? result3, DateTime loggingDate) {
		// GameContext itself is not checked here, so callers must be sure it exists; without a
		// player the event is dropped and not queued.
		if (LSGameManager.GameContext.Player == null) {
			return;
		}

		Player player = LSGameManager.GameContext.Player;
		if (player == null) {
			return;
		}

		int playerLevel = (int)(player != null ? (int)player.Level : 1);
		// The level is taken at enqueue time, so each log keeps the level the player had when the
		// event happened.
		this.EnqueueLog(playerLevel, kind, code, targetId, result, result2, result3, loggingDate);
	}

	private void EnqueueLog(int playerLevel, LogKind kind, int code, long? targetId, long? result, long? result2, long? result3, DateTime loggingDate) {

		// The check runs before adding, so the queue can reach 501 entries; after that new logs
		// are dropped with a warning until sent logs are pruned.
		if (information.queue.Count > MAX_QUEUE_SIZE) {
			Debug.LogWarning("exceed max log queue size.");
			return;
		}

		LogActionAPILog log = new LogActionAPILog();
		log.playerLevel = playerLevel;
		log.kind = kind;
		log.code = code;
		log.targetId = targetId;
		log.result = result;
		log.result2 = result2;
		log.result3 = result3;
		log.loggingDate = loggingDate;

		information.queue.Add(log);

		// Every enqueue can trigger a send. During a burst such as the daily snapshot, only the
		// first call within an interval actually flushes, and the rest wait.
		FlushLogsIfNeed();
	}


	// -------
	//activity_analysis
	// ---

	// チュートリアル終了したのでログを記録
	public void LogTutorialCompleted() {
		EnqueueLog(LogKind.ActivityAnalysis, (int)LogActivityAnalysisCode.TutorialCompleted, null, null);
	}

	// ミッションの完了時
	public void LogMissionCompleted(missions_id missionId) {
		// The mission id goes in result, and targetId stays null; the other mission, building and
		// item events below use the same layout.
		this.EnqueueLog(LogKind.ActivityAnalysis, (int)LogActivityAnalysisCode.MissionCompleted, null, (int)missionId);
	}

	// ミッションの開始時
	public void LogMissionActivated(missions_id missionId) {
		this.EnqueueLog(LogKind.ActivityAnalysis, (int)LogActivityAnalysisCode.MissionActivated, null, (int)missionId);
	}

	// ミッションのタイムアウト時
	public void LogMissionTimeOut(missions_id missionId) {
		this.EnqueueLog(LogKind.ActivityAnalysis, (int)LogActivityAnalysisCode.MissionTimeOut, null, (int)missionId);
	}

	// ミッション開始時
	public void LogMissionContinued(missions_id missionId) {
		this.EnqueueLog(LogKind.ActivityAnalysis, (int)LogActivityAnalysisCode.MissionContinued, null, (int)missionId);
	}

	// アプリケーションが起動したときのログ送信
	public void LogApplicationLaunched() {
		EnqueueLog(LogKind.ActivityAnalysis, (int)LogActivityAnalysisCode.ApplicationLaunched, null, null);
	}

	// 建設終了のログ送信
	public void LogBuildingCompleted(buildings_id buildingId) {
		this.EnqueueLog(LogKind.ActivityAnalysis, (int)LogActivityAnalysisCode.BuildingCompleted, null, (int)buildingId);
	}

	// 建物売却のログ送信
	public void LogBuildingSold(buildings_id buildingId) {
		this.EnqueueLog(LogKind.ActivityAnalysis, (int)LogActivityAnalysisCode.BuildingSold, null, (int)buildingId);
	}


	// 建築/改築完了時
	public void LogBuildingUpgradingCompleted(buildings_id buildingId) {
		this.EnqueueLog(LogKind.ActivityAnalysis, (int)LogActivityAnalysisCode.BuildingUpgradingCompleted, null, (int)buildingId);
	}

	// 建築/改築開始時
	public void LogBuildingUpgradingStarted(buildings_id buildingId) {
		this.EnqueueLog(LogKind.ActivityAnalysis, (int)LogActivityAnalysisCode.BuildingUpgradingStarted, null, (int)buildingId);
	}

	// カーニバル開始時
	public void LogCarnivalStarted() {
		this.EnqueueLog(LogKind.ActivityAnalysis, (int)LogActivityAnalysisCode.CarnivalStarted, null, null);
	}

	// プレゼント送信
	public void LogPresentSent(long toPlayerId, items_id itemId) {
		// The other player's id goes in targetId and the item id in result.
		this.EnqueueLog(LogKind.ActivityAnalysis, (int)LogActivityAnalysisCode.PresentSent, toPlayerId, (int)itemId);
	}

	// プレゼントゲット
	public void LogPresentReceived(long fromPlayerId, items_id itemId) {
		this.EnqueueLog(LogKind.ActivityAnalysis, (int)LogActivityAnalysisCode.PresentReceived, fromPlayerId, (int)itemId);
	}

	// help実行
	public void LogHelpExecuted(long targetPlayerId) {
		this.EnqueueLog(LogKind.ActivityAnalysis, (int)LogActivityAnalysisCode.HelpExecuted, targetPlayerId, null);
	}

	// help受け取り
	public void LogHelpReceived(long targetPlayerId) {
		this.EnqueueLog(LogKind.ActivityAnalysis, (int)LogActivityAnalysisCode.HelpReceived, targetPlayerId, null);
	}

	// call vehicle
	public void LogVehicleCalled(Building station) {
		// The station building's Id is sent as result.
		EnqueueLog(LogKind.ActivityAnalysis, (int)LogActivityAnalysisCode.VehicleCalled, null, station.Id);
	}

	// -------
	//social_activity_analysis
	// ---

	// 招待/紹介送信時のログ
	public void LogInvitationSent(long targetPlayerId) {
		// Uses the social kind; the invited player's id goes in targetId.
		EnqueueLog(LogKind.SocialActivityAnalysis, (int)LogSocialActivityAnalysisCode.InvitationSent, targetPlayerId, null);
	}


	// -------
	//Gacha_analysis
	// ---

	// プレミアムガチャ（ダイヤorメダル）が行われたときのログ送信
	public void LogPremiumGachaBought(buildings_id buildingId, GachaSeries gachaSeries, LSPremiumGachaController.CostType costType) {
		// Layout: result is the building id, result2 the gacha series Id and result3 the cost type
		// as an int.
		this.EnqueueLog(LogKind.GachaAnalysis, (int)LogGachaAnalysisCode.PremiumGachaBought, null, (int)buildingId, gachaSeries.Id, (int)costType);
	}

	// 建物ガチャを行ったときのスロットの空き状況確認ログ
	public void LogNumberOfVacantSectionsWhenPremiumGachaBought(int numOfVacantSections) {
		this.EnqueueLog(LogKind.GachaAnalysis, (int)LogGachaAnalysisCode.NumberOfVacantSectionsWhenPremiumGachaBought, null, numOfVacantSections);
	}

	// 占いガチャ実行時のアイテムを貰う時のデータ送信
	public void LogFortuneTellingGachaExecutedAndGetItem(items_id itemId, int quantity) {

		// Type 1 means an item; the item id goes in result.
		LogFortuneTellingGachaExecuted(1, quantity, (int)itemId);
	}
	// 占いガチャ実行時のコインを貰う時のデータ送信
	public void LogFortuneTellingGachaExecutedAndGetCoin(int quantity) {
		// Type 2 means coins; result stays null.
		LogFortuneTellingGachaExecuted(2, quantity, null);
	}
	// 占いガチャ実行時のマーブルを貰う時のデータ送信
	public void LogFortuneTellingGachaExecutedAndGetMarble(int quantity) {
		// Type 3 means marbles; result stays null.
		LogFortuneTellingGachaExecuted(3, quantity, null);
	}
	// 占いガチャ実行時のログ送信
	private void LogFortuneTellingGachaExecuted(int type, int quantity, int? itemId = null) {
		// Layout: result is the item id or null, result2 the type (1, 2 or 3) and result3 the
		// quantity.
		this.EnqueueLog(LogKind.GachaAnalysis, (int)LogGachaAnalysisCode.FortuneTellingGachaExecuted, null, itemId, type, quantity);
	}

	// -------
	//Generation Block
	// -------*/
	/**
	  * アイテム生成アクションを開始
	  * 
	  * @param item 生成するアイテム
	  * @param itemMaterial 生成時に使用されたアイテム
	  */
	public void LogItemGenerationStarted(Item item, ItemMaterial itemMaterial) {
		// result is the item being generated and result2 the material item's Id; result3 stays
		// null.
		EnqueueLog(LogKind.ActivityAnalysis, (int)LogActivityAnalysisCode.GenerationStarted, null, item.Id, itemMaterial.Id, null);
	}

	// -------
	//Log Released MissionLibraryGroup Block
	// -------

	/**
	 * ミッションライブラリグループをリリースした。
	 *
	 * @param missionLibraryGroup リリースしたミッションライブラリグループ
	 */
	public void LogReleaseMissionLibraryGroup(MissionLibraryGroup missionLibraryGroup) {

		// result2 carries the group's required number of story tickets.
		EnqueueLog(LogKind.ActivityAnalysis, (int)LogActivityAnalysisCode.ReleaseMissionLibraryGroup, null, missionLibraryGroup.Id, missionLibraryGroup.RequiredNumberOfStoryTickets, null);
	}

	// ログインボーナスゲットログ送信
	public void LogLoginBonusAcquired(LoginBonus loginBonus) {
		EnqueueLog(LogKind.ActivityAnalysis, (int)LogActivityAnalysisCode.AcquireLoginBonus, null, loginBonus.Id);
	}

	// もってきたけをゲットしたログ送信
	public void LogBroughtItemAcquired(int broughtItemId) {
		EnqueueLog(LogKind.ActivityAnalysis, (int)LogActivityAnalysisCode.AcquireBroughtItem, null, broughtItemId);
	}

	// ガチャのスタンプインクリメント
	public void LogGivenGachaStamp(int seriesId, int count) {
		// result is the series id and result2 the number of stamps added.
		EnqueueLog(LogKind.ActivityAnalysis, (int)LogActivityAnalysisCode.AddGachaStamp, null, seriesId, count, null);
	}

	// もらえるけのスタンプ受け取りログ送信
	public void LogReceivedGachaStampReward(int rewardId) {
		EnqueueLog(LogKind.ActivityAnalysis, (int)LogActivityAnalysisCode.ReceivedGachaStampReward, null, rewardId);
	}

	// スタンプ交換時のログ送信
	public void LogReplacedGachaStampItemAnBuilding(int shopId) {
		EnqueueLog(LogKind.ActivityAnalysis, (int)LogActivityAnalysisCode.ReplacedGachaStampItemAnBuilding, null, shopId);
	}

	// 建物レベル変更完了ログ送信
	public void LogBuildingLevelChangeCompleted(buildings_id buildingId, int level) {
		// result2 carries the new building level.
		EnqueueLog(LogKind.ActivityAnalysis, (int)LogActivityAnalysisCode.BuildingLevelChangeCompleted, null, (int)buildingId, level, null);
	}

	// キャンペーン 宝くじチケットの購入
	public void LogPurchaseTakarakujiTicket(TakarakujiEvent @event, int seq) {
		// result is the event Id and result2 the ticket sequence number.
		EnqueueLog(LogKind.ActivityAnalysis, (int)LogActivityAnalysisCode.PurchaseTakarakujiTicket, null, @event.Id, seq, null);
	}

	// キャンペーン 宝くじ 当選
	public void LogGetTakarakujiPrize(TakarakujiPrize prize) {
		// result is the prize's event id and result2 the prize Id.
		EnqueueLog(LogKind.ActivityAnalysis, (int)LogActivityAnalysisCode.GetTakarakujiPrize, null, prize.TakarakujiEventId, prize.Id, null);
	}

	// 予約生成アクションを開始
	public void LogItemReservationGenerationStarted(Item item, ItemMaterial itemMaterial) {
		EnqueueLog(LogKind.ActivityAnalysis, (int)LogActivityAnalysisCode.ReservationGenerationStarted, null, item.Id, itemMaterial.Id, null);
	}

	// 釣りを実行
	public void LogFishing(int itemId) {
		EnqueueLog(LogKind.ActivityAnalysis, (int)LogActivityAnalysisCode.Fishing, null, itemId);
	}

	/// <summary>
	/// The player's own pet id goes in targetId and the pet id in result; the other pet methods use
	/// the same layout.
	/// </summary>
	public void LogPetGetEgg(int playerPetId, int petId) {
		EnqueueLog(LogKind.ActivityAnalysis, (int)LogActivityAnalysisCode.PetGetEgg, playerPetId, petId);
	}

	public void LogPetAction(int playerPetId, int petId, int actionId, int? itemId = null) {
		// result2 is the action id and result3 the optional item id.
		EnqueueLog(LogKind.ActivityAnalysis, (int)LogActivityAnalysisCode.PetAction, playerPetId, petId, actionId, itemId);
	}

	public void LogPetEvolution(int playerPetId, int petId) {
		EnqueueLog(LogKind.ActivityAnalysis, (int)LogActivityAnalysisCode.PetEvolution, playerPetId, petId);
	}

	public void LogPetWalk(int playerPetId) {
		EnqueueLog(LogKind.ActivityAnalysis, (int)LogActivityAnalysisCode.PetWalk, playerPetId, null);
	}

	public void LogPetHotel(int playerPetId) {
		EnqueueLog(LogKind.ActivityAnalysis, (int)LogActivityAnalysisCode.PetHotel, playerPetId, null);
	}

	// アイテムの自動回収開始
	public void LogItemAutoCollectionStarted(Building collectorBuilding) {
		EnqueueLog(LogKind.ActivityAnalysis, (int)LogActivityAnalysisCode.ItemAutoCollectionStarted, null, collectorBuilding.Id);
	}

	//アイテムの自動回収アイテムゲット
	public void LogItemAutoCollectionReceived(Building collectorBuilding) {
		EnqueueLog(LogKind.ActivityAnalysis, (int)LogActivityAnalysisCode.ItemAutoCollectionReceived, null, collectorBuilding.Id);
	}

	// 毎日一度送りたいログの呪文　ごちゃごちゃでもとりあえず見えればいいよね
	public void LogDailyIfNeed() {
		if (LSGameManager.GameContext == null || LSGameManager.GameContext.Player == null) {
			return;
		}

		DateTime loggingDate = LSDateTime.JapanNow;

		if (information.lastDailyLogSentAt.DayOfYear == loggingDate.DayOfYear && information.lastDailyLogSentAt.Year == loggingDate.Year) {
			return;
		}

		// NumberOfPasserbyTapped
		if (information.lastDailyLogSentAt > DateTime.MinValue) {
			LogDailyNumberOfPasserbyTapped(information.lastDailyLogSentAt);
			LogDailyNumberOfStockReplenishment(information.lastDailyLogSentAt);
			LogDailyNumberOfAddedHearts(information.lastDailyLogSentAt);
		}
		// The asset snapshots below use the current time. Each call can add several logs, and all
		// of them share the 500-entry limit.
		LogDailyNumberOfBuildings();
		LogDailyNumberOfMarbles();
		LogDailyNumberOfHeats();
		LogDailyNumberOfCoins();
		LogDailyNumberOfItems();
		LogDailyNumberOfGachaTickets();
		LogDailyNumberOfLoftSections();
		LogDailyNumberOfVacantLoftSections();
		LogDailyNumberOfForestSections();
		LogDailyNumberOfVacantForestSections();
		LogDailyNumberOfCraftSections();
		LogDailyNumberOfVacantCraftSections();
		LogDailyNumberOfSweetsSections();
		LogDailyNumberOfVacantSweetsSections();
		LogDailyNumberOfWarehouseSections();
		LogDailyNumberOfVacantWarehouseSections();
		LogDailyNumberOfCombos();
		LogDailyNumberOfGachaStamps();
		LogDailyNumberOfSPGachaStamps();

		// The date and the counter resets come last, after every snapshot was queued, so the
		// counters just reported start again from zero for the new day.
		information.lastDailyLogSentAt = loggingDate;
		information.dailyCountOfPasserbyTapped = 0;
		information.dailyCountOfStockReplenishment = 0;
		information.dailyCountOfAddedHearts = 0;
	}

	// -------
	//AssetsAnalysis Block
	// -------*/
	// AsstesAnalysis 建物の数
	public void LogDailyNumberOfBuildings() {
		StreetContext street = LSGameManager.GameContext.Street;
		// This count is sent under the activity kind with the NumberOfBuildings code, not under
		// assets.
		int numBuildings = street.PlayerBuildings.CountAll(true, true, true, null);
		this.EnqueueLog(LogKind.ActivityAnalysis, (int)LogActivityAnalysisCode.NumberOfBuildings, null, numBuildings);
	}

	//AsstesAnalysis マーブル数
	public void LogDailyNumberOfMarbles() {
		// The cast to int keeps only the integer part of Marble; the same holds for Heart in the
		// next method.
		this.EnqueueLog(LogKind.AssetsAnalysis, (int)LogAssetsAnalysisCode.NumberOfMarbles, null, (int)this.GetPlayer().Marble);
	}

	//AsstesAnalysis ハート数
	public void LogDailyNumberOfHeats() {
		this.EnqueueLog(LogKind.AssetsAnalysis, (int)LogAssetsAnalysisCode.NumberOfHearts, null, (int)this.GetPlayer().Heart);
	}

	//AsstesAnalysis コイン数
	public void LogDailyNumberOfCoins() {
		int coins = this.GetPlayer().Coin;
		this.EnqueueLog(LogKind.AssetsAnalysis, (int)LogAssetsAnalysisCode.NumberOfCoins, null, coins);
	}

	//AsstesAnalysis アイテム数
	public void LogDailyNumberOfItems() {
		PlayerItemSet playerItems = LSGameManager.GameContext.Street.PlayerItems;

		// ストーリとかを除いたアイテムの数をカウント
		int numItems = playerItems.CountAllItems(false, false);

		this.EnqueueLog(LogKind.AssetsAnalysis, (int)LogAssetsAnalysisCode.NumberOfItems, null, numItems);
	}

	//AsstesAnalysis Gachaticket 個数
	public void LogDailyNumberOfGachaTickets() {
		GachaTicketSet sets = LSGameManager.GameContext.GachaTickets;

		PlayerItemSet playerItems = LSGameManager.GameContext.Street.PlayerItems;

		// One log per ticket type: result is the ticket Id and result2 the quantity the player
		// holds. Tickets with no linked item are skipped.
		foreach (GachaTicket ticket in sets) {
			if (ticket.Item == null) continue;

			int quantity = playerItems.GetQuantityOf(ticket.Item);

			this.EnqueueLog(LogKind.AssetsAnalysis, (int)LogAssetsAnalysisCode.NumberOfGachaTickets, null, ticket.Id, quantity, null);
		}
	}

	//AsstesAnalysis Loftセクションの数
	public void LogDailyNumberOfLoftSections() {
		// A null scene (one the player doesn't have) produces no log; the section methods below
		// follow the same pattern.
		PlayerScene scene = this.GetScene(scenes_id.Loft);
		if (scene != null) {
			this.EnqueueLog(LogKind.AssetsAnalysis, (int)LogAssetsAnalysisCode.NumberOfLoftSections, null, scene.GetNumberOfSections());
		}
	}

	//AsstesAnalysis Loft空きセクションの数
	public void LogDailyNumberOfVacantLoftSections() {
		PlayerScene scene = this.GetScene(scenes_id.Loft);
		if (scene != null) {
			this.EnqueueLog(LogKind.AssetsAnalysis, (int)LogAssetsAnalysisCode.NumberOfVacantLoftSections, null, scene.GetNumberOfVacantSections());
		}
	}

	//AsstesAnalysis 森セクション数
	public void LogDailyNumberOfForestSections() {
		PlayerScene scene = this.GetScene(scenes_id.Forest);
		if (scene != null) {
			this.EnqueueLog(LogKind.AssetsAnalysis, (int)LogAssetsAnalysisCode.NumberOfForestSections, null, scene.GetNumberOfSections());
		}
	}

	//AsstesAnalysis 森空きセクションの数
	public void LogDailyNumberOfVacantForestSections() {
		PlayerScene scene = this.GetScene(scenes_id.Forest);
		if (scene != null) {
			this.EnqueueLog(LogKind.AssetsAnalysis, (int)LogAssetsAnalysisCode.NumberOfVacantForestSections, null, scene.GetNumberOfVacantSections());
		}
	}

	//AsstesAnalysis 工房セクション数
	public void LogDailyNumberOfCraftSections() {
		PlayerScene scene = this.GetScene(scenes_id.Craft);
		if (scene != null) {
			this.EnqueueLog(LogKind.AssetsAnalysis, (int)LogAssetsAnalysisCode.NumberOfCraftSections, null, scene.GetNumberOfSections());
		}
	}

	//AsstesAnalysis 工房空きセクションの数
	public void LogDailyNumberOfVacantCraftSections() {
		PlayerScene scene = this.GetScene(scenes_id.Craft);
		if (scene != null) {
			this.EnqueueLog(LogKind.AssetsAnalysis, (int)LogAssetsAnalysisCode.NumberOfVacantCraftSections, null, scene.GetNumberOfVacantSections());
		}
	}

	//AsstesAnalysis スイーツセクションの数
	public void LogDailyNumberOfSweetsSections() {
		PlayerScene scene = this.GetScene(scenes_id.Sweets);
		if (scene != null) {
			this.EnqueueLog(LogKind.AssetsAnalysis, (int)LogAssetsAnalysisCode.NumberOfSweetsSections, null, scene.GetNumberOfSections());
		}
	}

	//AsstesAnalysis スイーツ空きセクションの数
	public void LogDailyNumberOfVacantSweetsSections() {
		PlayerScene scene = this.GetScene(scenes_id.Sweets);
		if (scene != null) {
			this.EnqueueLog(LogKind.AssetsAnalysis, (int)LogAssetsAnalysisCode.NumberOfVacantSweetsSections, null, scene.GetNumberOfVacantSections());
		}
	}

	//AsstesAnalysis 倉庫セクションの数
	public void LogDailyNumberOfWarehouseSections() {
		PlayerScene scene = this.GetScene(scenes_id.Warehouse);
		if (scene != null) {
			this.EnqueueLog(LogKind.AssetsAnalysis, (int)LogAssetsAnalysisCode.NumberOfWarehouseSections, null, scene.GetNumberOfSections());
		}
	}

	//AsstesAnalysis 倉庫空きセクションの数
	public void LogDailyNumberOfVacantWarehouseSections() {
		PlayerScene scene = this.GetScene(scenes_id.Warehouse);
		if (scene != null) {
			this.EnqueueLog(LogKind.AssetsAnalysis, (int)LogAssetsAnalysisCode.NumberOfVacantWarehouseSections, null, scene.GetNumberOfVacantSections());
		}
	}

	//AsstesAnalysis コンボの数
	public void LogDailyNumberOfCombos() {
		ComboManager instance = ComboManager.Instance;

		if (instance.ComboCountDictionary() != null) {
			// One log per combo entry: result is the key's Id and result2 its count. An empty
			// dictionary logs nothing.
			foreach (var combo in instance.ComboCountDictionary()) {
				this.EnqueueLog(LogKind.AssetsAnalysis, (int)LogAssetsAnalysisCode.NumberOfNumberOfCombos, null, combo.Key.Id, combo.Value, null);
			}
		}
	}

	//AsstesAnalysis ガチャスタンプ数
	public void LogDailyNumberOfGachaStamps() {
		// A single total stamp count is sent as result.
		int numStamps = LSGameManager.GameContext.Street.PlayerStampCount.StampCounts;

		this.EnqueueLog(LogKind.AssetsAnalysis, (int)LogAssetsAnalysisCode.NumberOfGachaStamp, null, numStamps);
	}

	//AsstesAnalysis SPガチャスタンプ数
	public void LogDailyNumberOfSPGachaStamps() {
		StreetContext context = LSGameManager.GameContext.Street;
		PlayerItemSet items = context.PlayerItems;


		// Collects each distinct required item id across the shops. For example, shops needing
		// items 5, 5 and 7 produce logs for 5 and 7 only, in the order they were first seen.
		List<int> itemIds = new List<int>();

		foreach (GachaSeriesShop shop in context.GachaSeriesShops) {
			bool alreadyListed = false;
			foreach (int id in itemIds) {
				if (shop.RequiredItemId == id) {
					alreadyListed = true;
					break;
				}
			}

			if (!alreadyListed) {
				itemIds.Add(shop.RequiredItemId);
			}
		}

		foreach (int itemId in itemIds) {
			PlayerItem item = items.Get(itemId);

			// An item the player doesn't own is reported as quantity 0, not skipped.
			int quantity = 0;

			if (item != null) {
				quantity = item.Quantity;
			}

			// Sent under the NumberOfSPGachaTickets code, with the item id as result and the
			// quantity as result2.
			this.EnqueueLog(LogKind.AssetsAnalysis, (int)LogAssetsAnalysisCode.NumberOfSPGachaTickets, null, itemId, quantity, null);
		}
	}

	public void LogDailyNumberOfStockReplenishment(DateTime loggingDate) {
		// The daily counter value is sent as result, stamped with the loggingDate passed in.
		this.EnqueueLog(LogKind.ActivityAnalysis, (int)LogActivityAnalysisCode.NumberOfStockReplenishment, null, information.dailyCountOfStockReplenishment, loggingDate);
	}
	public void LogDailyNumberOfAddedHearts(DateTime loggingDate) {
		this.EnqueueLog(LogKind.ActivityAnalysis, (int)LogActivityAnalysisCode.AddHearts, null, information.dailyCountOfAddedHearts, loggingDate);
	}
	public void LogDailyNumberOfPasserbyTapped(DateTime loggingDate) {
		this.EnqueueLog(LogKind.ActivityAnalysis, (int)LogActivityAnalysisCode.NumberOfPasserbyTapped, null, information.dailyCountOfPasserbyTapped, loggingDate);
	}

	public void IncrementCountOfStockReplenishment() {
		// The counter is saved with the rest of information and reset only by LogDailyIfNeed after
		// it has been reported.
		information.dailyCountOfStockReplenishment++;
	}

	public void IncrementCountOfPasserbyTapped() {
		information.dailyCountOfPasserbyTapped++;
	}

	public void AddHeartCount(int count) {
		Debug.Log(count);
		// Adds the given count, so negative values lower the daily total; the value is also
		// written to the Unity console on each call.
		information.dailyCountOfAddedHearts += count;
	}

	private Player GetPlayer() {
		// Accesses GameContext without a null check; the daily asset methods rely on
		// LogDailyIfNeed having checked it first.
		return LSGameManager.GameContext.Player;
	}

	private PlayerScene GetScene(scenes_id sceneId) {
		// May return null when the player lacks the scene, and the section loggers check for that.
		return LSGameManager.GameContext.Street.PlayerScenes.GetItem(sceneId, false);
	}
}
