// Stand-in for Prime31's Android plugins (EtceteraAndroid local notifications, FlurryAnalytics): they keep
// what they are asked (notifications scheduled by id, events logged) and print it.
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
    public class AndroidNotificationConfiguration
    {
        public long secondsFromNow;
        public string title;

        /// <summary>
        /// subtitle and tickerText are not kept in this stub, whereas the Prime31 class stores them
        /// for the notification.
        /// </summary>
        public AndroidNotificationConfiguration(long secondsFromNow, string title, string subtitle, string tickerText)
        {
            this.secondsFromNow = secondsFromNow;
            this.title = title;
        }
    }

    public static class EtceteraAndroid
    {
        private static int _lastId;

        // Notifications waiting to be shown, by id.
        public static readonly Dictionary<int, AndroidNotificationConfiguration> StubScheduled =
            new Dictionary<int, AndroidNotificationConfiguration>();

        public static int scheduleNotification(AndroidNotificationConfiguration config)
        {
            int id = ++_lastId;
            StubScheduled[id] = config;
            Debug.Log("[EtceteraAndroid] scheduleNotification " + id + " in " + config.secondsFromNow + " s: " + config.title);
            return id;
        }

        public static void cancelNotification(int notificationId)
        {
            Debug.Log("[EtceteraAndroid] cancelNotification " + notificationId);
            StubScheduled.Remove(notificationId);
        }

        public static void ResetStub()
        {
            _lastId = 0;
            StubScheduled.Clear();
        }
    }

    public static class FlurryAnalytics
    {
        // Every event logged, its parameters folded in as "name {key=value, ...}".
        public static readonly List<string> StubEvents = new List<string>();

        public static void startSession(string apiKey, bool enableCrashReporting)
        {
            // This stub starts no Flurry session and ignores apiKey and enableCrashReporting,
            // whereas the Prime31 plugin starts a Flurry session with them.
            Debug.Log("[FlurryAnalytics] startSession");
        }

        public static void logEvent(string eventName, bool isTimed)
        {
            Log(eventName);
        }

        public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
        {
            List<string> pairs = new List<string>();
            foreach (KeyValuePair<string, string> p in parameters)
            {
                pairs.Add(p.Key + "=" + p.Value);
            }
            Log(eventName + " {" + string.Join(", ", pairs) + "}");
        }

        private static void Log(string entry)
        {
            Debug.Log("[FlurryAnalytics] logEvent " + entry);
            StubEvents.Add(entry);
        }

        public static void ResetStub()
        {
            StubEvents.Clear();
        }
    }
}
