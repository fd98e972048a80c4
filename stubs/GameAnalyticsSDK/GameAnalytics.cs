// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK): keeps the design events sent and prints them.
using System.Collections.Generic;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        public static readonly List<string> StubEvents = new List<string>();

        public static void NewDesignEvent(string eventName)
        {
            Debug.Log("[GameAnalytics] NewDesignEvent " + eventName);
            StubEvents.Add(eventName);
        }

        public static void ResetStub()
        {
            StubEvents.Clear();
        }
    }
}
