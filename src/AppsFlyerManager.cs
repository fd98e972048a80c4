/*
 * Registers the AppsFlyer dev key and Android app ID and then calls init, all in the constructor;
 * the init and deinit overrides only defer to the base class.
 */
using UnityEngine;

public class AppsFlyerManager : BaseSingletonObject
{
    private const string devKey = "YOUR_APPSFLYER_DEV_KEY";
    private const string appKeyiOS = "YOUR_IOS_APP_ID";
    private const string appKeyAndroid = "YOUR_ANDROID_APP_ID";

    public AppsFlyerManager()
    {
        AppsFlyer.setAppsFlyerKey(devKey);
        AppsFlyer.setAppID(appKeyAndroid);
        AppsFlyer.init(devKey);
    }

    ~AppsFlyerManager()
    {
    }

    protected override void InitInternal()
    {
        base.InitInternal();
    }

    protected override void DeinitInternal()
    {
        base.DeinitInternal();
    }
}
