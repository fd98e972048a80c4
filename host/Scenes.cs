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
        SharedContent.Register();
        WorldContent.Register();
        MenuContent.Register();
        ScreenContent.Register();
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
}
