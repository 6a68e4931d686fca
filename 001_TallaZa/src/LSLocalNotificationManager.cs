/*
 * Keeps a table of pending local notifications keyed by string and saves it to
 * LocalNotification.xml. It schedules them two ways: as OS notifications through ELANManager on
 * pause or quit, and as in-game top messages through coroutines while the game runs. Awake loads
 * the saved table and cancels OS notifications, and Initialize starts the in-game coroutines and
 * hooks pause and resume. Every registration overload ends in the DateTime-based
 * RegisterNotification, which replaces any entry with the same key.
 */
using TallaZa.Data;
using EVVEVEX;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LSLocalNotificationManager : SE9Singleton<LSLocalNotificationManager>
{
	private const int VIBRATION_ON_OR_OFF_FOR_ANDROID = 1;

	private static string SAVE_FILE_NAME = "LocalNotification.xml";

	/// <summary>
	/// Sort comparison created on first use and shared by every instance.
	/// </summary>
	private static Comparison<NotificationData> fireDateComparison;

	private bool isUseBadgeNo = true;

	/// <summary>
	/// Pending entries keyed by notify key, with UTC fire dates. Awake sets this to a dictionary,
	/// possibly empty.
	/// </summary>
	private Dictionary<string, NotificationData> notificationDataTable;

	protected override void Awake()
	{
		base.Awake();
		List<NotificationData> notifyList = this.LoadNotificationData();
		this.notificationDataTable = this.ConvertListToDictionary(notifyList);
		// Cancels OS notifications from the previous session; the saved entries stay in the table.
		this.ClearLocalNotification();
	}

	private void OnApplicationQuit()
	{
		// On quit the OS schedule is rebuilt from scratch: cancel, refresh login reminders,
		// schedule and save the future entries, then stop the in-game coroutines.
		this.ClearLocalNotification();
		this.RegisterLoginNotice();
		this.ResistLocalNotification();
		this.ClearLocalNotificationOnApplicationPlaying();
	}

	public void RemoveLoginNotice()
	{
		// Login reminders use ids 1 to 4: 1 for morning and 2 for evening of the border day, and 3
		// and 4 for the same times a day later.
		for (int i = 1; i <= 4; i++)
		{
			this.RemoveNotification(this.GetNotifyKey(NotifyType.LoginBonus, i));
		}
	}

	public void RegisterLoginNotice()
	{
		// Old reminders are removed first, so none remain when the bonus cannot be received.
		this.RemoveLoginNotice();
		StreetContext street = LSGameManager.GameContext.Street;
		if (street.PlayerLoginBonuses == null)
		{
			return;
		}
		PlayerLoginBonusSet playerLoginBonuses = street.PlayerLoginBonuses;
		if (playerLoginBonuses.CanReceiveLoginBonus())
		{
			string morningNoticeMessage = LSGameManager.GameContext.BalanceSettings.MorningNoticeMessage;
			TimeSpan? morningNoticeTime = LSGameManager.GameContext.BalanceSettings.MorningNoticeTime;
			string eveningNoticeMessage = LSGameManager.GameContext.BalanceSettings.EveningNoticeMessage;
			TimeSpan? eveningNoticeTime = LSGameManager.GameContext.BalanceSettings.EveningNoticeTime;
			DateTime borderDateTime = playerLoginBonuses.GetBorderDateTime();
			bool bonusReceived = playerLoginBonuses.IsReceivedLoginBonus();
			bool canReceiveNext = playerLoginBonuses.CanReceiveNextLoginBonus();
			if (morningNoticeMessage != null && morningNoticeTime.HasValue)
			{
				// The fire time is the border's calendar day plus the configured time of day. For
				// example, a border on day D with 08:00 gives D 08:00, and id 3 fires at D+1
				// 08:00.
				DateTime morningTime = (borderDateTime.Date + morningNoticeTime).Value;
				// The same-day reminder is skipped once the bonus is taken or its time has passed.
				if (!bonusReceived && morningTime > LSDateTime.LocalNow)
				{
					// Seconds are truncated toward zero; RegisterNotification turns them back into
					// a UTC fire date from UtcNow.
					int afterSeconds = (int)(morningTime - LSDateTime.LocalNow).TotalSeconds;
					this.RegisterNotificationAndUpdateNotificationOnPlaying(NotifyType.LoginBonus, 1, morningNoticeMessage, afterSeconds, false);
				}
				if (canReceiveNext && morningTime.AddDays(1.0) > LSDateTime.LocalNow)
				{
					int afterSeconds2 = (int)(morningTime.AddDays(1.0) - LSDateTime.LocalNow).TotalSeconds;
					this.RegisterNotificationAndUpdateNotificationOnPlaying(NotifyType.LoginBonus, 3, morningNoticeMessage, afterSeconds2, false);
				}
			}
			if (eveningNoticeMessage != null && eveningNoticeTime.HasValue)
			{
				DateTime eveningTime = (borderDateTime.Date + eveningNoticeTime).Value;
				if (!bonusReceived && eveningTime > LSDateTime.LocalNow)
				{
					int afterSeconds3 = (int)(eveningTime - LSDateTime.LocalNow).TotalSeconds;
					this.RegisterNotificationAndUpdateNotificationOnPlaying(NotifyType.LoginBonus, 2, eveningNoticeMessage, afterSeconds3, false);
				}
				if (canReceiveNext && eveningTime.AddDays(1.0) > LSDateTime.LocalNow)
				{
					int afterSeconds4 = (int)(eveningTime.AddDays(1.0) - LSDateTime.LocalNow).TotalSeconds;
					this.RegisterNotificationAndUpdateNotificationOnPlaying(NotifyType.LoginBonus, 4, eveningNoticeMessage, afterSeconds4, false);
				}
			}
		}
	}

	public void Initialize()
	{
		this.ResistLocalNotificationOnApplicationPlaying();
		// Each call subscribes another pair of pause and resume handlers.
		LSGameManager.Instance.OnApplicationPaused += delegate
		{
			this.RegisterLoginNotice();
			this.ResistLocalNotification();
			this.ClearLocalNotificationOnApplicationPlaying();
		};
		LSGameManager.Instance.OnApplicationResumed += delegate
		{
			// On resume, OS notifications are cancelled and the in-game coroutines restart from
			// the table. They are cleared first so no entry has two coroutines.
			this.ClearLocalNotification();
			this.ClearLocalNotificationOnApplicationPlaying();
			this.ResistLocalNotificationOnApplicationPlaying();
		};
	}

	public NotificationData RegisterNotification(NotifyType type, DateTime localFireDateTime, bool displayWhenForeground = true)
	{
		// Turns a local fire time into rounded whole seconds from now; for example, 90.6 seconds
		// ahead becomes 91.
		return this.RegisterNotification(type, (int)Math.Round((localFireDateTime - LSDateTime.LocalNow).TotalSeconds), displayWhenForeground);
	}

	public NotificationData RegisterNotification(NotifyType type, int afterSeconds, bool displayWhenForeground = true)
	{
		string notifyKey = this.GetNotifyKey(type);
		string notifyMessage = this.GetNotifyMessage(type);
		NotificationData result = this.RegisterNotification(notifyKey, afterSeconds, notifyMessage, displayWhenForeground);
		return result;
	}

	public NotificationData RegisterNotification(NotifyType type, string name, int afterSeconds, bool displayWhenForeground = true)
	{
		string notifyKey = this.GetNotifyKey(type);
		string notifyMessage = this.GetNotifyMessage(type, name);
		NotificationData result = this.RegisterNotification(notifyKey, afterSeconds, notifyMessage, displayWhenForeground);
		return result;
	}

	public NotificationData RegisterNotification(NotifyType type, int id, string name, int afterSeconds, bool displayWhenForeground = true)
	{
		string notifyKey = this.GetNotifyKey(type, id);
		string notifyMessage = this.GetNotifyMessage(type, name);
		NotificationData result = this.RegisterNotification(notifyKey, afterSeconds, notifyMessage, displayWhenForeground);
		return result;
	}

	public NotificationData RegisterNotification(string key, int afterSeconds, string message, bool displayWhenForeground = true)
	{
		// The offset is added to UtcNow, so the stored fireDate is UTC.
		return this.RegisterNotification(key, DateTime.UtcNow.AddSeconds((double)afterSeconds), message, displayWhenForeground);
	}

	public NotificationData RegisterNotification(string key, DateTime fireDatetime, string message, bool displayWhenForeground = true)
	{
		NotificationData notificationData = null;
		// Removing the old entry first makes registration replace by key; otherwise Dictionary.Add
		// would throw on a duplicate key.
		this.RemoveNotification(key);
		// A fire time that is not in the future is only logged, and null is returned, so callers
		// must handle null.
		if (DateTime.UtcNow < fireDatetime)
		{
			notificationData = new NotificationData();
			notificationData.notifyKey = key;
			notificationData.fireDate = fireDatetime;
			notificationData.message = message;
			notificationData.displayWhenPlaying = displayWhenForeground;
			this.notificationDataTable.Add(key, notificationData);
			Debug.Log(string.Format("register notification {0}:{1} at {2}", new object[]
			{
				key,
				message,
				fireDatetime
			}));
			// Starts an in-game coroutine for this entry alone if displayWhenPlaying is set.
			this.AddLocalNotificationOnApplicationPlaying(notificationData);
		}
		else
		{
			Debug.LogWarning(string.Format("past time specified to register notification {0}:{1} at {2}", new object[]
			{
				key,
				message,
				fireDatetime
			}));
		}
		return notificationData;
	}

	public NotificationData RegisterNotificationAndUpdateNotificationOnPlaying(NotifyType type, int id, string name, int afterSeconds, bool displayWhenForeground = true)
	{
		string notifyKey = this.GetNotifyKey(type, id);
		string notifyMessage = this.GetNotifyMessage(type, name);
		NotificationData result = this.RegisterNotification(notifyKey, afterSeconds, notifyMessage, displayWhenForeground);
		// Stops all in-game coroutines and restarts them from the table, so each entry ends with
		// one coroutine.
		this.ClearLocalNotificationOnApplicationPlaying();
		this.ResistLocalNotificationOnApplicationPlaying();
		return result;
	}

	public void RemoveNotification(string notifyKey)
	{
		if (this.notificationDataTable != null && this.notificationDataTable.ContainsKey(notifyKey))
		{
			this.notificationDataTable.Remove(notifyKey);
			// Stopping by name ends every in-game coroutine, so the remaining entries are
			// restarted from the table.
			this.ClearLocalNotificationOnApplicationPlaying();
			this.ResistLocalNotificationOnApplicationPlaying();
		}
	}

	public void RemoveNotification(NotifyType type, int id)
	{
		string notifyKey = this.GetNotifyKey(type, id);
		this.RemoveNotification(notifyKey);
	}

	public void RemoveNotification(NotifyType type)
	{
		string notifyKey = this.GetNotifyKey(type);
		this.RemoveNotification(notifyKey);
	}

	private void ResistLocalNotification()
	{
		List<NotificationData> targetSortList = this.GetTargetSortList();
		for (int i = 0; i < targetSortList.Count; i++)
		{
			NotificationData notificationData = targetSortList[i];
			// Delay is fireDate minus UtcNow, truncated; for example, 125.9 seconds ahead is sent
			// as 125.
			TimeSpan timeSpan = new TimeSpan(notificationData.fireDate.Ticks - DateTime.UtcNow.Ticks);
			// Ids run from 1 to n in fire-date order. ClearLocalNotification cancels using the
			// same numbering.
			ELANManager.SendNotification("LINE Dream Garden", notificationData.message, (int)timeSpan.TotalSeconds, i + 1);
		}
		// The table is rebuilt from future entries only, which drops past ones before saving.
		this.notificationDataTable = this.ConvertListToDictionary(targetSortList);
		this.SaveNotificationData(targetSortList);
	}

	private void ClearLocalNotification()
	{
		ELANManager.CancelAllNotifications();
		// Also cancels ids 1 up to the table's count, matching the numbering used when scheduling.
		for (int i = 0; i < this.notificationDataTable.Count; i++)
		{
			ELANManager.CancelLocalNotification(i + 1);
		}
	}

	private void ResistLocalNotificationOnApplicationPlaying()
	{
		List<NotificationData> targetSortList = this.GetTargetSortList();
		for (int i = 0; i < targetSortList.Count; i++)
		{
			NotificationData notifyData = targetSortList[i];
			this.AddLocalNotificationOnApplicationPlaying(notifyData);
		}
	}

	private void AddLocalNotificationOnApplicationPlaying(NotificationData notifyData)
	{
		if (notifyData.displayWhenPlaying)
		{
			// Started by method name so ClearLocalNotificationOnApplicationPlaying can stop them
			// all by that name.
			base.StartCoroutine("_ResistLocalNotificationOnApplicationPlaying", notifyData);
		}
	}

	private IEnumerator _ResistLocalNotificationOnApplicationPlaying(NotificationData notifyData)
	{
		// Polls every half second until the play button has been pushed; the remaining time to the
		// fire date is measured only after that.
		while (!LSGameManager.WasPlayButtonPushed)
		{
			yield return new WaitForSeconds(0.5f);
		}
		TimeSpan timeSpan = new TimeSpan(notifyData.fireDate.Ticks - DateTime.UtcNow.Ticks);
		float fireSecondsFromNow = (float)timeSpan.TotalSeconds;
		yield return new WaitForSeconds(fireSecondsFromNow);
		// The message is queued in the top message panel with an [ALICE] prefix.
		LSPanelTopMessage.EnqueueMessage("[ALICE]" + notifyData.message, 2f);
		yield break;
	}

	private void ClearLocalNotificationOnApplicationPlaying()
	{
		base.StopCoroutine("_ResistLocalNotificationOnApplicationPlaying");
	}

	private List<NotificationData> GetTargetSortList()
	{
		List<NotificationData> list = new List<NotificationData>();
		if (this.notificationDataTable != null)
		{
			foreach (NotificationData notificationData in this.notificationDataTable.Values)
			{
				// Only entries that fire after now are returned.
				if (DateTime.UtcNow < notificationData.fireDate)
				{
					list.Add(notificationData);
				}
			}
			if (LSLocalNotificationManager.fireDateComparison == null)
			{
				LSLocalNotificationManager.fireDateComparison = new Comparison<NotificationData>(delegate(NotificationData x, NotificationData y)
				{
					// Orders by fire date ascending, and equal dates compare as 0. List.Sort is
					// not stable, so entries with equal dates may come out in either order.
					int result = 0;
					if (x.fireDate < y.fireDate)
					{
						result = -1;
					}
					else if (y.fireDate < x.fireDate)
					{
						result = 1;
					}
					return result;
				});
			}
			list.Sort(LSLocalNotificationManager.fireDateComparison);
		}
		return list;
	}

	public string GetNotifyKey(NotifyType type, int id)
	{
		// Enum names make keys such as LoginBonus_3 here and LoginBonus in the overload without an
		// id.
		return string.Format("{0}_{1}", type, id);
	}

	public string GetNotifyKey(NotifyType type)
	{
		return string.Format("{0}", type);
	}

	public string GetNotifyMessage(NotifyType type, string name)
	{
		string result = string.Empty;
		// Pet and LoginBonus use name as the whole message; types not listed give an empty string.
		switch (type)
		{
		case NotifyType.BuildDeployment:
			result = string.Format(Localization.instance.Get("LocalNotification_Kentiku"), name);
			break;
		case NotifyType.UpgadeBuilding:
			result = string.Format(Localization.instance.Get("LocalNotification_LevelUp"), name);
			break;
		case NotifyType.LevelChangeBuilding:
			result = string.Format(Localization.instance.Get("LocalNotification_LevelChange"), name);
			break;
		case NotifyType.CraftCreate:
			result = string.Format(Localization.instance.Get("LocalNotification_Seisaku"), name);
			break;
		case NotifyType.MissionTimeOut:
			result = string.Format(Localization.instance.Get("LocalNotification_Jikan"), name);
			break;
		case NotifyType.HarapekoLimit:
			result = string.Format(Localization.instance.Get("LocalNotification_Pekota"), name);
			break;
		case NotifyType.Pet:
		case NotifyType.LoginBonus:
			result = name;
			break;
		}
		return result;
	}

	public string GetNotifyMessage(NotifyType type)
	{
		string text = string.Empty;
		switch (type)
		{
		case NotifyType.AllShopsGetCollectable:
			text = Localization.instance.Get("LocalNotification_Omise");
			break;
		case NotifyType.Mission108:
			text = Localization.instance.Get("LocalNotification_Matteruyo");
			break;
		}
		// Only AllShopsGetCollectable and Mission108 have a fixed message; any other type throws
		// here.
		if (string.IsNullOrEmpty(text))
		{
			throw new ArgumentException(string.Format("{0} must have name", type), "name");
		}
		return text;
	}

	private Dictionary<string, NotificationData> ConvertListToDictionary(List<NotificationData> notifyList)
	{
		Dictionary<string, NotificationData> dictionary = new Dictionary<string, NotificationData>();
		if (notifyList != null)
		{
			foreach (NotificationData current in notifyList)
			{
				// A duplicate notifyKey in the list makes Dictionary.Add throw.
				dictionary.Add(current.notifyKey, current);
			}
		}
		return dictionary;
	}

	private List<NotificationData> LoadNotificationData()
	{
		SE9SaveManager saveManager = new SE9SaveManager();
		List<NotificationData> result;
		try
		{
			List<NotificationData> list = saveManager.Load<List<NotificationData>>(LSLocalNotificationManager.SAVE_FILE_NAME, false);
			if (list != null)
			{
				foreach (NotificationData current in list)
				{
					// Marks loaded dates as UTC so they compare correctly with DateTime.UtcNow.
					current.fireDate = DateTime.SpecifyKind(current.fireDate, DateTimeKind.Utc);
				}
			}
			result = list;
		}
		catch (Exception ex)
		{
			// A failed load is logged and returns null, which ConvertListToDictionary turns into
			// an empty table.
			Debug.LogException(ex);
			result = null;
		}
		return result;
	}

	private void SaveNotificationData(List<NotificationData> notifyDataList)
	{
		try
		{
			SE9SaveManager saveManager = new SE9SaveManager();
			saveManager.Save<List<NotificationData>>(notifyDataList, LSLocalNotificationManager.SAVE_FILE_NAME);
		}
		catch (Exception exception)
		{
			Debug.LogException(exception);
		}
	}
}
