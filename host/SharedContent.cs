// Content of sharedScene (never unloaded) and of the UI prefabs the game loads by path.
using System;
using UnityEngine;
using UnityEngine.UI;

public static class SharedContent
{
    public static void Register()
    {
        UnityStub.Engine.RegisterScene("sharedScene", SharedScene);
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
