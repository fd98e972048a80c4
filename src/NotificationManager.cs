/*
 * Schedules local reminders for new daily missions and a free lottery spin while the app is in the
 * background, and clears them when it returns. Init builds the Android provider and cancels any
 * reminders left over. Pausing or quitting schedules them and saves their ids.
 */
using System;
using UnityEngine;

public class NotificationManager : BaseSingletonObject
{
	/// <summary>
	/// Adds one day to each base delay to give the second reminder of each pair.
	/// </summary>
	private const int ONE_DAY_IN_SECONDS = 86400;

	private NotificationProviderBase _baseProvider;

	public NotificationManager()
	{
	}

	~NotificationManager()
	{
	}

	protected override void InitInternal()
	{
		base.InitInternal();
		// Building the provider loads the ids saved in a previous run, so the cancel below can
		// remove those reminders too.
		_baseProvider = new NotificationProviderAndroid();

		_baseProvider.CancelAllLocalNotifications();
	}

	protected override void DeinitInternal()
	{
		_baseProvider = null;
		base.DeinitInternal();
	}

	/// <summary>
	/// True means the app is going to the background, when reminders are
	/// scheduled; returning cancels them.
	/// </summary>
	public void OnApplicationPause(bool pause)
	{
		if (pause)
		{
			CollectAndScheduleNotification();
		}
		else
		{
			_baseProvider.CancelAllLocalNotifications();
		}
	}

	public void OnApplicationQuit()
	{
		_baseProvider.CancelAllLocalNotifications();
		// Clears first so that quitting after a pause does not leave the pause's reminders
		// alongside the new ones.
		CollectAndScheduleNotification();
	}

	public void CollectAndScheduleNotification()
	{
		TimeSpan timeToNewDailyMissions = Singleton.DataManager.ProfileManager.Viewer.GetTimeToRefreshDailyMission();
		// TotalSeconds is cut to an int; for example, 3600.7 s gives reminders at 3600 and 90000
		// seconds.
		_baseProvider.ScheduleLocalNotification((int)timeToNewDailyMissions.TotalSeconds, "NEW DAILY MISSIONS!", "New daily missions available!", 0, string.Empty, string.Empty);
		_baseProvider.ScheduleLocalNotification((int)timeToNewDailyMissions.TotalSeconds + ONE_DAY_IN_SECONDS, "NEW DAILY MISSIONS!", "New daily missions available!", 0, string.Empty, string.Empty);

		TimeSpan timeToNewLotterySpin = Singleton.DataManager.ProfileManager.Viewer.GetTimeToFreeSpin();
		_baseProvider.ScheduleLocalNotification((int)timeToNewLotterySpin.TotalSeconds, "FREE SPIN!", "Free Lottery spin is waiting for you!", 0, string.Empty, string.Empty);
		_baseProvider.ScheduleLocalNotification((int)timeToNewLotterySpin.TotalSeconds + ONE_DAY_IN_SECONDS, "FREE SPIN!", "Free Lottery spin is waiting for you!", 0, string.Empty, string.Empty);
		((NotificationProviderAndroid)_baseProvider).SaveNotificationIds();
	}
}
