// Stand-in for the ELAN local-notification plug-in's C# wrapper (ELANManager): the Android plug-in
// schedules notifications with the system; here the scheduled notifications are kept in a list
// (fire time, title, message, id) that cancelling clears, and each one scheduled is logged. Nothing is shown off-device.
using System;
using System.Collections.Generic;

public static class ELANManager
{
	class ScheduledNotification
	{
		public int Id;
		public string Title;
		public string Message;
		public DateTime FireAtUtc;
	}

	static readonly List<ScheduledNotification> scheduled = new List<ScheduledNotification>();

	/// <summary>Schedules a notification delaySeconds from now under the given id (replacing one scheduled under it, as the system does).</summary>
	public static void SendNotification(string title, string message, int delaySeconds, int id)
	{
		CancelLocalNotification(id);
		scheduled.Add(new ScheduledNotification {
			Id = id,
			Title = title,
			Message = message,
			FireAtUtc = DateTime.UtcNow.AddSeconds(delaySeconds),
		});
		UnityEngine.Debug.Log("ELAN: notification " + id + " scheduled in " + delaySeconds + " s: " + title + ": " + message);
	}

	/// <summary>Cancels every scheduled notification.</summary>
	public static void CancelAllNotifications()
	{
		scheduled.Clear();
	}

	/// <summary>Cancels the notifications scheduled under the id.</summary>
	public static void CancelLocalNotification(int id)
	{
		scheduled.RemoveAll(x => x.Id == id);
	}
}
