// Stand-in for the AppsFlyer SDK's AppsFlyer class: prints what it is asked to do.
using UnityEngine;

public static class AppsFlyer
{
    public static void setAppsFlyerKey(string key)
    {
        Debug.Log("[AppsFlyer] setAppsFlyerKey");
    }

    public static void setAppID(string appleAppId)
    {
        Debug.Log("[AppsFlyer] setAppID " + appleAppId);
    }

    public static void init(string key)
    {
        Debug.Log("[AppsFlyer] init");
    }
}
