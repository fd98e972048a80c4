// Stand-in for the AppsFlyer SDK's AppsFlyer class: keeps its keys and whether it was started, and prints them.
using UnityEngine;

public static class AppsFlyer
{
    public static string StubDevKey { get; private set; }
    public static string StubAppId { get; private set; }
    public static bool StubStarted { get; private set; }

    public static void setAppsFlyerKey(string key)
    {
        Debug.Log("[AppsFlyer] setAppsFlyerKey");
        StubDevKey = key;
    }

    public static void setAppID(string appleAppId)
    {
        Debug.Log("[AppsFlyer] setAppID " + appleAppId);
        StubAppId = appleAppId;
    }

    public static void init(string key)
    {
        Debug.Log("[AppsFlyer] init");
        StubDevKey = key;
        StubStarted = true;
    }

    public static void ResetStub()
    {
        StubDevKey = null;
        StubAppId = null;
        StubStarted = false;
    }
}
