/*
 * One scheduled notification as kept and saved by LSLocalNotificationManager, with fireDate in
 * UTC.
 */
using System;

public class NotificationData
{
	public string notifyKey;

	public DateTime fireDate;

	public string message;

	public bool displayWhenPlaying;
}
