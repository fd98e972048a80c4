// The content of each scene and prefab the game loads, the plainest that its code needs.
using System;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    public static void Register()
    {
        UnityStub.Engine.RegisterScene("startScene", StartScene);
        UnityStub.Engine.RegisterScene("initScene", InitScene);
        UnityStub.Engine.RegisterScene("sharedScene", SharedScene);
    }

    // The splash: StartScene with its splash canvas (CanvasFader, CanvasGroup), loading bar and animation.
    private static void StartScene()
    {
        GameObject canvas = Content.Root("Canvas", typeof(RectTransform), typeof(Canvas));
        GameObject splash = Content.Make("splashCanvas", canvas, typeof(RectTransform), typeof(CanvasGroup), typeof(CanvasFader));
        splash.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
        StartScene start = Content.Make("StartScene", canvas, typeof(StartScene)).GetComponent<StartScene>();
        start.splashCanvas = splash;
        start.loadingBar = Content.Make("loadingBar", splash, typeof(RectTransform), typeof(Image));
        start.Animation = Content.Make("Animation", splash, typeof(RectTransform));
        Content.Activate(canvas);
    }

    // The services: Singleton, and the starter beside it.
    private static void InitScene()
    {
        Content.Activate(Content.Root("Singleton", typeof(Singleton), typeof(GameStarter)));
    }

    // Never unloaded: the curtain, SharedScene, the particle container and every popup GuiManager looks up.
    private static void SharedScene()
    {
        GameObject canvas = Content.Root("SharedCanvas", typeof(RectTransform), typeof(Canvas));
        Content.Make("Curtain", canvas, typeof(RectTransform), typeof(BaseCurtainControl));
        Content.Make("SharedScene", canvas, typeof(SharedScene));
        foreach (Type popup in new[] { typeof(PausePopup), typeof(NotEnoughLikesPopup), typeof(CollectionViewPopup),
            typeof(MissionCategoryUnlockPopup), typeof(SkipMissionConfirmPopup), typeof(InfoPopup), typeof(RewardPopup),
            typeof(RewardDailyMissionPopup), typeof(SummaryPopup), typeof(SettingsPopup), typeof(RateUsPopup),
            typeof(ClickBlocker), typeof(DebugPopup) })
        {
            Content.Make(popup.Name, canvas, typeof(RectTransform), typeof(CanvasGroup), typeof(CanvasFader), popup);
        }
        Content.Make("MessageManager", canvas, typeof(RectTransform), typeof(MessageManager));
        Content.Activate(canvas);
    }
}
