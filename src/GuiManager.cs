/*
 * Manages the popups that live in the shared scene, plus the on-screen message display and the
 * device DPI. On init it measures DPI and subscribes to the scene manager's load and close events.
 * When the shared scene begins loading, it finds each popup by type, exposes it through a
 * read-only property, records it in a list, and hides every recorded popup at once. When any scene
 * closes, it hides them all again. The two ShowSimpleMessageText overloads forward text to the
 * MessageManager found in the same scene, so they depend on that scene having loaded first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Xml.Serialization;
using static DataManager;

public class GuiManager : BaseSingletonObject
{
    // All popups in Shared
    public BasePopup PausePopup { get; private set; }
    public BasePopup NotEnoughLikesPopup { get; private set; }
    public BasePopup CollectionViewPopup { get; private set; }
    public BasePopup MissionCategoryUnlockPopup { get; private set; }
    public BasePopup SkipMissionConfirmPopup { get; private set; }
    public BasePopup InfoPopup { get; private set; }
    public BasePopup RewardPopup { get; private set; }
    public BasePopup RewardDailyMissionPopup { get; private set; }
    public BasePopup SummaryPopup { get; private set; }
    public BasePopup DebugPopup { get; private set; }
    public BasePopup SettingsPopup { get; private set; }
    public BasePopup RateUsPopup { get; private set; }
    public BasePopup ClickBlocker { get; private set; }
    public MessageManager Messages { get; private set; }

    public static float REFER_SCREEN_SIZE = 1536.0f;
    public float deviceDPI { get; private set; }

    /// <summary>
    /// Holds only the popups that were actually found, because AddPopupToList skips nulls.
    /// HideAllPopups can therefore call each entry without a null check.
    /// </summary>
    private List<BasePopup> allPopups;
    /// <summary>
    /// Each RGB component is a 0–255 value divided by 255 to fit Unity's 0–1 color range. The
    /// two-argument ShowSimpleMessageText overload uses it as the default color.
    /// </summary>
    public static Color DefTextColor = new Color(207.0f / 255.0f, 244.0f / 255.0f, 39.0f / 255.0f);

    public GuiManager()
    {
        // The list is created here rather than in InitInternal so that it already exists before
        // any scene event can call AddPopupToList.
        allPopups = new List<BasePopup>();
    }

    /////////////////////////////////////////////////////////////////////////////////
    // Relative methods
    /////////////////////////////////////////////////////////////////////////////////

    ~GuiManager() {}

    /// <summary>
    /// The base init runs first, and the scene subscriptions are made last, so DPI is already known
    /// by the time any OnSceneLoad handler runs.
    /// </summary>
    protected override void InitInternal()
    {
        base.InitInternal();

        CalculateDPI();
        Singleton.ScenesManager.OnSceneLoad += OnSceneLoad;
        Singleton.ScenesManager.OnSceneClose += OnSceneClose;
    }

    protected override void DeinitInternal()
    {
        // During teardown the singleton may already be gone. Unsubscribing is skipped in that case
        // so that no call goes through an invalid Singleton.
        if (Singleton.IsValid)
        {
            Singleton.ScenesManager.OnSceneLoad -= OnSceneLoad;
            Singleton.ScenesManager.OnSceneClose -= OnSceneClose;
        }

        base.DeinitInternal();
    }

    /////////////////////////////////////////////////////////////////////////////////
    // Message handling methods
    /////////////////////////////////////////////////////////////////////////////////

    private void OnSceneLoad(ScenesManager.ESceneType sceneType, ScenesManager.LevelStatePhase phase)
    {
        // Popup lookup runs only once per shared-scene load, in the BEGIN phase. Loads of other
        // scenes, and other phases, are ignored.
        if (sceneType == ScenesManager.ESceneType.SCENE_SHARED && phase == ScenesManager.LevelStatePhase.BEGIN)
        {
            // Each lookup is passed through AddPopupToList, so a missing popup leaves its property
            // null and is not added to the hide list.
            PausePopup = AddPopupToList(UnityEngine.Object.FindObjectOfType<PausePopup>(), "PausePopup");
            NotEnoughLikesPopup = AddPopupToList(UnityEngine.Object.FindObjectOfType<NotEnoughLikesPopup>(), "NotEnoughLikesPopup");
            CollectionViewPopup = AddPopupToList(UnityEngine.Object.FindObjectOfType<CollectionViewPopup>(), "CollectionViewPopup");
            MissionCategoryUnlockPopup = AddPopupToList(UnityEngine.Object.FindObjectOfType<MissionCategoryUnlockPopup>(), "MissionCategoryUnlockPopup");
            SkipMissionConfirmPopup = AddPopupToList(UnityEngine.Object.FindObjectOfType<SkipMissionConfirmPopup>(), "SkipMissionConfirmPopup");
            InfoPopup = AddPopupToList(UnityEngine.Object.FindObjectOfType<InfoPopup>(), "InfoPopup");
            RewardPopup = AddPopupToList(UnityEngine.Object.FindObjectOfType<RewardPopup>(), "RewardPopup");
            RewardDailyMissionPopup = AddPopupToList(UnityEngine.Object.FindObjectOfType<RewardDailyMissionPopup>(), "RewardDailyMissionPopup");
            SummaryPopup = AddPopupToList(UnityEngine.Object.FindObjectOfType<SummaryPopup>(), "SummaryPopup");
            SettingsPopup = AddPopupToList(UnityEngine.Object.FindObjectOfType<SettingsPopup>(), "SettingsPopup");
            RateUsPopup = AddPopupToList(UnityEngine.Object.FindObjectOfType<RateUsPopup>(), "RateUsPopup");
            ClickBlocker = AddPopupToList(UnityEngine.Object.FindObjectOfType<ClickBlocker>(), "ClickBlocker");
            DebugPopup = AddPopupToList(UnityEngine.Object.FindObjectOfType<DebugPopup>(), "DebugPopup");
            // Messages is not registered in allPopups, so HideAllPopups never touches it. It is
            // assigned only here, and ShowSimpleMessageText needs it.
            Messages = UnityEngine.Object.FindObjectOfType<MessageManager>();

            // Hides everything immediately, so that no popup is visible when the shared scene
            // first appears.
            HideAllPopups(0.0f);
        }
    }

    private void OnSceneClose(ScenesManager.ESceneType sceneType, ScenesManager.LevelStatePhase phase)
    {
        // Runs for every scene type and every phase, so each registered popup is hidden whenever
        // any scene closes.
        HideAllPopups(0.2f);
    }

    private BasePopup AddPopupToList(BasePopup popup, string name)
    {
        // A missing popup makes the method return null, and the caller's property stays null.
        if (popup == null)
        {
            // DebugPopup is treated as optional, so its absence is the only one that does not log
            // an error.
            if (!name.Equals("DebugPopup"))
            {
                DebugUtils.LogError("Can't Find " + name + " on Shared Scene");
            }

            return null;
        }

        allPopups.Add(popup);

        return popup;
    }
    
    /// <summary>
    /// Each registered popup is hidden with a fade time of zero.
    /// </summary>
    private void HideAllPopups(float fFadeTime)
    {
        foreach (BasePopup popup in allPopups)
        {
            popup.HidePopup(0.0f);
        }
    }

    /// <summary>
    /// Goes through Singleton.GuiManager.Messages rather than the local field. It requires the
    /// shared scene to have loaded, since that is where Messages is assigned.
    /// </summary>
    public MessageTextControl ShowSimpleMessageText(string title, Color color, bool AutoHide = true, bool HideOther = false)
    {
        return Singleton.GuiManager.Messages.AddMessage(title, color, AutoHide, HideOther);
    }

    /// <summary>
    /// Same as the overload above, but uses DefTextColor.
    /// </summary>
    public MessageTextControl  ShowSimpleMessageText(string title, bool AutoHide = true, bool HideOther = false)
    {
        return Singleton.GuiManager.Messages.AddMessage(title, DefTextColor, AutoHide, HideOther);
    }

    /////////////////////////////////////////////////////////////////////////////////
    // Main loop methods
    /////////////////////////////////////////////////////////////////////////////////

    public void Update()
    {
    }


    /////////////////////////////////////////////////////////////////////////////////
    // GUI specific methods
    /////////////////////////////////////////////////////////////////////////////////


    public void CalculateDPI()
    {
        // Screen.dpi is only a fallback; the Android metrics below overwrite it on Android.
        deviceDPI = Screen.dpi;

        // These JNI calls assume an Android player; on other platforms they throw, so they are not made.
        if (Application.platform != RuntimePlatform.Android)
        {
            // Off Android, deviceDPI keeps the Screen.dpi value.
            return;
        }
        // Gets the current Android activity through the UnityPlayer Java class, in order to reach
        // the window manager's default display.
        AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaObject obj_DisplayMetrics = new AndroidJavaObject("android.util.DisplayMetrics");
        // getMetrics fills the DisplayMetrics object that is passed in, and its xdpi and ydpi
        // fields are read next.
        obj_Activity.Call<AndroidJavaObject>("getWindowManager").Call<AndroidJavaObject>("getDefaultDisplay").Call("getMetrics", obj_DisplayMetrics);

        // Averages the horizontal and vertical physical DPI. For example, xdpi 420 and ydpi 410
        // give deviceDPI 415.
        deviceDPI = (obj_DisplayMetrics.Get<float>("xdpi") + obj_DisplayMetrics.Get<float>("ydpi")) / 2.0f;
    }
}
