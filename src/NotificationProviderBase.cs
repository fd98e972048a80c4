/*
 * Hooks that do nothing; providers override them and call the base first.
 */
using UnityEngine;

public class NotificationProviderBase
{
	public virtual void ScheduleLocalNotification(int secondsFromNow, string title, string subtitle, int badgeCount, string sound, string launchImage)
	{
	}

	public virtual void CancelAllLocalNotifications()
	{
	}
}
