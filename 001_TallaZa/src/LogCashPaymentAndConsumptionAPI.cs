/*
 * Reports payment and consumption events to the server in two different ways. LogCashPaymentAPI
 * builds one request per payment and posts it at once through CallByTypeC, with no queue.
 * LogConsumptionAPI turns each Log* call into a LogConsumptionAPILog and appends it to a queue
 * held in LogConsumptionAPIInformation. After each append it checks whether more than
 * SEND_LOG_INTERVAL_SECONDS have passed since the last batch; if so, it marks every Waiting entry
 * Sending and posts them together. The response callback marks the batch Sent and prunes it, or
 * puts it back to Waiting on failure, while the queue and last-send time are loaded from XML in
 * Awake and written back on pause and quit.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using System.Linq;

using TallaZa.Data;
using MiniJSON;
using EVVEVEX;


/// <summary>
/// Persisted state for an action log: a pending queue, the times of the last regular and daily
/// sends, and three daily counters.
/// </summary>
[Serializable]
public class LogActionAPIInformation
{
	public List<LogActionAPILog> queue = new List<LogActionAPILog>();
	public DateTime lastLogSentAt = DateTime.MinValue;
	public DateTime lastDailyLogSentAt = DateTime.MinValue;
	public int dailyCountOfStockReplenishment;
	public int dailyCountOfPasserbyTapped;
	public int dailyCountOfAddedHearts;
}

/// <summary>
/// One queued action record; the three nullable result fields stay null when a log has no value for
/// them.
/// </summary>
[Serializable]
public class LogActionAPILog
{
	public int playerLevel;
	public LogActionAPI.LogKind kind;
	public int code;
	public long? targetId;
	public long? result;
	public long? result2;
	public long? result3;
	/// <summary>
	/// state is excluded from XML, so it is not kept across a save and load.
	/// </summary>
	[System.Xml.Serialization.XmlIgnore] public LogActionAPI.LogState state;
	/// <summary>
	/// Defaults to the Japan-time clock at the moment the record is constructed.
	/// </summary>
	public DateTime loggingDate = LSDateTime.JapanNow;
}

/// <summary>
/// Sends each payment log immediately as its own request, without the queue that LogConsumptionAPI
/// uses.
/// </summary>
public class LogCashPaymentAPI : APISingletonModel<LogCashPaymentAPI>
{
	
	private const string API_NAME = "log_cash_payment";
	public const APIUtil.SendTokenMethod TOKEN_METHOD = APIUtil.SendTokenMethod.PlayerID;
	
	private const string POST_KEY_PLAYER_LEVEL = "player_level";
	private const string POST_KEY_ITEM_ID = "item_id";
	private const string POST_KEY_NUMBER_OF_ITEMS = "number_of_items";
	private const string POST_KEY_AMOUNT = "amount";
	private const string POST_KEY_PLACE = "place";
	private const string POST_KEY_EVENT_ID = "event_id";
	private const string POST_KEY_LOGGING_DATE = "logging_date";
	
	private const string RESPONSE_KEY_RESULT = "result";
	
	/// <summary>
	/// Fills in the player's current level and the current date string, then delegates to the full
	/// overload; requires LSGameManager.GameContext.Player to be set.
	/// </summary>
	private void Log(
		int item_id,
		int number_of_items,
		int? amount,
		PaymentPlaceCode place,
		int? event_id)
	{
		Log(
			(int)LSGameManager.GameContext.Player.Level,
			item_id,
			number_of_items,
			amount,
			place, 
			event_id,
			APIUtil.GetDateTimeString());
	}
	
	/// <summary>
	/// Builds the body as {"log_cash_payment": {player_level, item_id, number_of_items, amount,
	/// place, event_id, logging_date}} and posts it with the player-id token. A null amount or
	/// event_id stays in the request as a null entry rather than being left out.
	/// </summary>
	private void Log(
		int playerLevel,
		int item_id,
		int number_of_items,
		int? amount,
		PaymentPlaceCode place,
		int? event_id,
		String loggingDateString)
	{
		var post = new SerializableDictionary<string, object>();
		
		var request = new SerializableDictionary<string, object>();
		request[POST_KEY_PLAYER_LEVEL] = playerLevel;
		request[POST_KEY_ITEM_ID] = item_id;
		request[POST_KEY_NUMBER_OF_ITEMS] = number_of_items;
		request[POST_KEY_AMOUNT] = amount;
		// The enum is sent as its integer code.
		request[POST_KEY_PLACE] = (int)place;
		request[POST_KEY_EVENT_ID] = event_id;
		request[POST_KEY_LOGGING_DATE] = loggingDateString;
		post[API_NAME] = request;
		
		CallByTypeC(
			API_NAME,
			APIUtil.SendTokenMethod.PlayerID,
			MiniJSON.Json.Serialize(post));
	}
	
	/// <summary>
	/// event_id defaults to null for payments not tied to an event.
	/// </summary>
	public void AddMarbleLog(
		int item_id,
		int number_of_items,
		int? amount,
		PaymentPlaceCode place,
		int? event_id = null)
	{
		Log(item_id, number_of_items, amount, place, event_id);
	}
}

/// <summary>
/// Queues marble-consumption logs and posts them in batches, at most once per
/// SEND_LOG_INTERVAL_SECONDS, keeping unsent entries on disk between sessions.
/// </summary>
public class LogConsumptionAPI : APISingletonModel<LogConsumptionAPI>
{
	/// <summary>
	/// Sent to the server as purpose_id and stored as an int in each queued record, so changing a
	/// value changes what every later log reports.
	/// </summary>
	public enum PurposeId {
		AreaExpanded = 100,
		PayBuildingBuilt = 110,
		BuildingWaitTimeShorten = 120, 
		BuildingUpgradingWaitTimeShorten = 130,
		ItemGeneratingWaitTimeShorten = 140,
		CoinExchanged = 150,
		MissionWaitTimeShorten = 160,
		PremiumGachaExecuted = 170,
		_ItemExchanged = 180,				//[Obsolete] please use the codes from 220 through 250.
		SoldOut = 190,
		RecoveryTimeShortened = 200,
		HarapekoExchangeItem = 210,
		ItemExchangedToBuyBuilding = 220,
		ItemExchangedToUpgradeBuilding = 230,
		ItemExchangedToGetRequestedItem = 240,
		ItemExhcangedToGenerateItem = 250,
		ExpendMissionTime = 260,
		ItemExchangedToStoryTicket = 270,
		ItemExchangedToGetMealItem = 280,
		PetActionTimeShorten = 290,			//움직임 타이머 단축.
		PetEvolveTimeShorten = 300,			//진화 타이머 단축.
		Confiscation = 310,                 //몰수.
		PetBuyEgg = 320,					// 펫 알구매.
		PetGoOutTimeShorten = 330,          // 펫 외출 대기시간 단축.
		MissionMarbleGoal = 340,			// Mission Marble Goal.
		BuyReservation = 350,
	}

	/// <summary>
	/// Lifecycle of a queued entry: Waiting until picked for a batch, Sending while the request is
	/// in flight, Sent once the server accepted it. Waiting is the default value, which matters
	/// because state is not saved to XML.
	/// </summary>
	public enum LogState {
		Waiting,
		Sending,
		Sent
	}
	
	/// <summary>
	/// File name passed to SE9SaveManager for both loading and saving the queue.
	/// </summary>
	public const string LOG_INFORMATION_FILE_PATH = "log_consumption_api_information.xml";
	
	private const string API_NAME = "log_consumption";
	public const APIUtil.SendTokenMethod TOKEN_METHOD = APIUtil.SendTokenMethod.PlayerID;

	/// <summary>
	/// A batch goes out only when strictly more than this many seconds have passed since
	/// lastLogSentAt.
	/// </summary>
	public int SEND_LOG_INTERVAL_SECONDS = 3600;
	/// <summary>
	/// Once the queue holds more than this many entries, new logs are dropped; because the check is
	/// strictly greater, the queue can reach 501 entries.
	/// </summary>
	public const int MAX_QUEUE_SIZE = 500;
	
	private const string POST_KEY_LOGS = "logs";
	private const string POST_KEY_LOGS_PLAYER_LEVEL = "player_level";
	private const string POST_KEY_LOGS_NUMBER_OF_MARBLE = "number_of_marble";
	private const string POST_KEY_LOGS_SCENE_ID = "scene_id";
	private const string POST_KEY_LOGS_PURPOSE_ID = "purpose_id";
	private const string POST_KEY_LOGS_RESULT = "result";
	private const string POST_KEY_LOGS_RESULT2 = "result2";
	private const string POST_KEY_LOGS_RESULT3 = "result3";
    private const string POST_KEY_LOGS_LOGGING_DATE = "logging_date";
	
	private const string RESPONSE_KEY_RESULT = "result";
	
	/// <summary>
	/// Queue and last-send time; never null once Awake has run.
	/// </summary>
	private LogConsumptionAPIInformation information;
	
	/// <summary>
	/// Keeps the object alive across scene loads so the queue survives scene changes, then restores
	/// persisted state.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		
		DontDestroyOnLoad(gameObject);
		
		// A failed load is only logged; the code below then starts from an empty state, so a bad
		// file loses the stored logs but does not stop startup.
		try
		{
			information = (new SE9SaveManager()).Load<LogConsumptionAPIInformation>(LOG_INFORMATION_FILE_PATH, true);
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
		
		if (information == null)
		{
			information = new LogConsumptionAPIInformation();
		}
		// A loaded object may still carry a null queue, so it is replaced with an empty list
		// before any Add or LINQ call touches it.
		if (information.queue == null)
		{
			information.queue = new List<LogConsumptionAPILog>();
		}
	}
	
	/// <summary>
	/// Posts every Waiting log in one request when the interval has elapsed and the player is
	/// loaded; otherwise it returns without changing anything. Called after each enqueue and can
	/// also be called directly.
	/// </summary>
	public void SendLogsIfNeed()
	{
		try
		{
			// Without a loaded player nothing is sent; queued logs wait for a later call.
			if (LSGameManager.GameContext == null || LSGameManager.GameContext.Player == null)
			{
				return;
			}
			
			// With lastLogSentAt at DateTime.MinValue the span is huge, so the first call sends at
			// once. Example: last sent at 10:00:00, a call at 11:00:00 (3600 s) returns, one at
			// 11:00:01 sends.
			var span = LSDateTime.JapanNow - information.lastLogSentAt;
			if (span.TotalSeconds <= SEND_LOG_INTERVAL_SECONDS)
			{
				return;
			}
			
			// Materialised to an array so the callback holds this exact set even if the queue list
			// is replaced or grows before the response arrives.
			var sendTargets = FindWaitingLogs().ToArray();
			if (sendTargets.Length == 0)
			{
				return;
			}
			
			var sendingLogsJsonObjects = new List<SerializableDictionary<string, object>>();
			foreach (var sendTarget in sendTargets)
			{
				// Marking Sending keeps FindWaitingLogs from picking these entries again if
				// another send starts before the response.
				sendTarget.state = LogState.Sending;
				
				var logJsonObject = new SerializableDictionary<string, object>();
				logJsonObject[POST_KEY_LOGS_PLAYER_LEVEL] = (int)sendTarget.playerLevel;
				logJsonObject[POST_KEY_LOGS_NUMBER_OF_MARBLE] = (int)sendTarget.numOfMables;
				logJsonObject[POST_KEY_LOGS_SCENE_ID] = (int)sendTarget.sceneId;
				logJsonObject[POST_KEY_LOGS_PURPOSE_ID] = (int)sendTarget.purposeId;
				logJsonObject[POST_KEY_LOGS_RESULT] = (long?)sendTarget.result;
				logJsonObject[POST_KEY_LOGS_RESULT2] = (long?)sendTarget.result2;
				logJsonObject[POST_KEY_LOGS_RESULT3] = (long?)sendTarget.result3;
				logJsonObject[POST_KEY_LOGS_LOGGING_DATE] = APIUtil.FormatDateTime(sendTarget.loggingDate);
				sendingLogsJsonObjects.Add(logJsonObject);
			}
			
			// Body shape: {"log_consumption": {"logs": [ ... ]}}.
			var request = new SerializableDictionary<string, object>();
			request[POST_KEY_LOGS] = sendingLogsJsonObjects;
			
			var post = new SerializableDictionary<string, object>();
			post[API_NAME] = request;
			
			CallByTypeAorB(
				API_NAME,
				APIUtil.SendTokenMethod.PlayerID,
				MiniJSON.Json.Serialize(post),
				OnLogSentCallback(sendTargets));
			
			// Set when the request is issued, not when it succeeds, so logs returned to Waiting
			// after a failure wait a full interval before the next try.
			information.lastLogSentAt = LSDateTime.JapanNow;
		}
		catch (System.IO.IOException e) // caused by simple save manager
		{
			Debug.LogWarning("An IOException thrown while logging action: " + e);
		}
		catch (Exception e)
		{
			Debug.LogException(e);
			LSErrorReport.OnUnexpectedException(e, LSErrorReportType.UnexpectedException);
		}
	}
	
	/// <summary>
	/// Lazily yields queued entries still in Waiting; Sending and Sent entries are skipped.
	/// </summary>
	private IEnumerable<LogConsumptionAPILog> FindWaitingLogs()
	{
		foreach(var log in information.queue)
		{
			if (log.state == LogState.Waiting)
				yield return log;
		}
	}
	
	/// <summary>
	/// Builds the response handler bound to one batch. Success marks the batch Sent and prunes the
	/// queue; failure puts the batch back to Waiting for the next interval.
	/// </summary>
	private APICallback OnLogSentCallback(IEnumerable<LogConsumptionAPILog> sentLogs)
	{
		return resp =>
		{
			if (resp.IsSucceeded)
			{
				foreach(var log in sentLogs)
				{
					log.state = LogState.Sent;
				}
				CleanUpQueue();
			}
			else
			{
				Debug.LogWarning("log consumption api failed. " + resp.ApiErrorCode);
				
				foreach(var log in sentLogs)
				{
					log.state = LogState.Waiting;
				}
			}
		};
	}
	
	/// <summary>
	/// Replaces the queue with a new list holding every entry not yet Sent, so Waiting entries and
	/// in-flight Sending entries are kept.
	/// </summary>
	public void CleanUpQueue()
	{
		information.queue = information.queue.Where(l => l.state != LogState.Sent).ToList();
	}
	
	/// <summary>
	/// Saving on pause as well as on quit keeps the queue when the app is suspended.
	/// </summary>
	protected override void OnApplicationPause(bool paused)
	{
		base.OnApplicationPause(paused);
		
		SaveInformation();
	}

	protected void OnApplicationQuit()
	{
		SaveInformation();
	}
	
	/// <summary>
	/// Writes the queue and lastLogSentAt to the XML file. state is not written, so entries saved
	/// while Sending reload as Waiting and are sent again. Only I/O and isolated-storage errors are
	/// caught here.
	/// </summary>
	private void SaveInformation()
	{
		try
		{
			SE9SaveManager manager = new SE9SaveManager();
			manager.Save(information, LOG_INFORMATION_FILE_PATH);
		}
		catch(System.IO.IOException e) // caused by simple save manager
		{
			Debug.LogException(e);
		}
		catch(System.IO.IsolatedStorage.IsolatedStorageException e)
		{
			Debug.LogException(e);
		}
	}
	
	/// <summary>
	/// Short form: takes the player's current level and the Japan-time clock; needs
	/// LSGameManager.GameContext.Player to be set.
	/// </summary>
	private void EnqueueLog(int numOfMarbles, scenes_id sceneId, PurposeId purposeId, long? result, long? result2, long? result3)
	{
		EnqueueLog(
			(int)LSGameManager.GameContext.Player.Level,
			numOfMarbles,
			sceneId,
			purposeId,
			result,
			result2,
			result3,
			LSDateTime.JapanNow);
	}
	
	private void EnqueueLog(
		int playerLevel,
		int numOfMarbles,
		scenes_id sceneId,
		PurposeId purposeId,
		long? result,
		long? result2,
		long? result3,
		DateTime loggingDate)
	{
		// When the queue is over the limit, the log is discarded without being sent or saved.
		if (information.queue.Count > MAX_QUEUE_SIZE)
		{
			Debug.LogWarning("exceed max log queue size.");
			return;
		}
		
		// Scene and purpose enums are stored as ints so the record serializes plainly.
		var log = new LogConsumptionAPILog()
		{
			playerLevel = playerLevel,
			numOfMables = numOfMarbles,
			sceneId = (int)sceneId,
			purposeId = (int)purposeId,
			result = result,
			result2 = result2,
			result3 = result3,
			loggingDate = loggingDate};
		information.queue.Add(log);
		
		// Each enqueue also acts as the send trigger; the interval check inside limits this to one
		// batch per interval.
		SendLogsIfNeed();
	}
	
	/// <summary>
	/// result carries the section manager's current expand count at the time of the call.
	/// </summary>
	public void LogAreaExpanded(int numOfMarbles, scenes_id sceneId)
	{
		var logData = SE9Singleton<LSSectionManager>.Instance.CurrentExpandCount;
		EnqueueLog(numOfMarbles, sceneId, PurposeId.AreaExpanded, logData, null, null);
	}
	
	/// <summary>
	/// Resolves the enum id to a Building through the game context and logs its Id; if the lookup
	/// yields null, 0 is logged.
	/// </summary>
	public void LogPayBuildingBuilt(int numOfMarbles, scenes_id sceneId, buildings_id buildingId)
	{
		LogPayBuildingBuilt(numOfMarbles, sceneId, LSGameManager.GameContext.Buildings.Get((int)buildingId));
	}
	
	/// <summary>
	/// A null building is logged with id 0 rather than skipped.
	/// </summary>
	public void LogPayBuildingBuilt(int numOfMarbles, scenes_id sceneId, Building building)
	{
		int id = 0;
		if (building != null)
		{
			id = building.Id;
		}
		EnqueueLog(numOfMarbles, sceneId, PurposeId.PayBuildingBuilt, id, null, null);
	}
	
	public void LogBuildingWaitTimeShorten(int numOfMarbles, scenes_id sceneId, buildings_id buildingId)
	{
		EnqueueLog(numOfMarbles, sceneId, PurposeId.BuildingWaitTimeShorten, (int)buildingId, null, null);
	}
	
	public void LogBuildingUpgradingWaitTimeShorten(int numOfMarbles, scenes_id sceneId, buildings_id buildingId)
	{
		EnqueueLog(numOfMarbles, sceneId, PurposeId.BuildingUpgradingWaitTimeShorten, (int)buildingId, null, null);
	}
	
	public void LogItemGeneratingWaitTimeShorten(int numOfMarbles, scenes_id sceneId, items_id itemId)
	{
		EnqueueLog(numOfMarbles, sceneId, PurposeId.ItemGeneratingWaitTimeShorten, (int)itemId, null, null);
	}
	
	public void LogCoinExchanged(int numOfMarbles, scenes_id sceneId, int numOfCoins)
	{
		EnqueueLog(numOfMarbles, sceneId, PurposeId.CoinExchanged, numOfCoins, null, null);
	}
	
	[Obsolete ("please use code 220, 230, 240 or 250 instead.")]
	public void LogItemExchanged(int numOfMarbles, scenes_id sceneId, items_id itemId)
	{
		EnqueueLog(numOfMarbles, sceneId, PurposeId._ItemExchanged, (int)itemId, null, null);
	}
	
	/// <summary>
	/// A null item is skipped and nothing is logged.
	/// </summary>
	[Obsolete ("please use code 220, 230, 240 or 250 instead.")]
	public void LogItemExchanged(int numOfMarbles, scenes_id sceneId, Item item)
	{
		if (item == null)
			return;
		
		EnqueueLog(numOfMarbles, sceneId, PurposeId._ItemExchanged, item.Id, null, null);
	}

	/// <summary>
	/// A null shop is logged with building id 0.
	/// </summary>
	public void LogSoldOut(int numOfMarbles, scenes_id sceneId, Building shop)
	{
		int buildingId = 0;
		if (shop != null)
		{
			buildingId = shop.Id;
		}
		EnqueueLog(numOfMarbles, sceneId, PurposeId.SoldOut, buildingId, null, null);
	}
	
	public void LogRecoveryTimeShortened(int numOfMarbles, scenes_id sceneId, buildings_id buildingId)
	{
		LogRecoveryTimeShortened(numOfMarbles, sceneId, LSGameManager.GameContext.Buildings.Get((int)buildingId));
	}
	
	public void LogRecoveryTimeShortened(int numOfMarbles, scenes_id sceneId, Building building)
	{
		int id = 0;
		if (building != null)
		{
			id = building.Id;
		}
		EnqueueLog(numOfMarbles, sceneId, PurposeId.RecoveryTimeShortened, id, null, null);
	}
	
	/// <summary>
	/// result holds the mission id, result2 the item id and result3 the quantity.
	/// </summary>
	public void LogMissionWaitTimeShorten(int numOfMarbles, scenes_id sceneId, missions_id missionId, int itemId, int quantity)
	{
		EnqueueLog(numOfMarbles, sceneId, PurposeId.MissionWaitTimeShorten, (int)missionId, itemId, quantity);
	}
	
	/// <summary>
	/// result holds the mission id, result2 the activity id and result3 the activity count.
	/// </summary>
	public void LogMissionMarbleGoal(int numOfMarbles, scenes_id sceneId, missions_id missionId, int activityId, int activityCount)
	{
		EnqueueLog(numOfMarbles, sceneId, PurposeId.MissionMarbleGoal, (int)missionId, activityId, activityCount);
	}
	
	/// <summary>
	/// result holds the building id and result2 the gacha series id; result3 stays null.
	/// </summary>
	public void LogPremiumGachaExecuted(int numOfMarbles, scenes_id sceneId, buildings_id buildingId, int gachaSeriesId)
	{
		EnqueueLog(numOfMarbles, sceneId, PurposeId.PremiumGachaExecuted, (int)buildingId, gachaSeriesId, null);
	}
	
	/// <summary>
	/// Logs nothing unless both harapeko and targetItem are set; the result fields hold the
	/// harapeko id, the target item id and the quantity.
	/// </summary>
	public void LogHarapekoExchangeItem(int numOfMarbles, scenes_id sceneId, HarapekoData harapeko, Item targetItem, int targetItemQuantity)
	{
		if (harapeko == null || targetItem == null)
			return;
		
		EnqueueLog(numOfMarbles, sceneId, PurposeId.HarapekoExchangeItem, harapeko.Id, targetItem.Id, targetItemQuantity);
	}
	
	/// <summary>
	/// result holds the item id, result2 the item count and result3 the building id.
	/// </summary>
	public void LogItemExchangedToBuyBuilding(int numOfMarbles, scenes_id sceneId, Item item, int numItems, buildings_id buildingId)
	{
		EnqueueLog(numOfMarbles, sceneId, PurposeId.ItemExchangedToBuyBuilding, item.Id, numItems, (int)buildingId);
	}
	
	public void LogItemExchangedToUpgradeBuilding(int numOfMarbles, scenes_id sceneId, Item item, int numItems, buildings_id buildingId)
	{
		EnqueueLog(numOfMarbles, sceneId, PurposeId.ItemExchangedToUpgradeBuilding, item.Id, numItems, (int)buildingId);
	}
	
	public void LogItemExchangedToGetRequiredItem(int numOfMarbles, scenes_id sceneId, Item item, int numItems)
	{
		EnqueueLog(numOfMarbles, sceneId, PurposeId.ItemExchangedToGetRequestedItem, item.Id, numItems, null);
	}
	
	public void LogItemExchangedToGetMealItem(int numOfMarbles, scenes_id sceneId, Item item, int numItems)
	{
		EnqueueLog(numOfMarbles, sceneId, PurposeId.ItemExchangedToGetMealItem, item.Id, numItems, null);
	}
	
	/// <summary>
	/// result holds the item id and result2 the material id.
	/// </summary>
	public void LogItemExchangedToGenerateItem(int numOfMarbles, scenes_id sceneId, Item item, ItemMaterial itemMaterial)
	{
		EnqueueLog(numOfMarbles, sceneId, PurposeId.ItemExhcangedToGenerateItem, item.Id, itemMaterial.Id, null);
	}
	
	public void LogExpendMissionTime(int numOfMarbles, scenes_id sceneId, int missionId)
	{
		EnqueueLog(numOfMarbles, sceneId, PurposeId.ExpendMissionTime, missionId, null, null);
	}

	public void LogItemExchangedToStoryTicket(int numOfMarbles, scenes_id sceneId, Item item, int numItems )
	{
		EnqueueLog(numOfMarbles, sceneId, PurposeId.ItemExchangedToStoryTicket, item.Id, numItems, null);
	}
	
	///////////// Pet /////////////
	public void LogPetActionWaitTimeShorten(int numOfMarbles, scenes_id sceneId, int petId)
	{
		EnqueueLog(numOfMarbles, sceneId, PurposeId.PetActionTimeShorten, (int)petId, null, null);
	}
	
	public void LogPetEvolveWaitTimeShorten(int numOfMarbles, scenes_id sceneId, int petId)
	{
		EnqueueLog(numOfMarbles, sceneId, PurposeId.PetEvolveTimeShorten, (int)petId, null, null);
	}
	///////////// Pet /////////////

	public void LogPetBuyEgg(int numOfMarbles, scenes_id sceneId)
	{
		// No target value is recorded; all three result fields are null.
		EnqueueLog(numOfMarbles, sceneId, PurposeId.PetBuyEgg, null, null, null);
	}

	
	///////////// Confiscation /////////////	
	public void LogConfiscation (int numOfMarbles, int confiscationId)
	{
		// Not tied to a scene, so scenes_id.None is sent; result holds the confiscation id.
		EnqueueLog (numOfMarbles, scenes_id.None, PurposeId.Confiscation, (int)confiscationId, null, null);
	}
	///////////// Confiscation /////////////

	///////////// Pet /////////////
	public void LogPetGoOutTimeShorten(int numOfMarbles, scenes_id sceneId, int petId)
	{
		EnqueueLog(numOfMarbles, sceneId, PurposeId.PetGoOutTimeShorten, (int)petId, null, null);
	}
	///////////// Pet /////////////

	public void LogBuyReservation(int numOfMarbles, scenes_id sceneId, int buildingId)
	{
		EnqueueLog(numOfMarbles, sceneId, PurposeId.BuyReservation, (int)buildingId, null, null);
	}
}

/// <summary>
/// On-disk state for LogConsumptionAPI, loaded in Awake and saved on pause and quit.
/// </summary>
[Serializable]
public class LogConsumptionAPIInformation
{
	public List<LogConsumptionAPILog> queue = new List<LogConsumptionAPILog>();
	/// <summary>
	/// Compared against the Japan-time clock, not device-local time.
	/// </summary>
	public DateTime lastLogSentAt = DateTime.MinValue;
}

/// <summary>
/// One queued consumption record; its fields map one to one onto the per-log JSON object built in
/// SendLogsIfNeed.
/// </summary>
[Serializable]
public class LogConsumptionAPILog
{
	public int playerLevel;
	public int numOfMables;
	public int sceneId;
	public int purposeId;
	public long? result;
	public long? result2;
	public long? result3;
	[System.Xml.Serialization.XmlIgnore] public LogConsumptionAPI.LogState state;
	public DateTime loggingDate = LSDateTime.JapanNow;
}
