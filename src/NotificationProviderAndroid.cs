/*
 * Android notification provider that keeps the ids returned by each scheduled notification so it
 * can cancel them later. The ids are written to a cache file as a flat run of Int32 values and
 * read back when the provider is built, so a new session can cancel the notifications an earlier
 * one scheduled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class NotificationProviderAndroid : NotificationProviderBase
{
	/// <summary>
	/// Ids of notifications scheduled and not yet cancelled, including those loaded from the cache.
	/// </summary>
	private List<int> _notificationIds;

	public NotificationProviderAndroid()
	{
		_notificationIds = new List<int>();
		LoadLastNotificationIds();
	}

	public override void ScheduleLocalNotification(int secondsFromNow, string title, string subtitle, int badgeCount, string sound, string launchImage)
	{
		base.ScheduleLocalNotification(secondsFromNow, title, subtitle, badgeCount, sound, launchImage);
		Prime31.AndroidNotificationConfiguration config = new Prime31.AndroidNotificationConfiguration(secondsFromNow, title, subtitle, string.Empty);
		// The returned id is kept so CancelAllLocalNotifications can remove this notification.
		_notificationIds.Add(Prime31.EtceteraAndroid.scheduleNotification(config));
	}

	public override void CancelAllLocalNotifications()
	{
		base.CancelAllLocalNotifications();
		foreach (int id in _notificationIds)
		{
			Prime31.EtceteraAndroid.cancelNotification(id);
		}
		// Cleared after cancelling, so a later save writes an empty file until new ones are
		// scheduled.
		_notificationIds.Clear();
	}

	private void LoadLastNotificationIds()
	{
		string filePath = DataManager.PathData.NotificationCachePath + "/notificationCache.dat";
		if (File.Exists(filePath))
		{
			try
			{
				using (BinaryReader binaryReader = new BinaryReader(File.OpenRead(filePath)))
				{
					// Reads 4 bytes per id until the end; a 12-byte file yields three ids. A
					// trailing partial value makes ReadInt32 throw, which is logged, and the ids
					// read before it are kept.
					while (binaryReader.BaseStream.Position < (binaryReader.BaseStream.Length))
					{
						_notificationIds.Add(binaryReader.ReadInt32());
					}
				}
			}
			catch (Exception e)
			{
				DebugUtils.Log(e);
			}
		}
	}

	public void SaveNotificationIds()
	{
		string filePath = DataManager.PathData.NotificationCachePath + "/notificationCache.dat";
		if (File.Exists(filePath))
		{
			// The old file is removed so that the new one holds only the current ids.
			File.Delete(filePath);
		}

		try
		{
			using (BinaryWriter binaryWriter = new BinaryWriter(File.Create(filePath)))
			{
				foreach (int id in _notificationIds)
				{
					binaryWriter.Write(id);
				}
			}
		}
		catch (Exception e)
		{
			DebugUtils.Log(e);
		}
	}
}
