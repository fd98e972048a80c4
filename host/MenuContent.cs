// Content of battleGUIScene, gameModeChooseScene, MatchPrepareScene, KOTHPrepareScene and missionsScene,
// with the carousel cards (hero, map and mission avatars) and the hero animation a centred hero card loads.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class MenuContent
{
    // Card prefabs the selectors' ItemAvatarPrefab fields point at (assets, as a scene's prefab reference is;
    // host-only paths, the game loads none of them by path).
    private const string HeroAvatarPath = "Host/Menus/HeroAvatar";
    private const string MapAvatarPath = "Host/Menus/MapAvatar";
    private const string MissionAvatarPath = "Host/Menus/MissionAvatar";

    // Carousel geometry: the view shows one centred card; the padding anchors sit on the centred card's edges.
    private const float ViewWidth = 1000f;
    private const float CardWidth = 200f;
    private const float CardHeight = 300f;

    public static void Register()
    {
        UnityStub.Engine.RegisterScene("battleGUIScene", BattleGuiScene);
        UnityStub.Engine.RegisterScene("gameModeChooseScene", GameModeChooseScene);
        UnityStub.Engine.RegisterScene("MatchPrepareScene", MatchPrepareScene);
        UnityStub.Engine.RegisterScene("KOTHPrepareScene", KothPrepareScene);
        UnityStub.Engine.RegisterScene("missionsScene", MissionsScene);
        UnityStub.Engine.RegisterPrefab(HeroAvatarPath, HeroAvatar);
        UnityStub.Engine.RegisterPrefab(MapAvatarPath, MapAvatar);
        UnityStub.Engine.RegisterPrefab(MissionAvatarPath, MissionAvatar);
        // Every hero id falls back to this one (HeroAvatarControl.Update).
        UnityStub.Engine.RegisterPrefab(DataManager.PathData.PrefabDataUICharacter + "ExampleCharacterPrefab", HeroAnimation);
    }

    // ---- scenes ----

    // The fight's controls and HUD: BattleCommonInputController with its move buttons, and
    // BattleContextUiController with one panel for every TypeOfBattleUi.
    private static void BattleGuiScene()
    {
        GameObject canvas = Canvas("BattleGUICanvas");
        canvas.AddComponent<DeviceScaller>();

        BattleCommonInputController input = Controller<BattleCommonInputController>(canvas);
        GameObject go = input.gameObject;
        input.RoundStartTimer = Ui("RoundStartTimer", go, typeof(Text)).GetComponent<Text>();
        input.BottomPanel = Ui("BottomPanel", go);
        input.SinglePlayerControls = Ui("SinglePlayerControls", input.BottomPanel);
        input.SPLeft = Ui("SPLeft", input.SinglePlayerControls);
        input.SPRight = Ui("SPRight", input.SinglePlayerControls);
        input.SPLeftFrames = Frames("SPLeftFrames", input.SPLeft);
        input.SPRightFrames = Frames("SPRightFrames", input.SPRight);
        input.SplitScreenControls = Ui("SplitScreenControls", input.BottomPanel);
        List<GameObject> buttons = new List<GameObject>();
        buttons.AddRange(Content.Buttons(input.SPLeft, "Player1MoveLeft"));
        buttons.AddRange(Content.Buttons(input.SPRight, "Player1MoveRight"));
        buttons.AddRange(Content.Buttons(input.SplitScreenControls, "Player1MoveLeft", "Player1MoveRight", "Player2MoveLeft", "Player2MoveRight"));
        input.PauseButton = Content.Buttons(go, "ButtonPause")[0];
        buttons.Add(input.PauseButton);
        input.myButtons = buttons.ToArray();

        BattleContextUiController context = Controller<BattleContextUiController>(canvas);
        List<GameObject> shareButtons = new List<GameObject>();
        foreach (BattleContextUiSingleInstanceController.TypeOfBattleUi type in Enum.GetValues(typeof(BattleContextUiSingleInstanceController.TypeOfBattleUi)))
        {
            context.uiObjects.Add(ContextPanel(context.gameObject, type, shareButtons));
        }
        context.myButtons = shareButtons.ToArray();
        Content.Activate(canvas);
    }

    private static void GameModeChooseScene()
    {
        GameObject canvas = Canvas("GameModeChooseCanvas");
        GameModeChooseInputController input = Controller<GameModeChooseInputController>(canvas, "MissionsSelectButton", "ClassicSelectButton", "KOTHSelectButton", "ReturnButton");
        // The area the tutorial's ClickBlocker frames on this screen (TutorialManager): the classic button.
        Ui("TutorialSelectorClassicSelectButton", input.myButtons[1]);
        Content.Activate(canvas);
    }

    private static void MatchPrepareScene()
    {
        GameObject canvas = Canvas("MatchPrepareCanvas");
        MatchPrepareInputController input = Controller<MatchPrepareInputController>(canvas, "FightButton", "ReturnButton");
        input.CharactersSelectorScript = Hero(canvas, "Player1", new Color(0.2f, 0.5f, 1f), new Color(0.1f, 0.2f, 0.5f), 0f);
        input.Characters2SelectorScript = Hero(canvas, "Player2", new Color(1f, 0.3f, 0.2f), new Color(0.5f, 0.1f, 0.1f), 180f);
        input.MapsSelectorScript = Map(canvas);
        input.CharactersScrollView = input.CharactersSelectorScript.ScrollSnapViewReference;
        input.Characters2ScrollView = input.Characters2SelectorScript.ScrollSnapViewReference;
        input.MapsScrollView = input.MapsSelectorScript.ScrollSnapViewReference;
        input.FightButton = input.myButtons[0].GetComponent<Button>();
        input.Player2Label = Ui("Player2Label", canvas, typeof(Text)).GetComponent<Text>();
        Content.Activate(canvas);
    }

    private static void KothPrepareScene()
    {
        GameObject canvas = Canvas("KOTHPrepareCanvas");
        KOTHInputController input = Controller<KOTHInputController>(canvas, "FightButton", "ReturnButton");
        input.CharactersSelectorScript = Hero(canvas, "Player1", new Color(0.2f, 0.5f, 1f), new Color(0.1f, 0.2f, 0.5f), 0f);
        input.MapsSelectorScript = Map(canvas);
        input.CharactersScrollView = input.CharactersSelectorScript.ScrollSnapViewReference;
        input.MapsScrollView = input.MapsSelectorScript.ScrollSnapViewReference;
        input.FightButton = input.myButtons[0].GetComponent<Button>();
        Content.Activate(canvas);
    }

    private static void MissionsScene()
    {
        GameObject canvas = Canvas("MissionsCanvas");
        MissionsInputController input = Controller<MissionsInputController>(canvas, "Tab1Button", "Tab2Button", "Tab3Button",
            "ChooseMissionButton", "SkipMissionActiveButton", "SkipMissionInactiveButton", "ReturnButton");
        // The shown categories are 1.. (category 0 is hidden); the carousel keeps as many cards as the largest.
        int cards = 1;
        List<DataManager.ConfigDataManager.MissionCategory> categories = Singleton.DataManager.ConfigManager.Viewer.GetMissionCategoryList();
        for (int i = 1; i < categories.Count; i++)
        {
            cards = Mathf.Max(cards, categories[i].missionsList.Count);
        }
        HorizontalScrollSnap snap = Carousel(canvas, "Mission", cards);
        MissionSelector selector = snap.gameObject.AddComponent<MissionSelector>();
        selector.ScrollSnapViewReference = snap;
        selector.ItemAvatarPrefab = Resources.Load<GameObject>(MissionAvatarPath);
        input.MissionSelector = selector;
        input.MissionsScrollView = snap;
        input.PlayMissionButton = input.myButtons[3];
        input.InactivePlayButton = Ui("InactivePlayButton", canvas, typeof(Image), typeof(Button));
        input.SkipMissionActiveButton = input.myButtons[4];
        input.SkipMissionInactiveButton = input.myButtons[5];
        input.TabButtons = new GameObject[3];
        input.TabLockSprites = new Image[3];
        input.SelectedTabPanels = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            input.TabButtons[i] = input.myButtons[i];
            input.TabLockSprites[i] = Ui("Tab" + (i + 1) + "Lock", input.myButtons[i], typeof(Image)).GetComponent<Image>();
            input.SelectedTabPanels[i] = Ui("Tab" + (i + 1) + "SelectedPanel", canvas, typeof(Image));
        }
        Content.Activate(canvas);
    }

    // ---- prefabs ----

    private static GameObject HeroAvatar()
    {
        GameObject root = Card("HeroAvatar", typeof(HeroAvatarControl));
        HeroAvatarControl card = root.GetComponent<HeroAvatarControl>();
        card.HeroBackgroundSprite = Ui("HeroBackgroundSprite", root, typeof(Image));
        card.HeroBackgroundRotatedSprite = Ui("HeroBackgroundRotatedSprite", root, typeof(Image));
        card.HeroHighlightSprite = Ui("HeroHighlightSprite", root, typeof(Image));
        card.ItemAvatarSprite = Ui("ItemAvatarSprite", root, typeof(Image));
        card.HeroAnimationNode = Ui("HeroAnimationNode", root).transform;
        card.HeroName = Ui("HeroName", root, typeof(Text));
        card.Blinks = Ui("Blinks", root);
        Ui("Blink", card.Blinks, typeof(Image));
        Ui("Blink", card.Blinks, typeof(Image));
        card.Blinks.SetActive(false);
        return Content.Activate(root);
    }

    private static GameObject MapAvatar()
    {
        GameObject root = Card("MapAvatar", typeof(MapAvatarControl));
        MapAvatarControl card = root.GetComponent<MapAvatarControl>();
        card.MapCityBackground = Ui("MapCityBackground", root, typeof(Image)).GetComponent<Image>();
        card.ItemAvatarSprite = Ui("ItemAvatarSprite", root, typeof(Image));
        card.MapGradientSprite = Ui("MapGradientSprite", root, typeof(Image)).GetComponent<Image>();
        card.MapNameLabel = Ui("MapNameLabel", root, typeof(Text)).GetComponent<Text>();
        card.CityBackgroundSprites = new Sprite[3];
        for (int i = 0; i < card.CityBackgroundSprites.Length; i++)
        {
            card.CityBackgroundSprites[i] = Resources.Load<Sprite>(DataManager.PathData.MapAvatarsPath + "CityBackground" + (i + 1));
        }
        return Content.Activate(root);
    }

    private static GameObject MissionAvatar()
    {
        GameObject root = Card("MissionAvatar", typeof(MissionAvatarControl));
        MissionAvatarControl card = root.GetComponent<MissionAvatarControl>();
        card.ItemAvatarSprite = Ui("ItemAvatarSprite", root, typeof(Image));
        card.MissionName = Ui("MissionName", root, typeof(Text)).GetComponent<Text>();
        card.MissionObjectiveDesc = Ui("MissionObjectiveDesc", root, typeof(Text)).GetComponent<Text>();
        card.MissionPrize = Ui("MissionPrize", root, typeof(Text)).GetComponent<Text>();
        card.MissionCompleteTickSprite = Ui("MissionCompleteTickSprite", root, typeof(Image)).GetComponent<Image>();
        card.MissionLockedPanel = Ui("MissionLockedPanel", root, typeof(Image));
        return Content.Activate(root);
    }

    // The hero's animated rig on a centred card: a canvas whose rig canvases CharacterGUI sorts.
    private static GameObject HeroAnimation()
    {
        GameObject root = Content.Root("ExampleCharacterPrefab", typeof(RectTransform), typeof(Canvas), typeof(CharacterGUI));
        Ui("Body", root, typeof(Canvas), typeof(RigSpritesValueComponent), typeof(Image));
        Ui("Head", root, typeof(Canvas), typeof(RigSpritesValueComponent), typeof(Image)).GetComponent<RigSpritesValueComponent>().iGlobalOffset = 1;
        return Content.Activate(root);
    }

    // ---- parts ----

    private static GameObject Canvas(string name)
    {
        GameObject canvas = Content.Root(name, typeof(RectTransform), typeof(Canvas));
        canvas.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
        return canvas;
    }

    private static GameObject Ui(string name, GameObject parent, params Type[] components)
    {
        GameObject go = Content.Make(name, parent, typeof(RectTransform));
        foreach (Type type in components)
        {
            go.AddComponent(type);
        }
        return go;
    }

    private static T Controller<T>(GameObject canvas, params string[] buttons) where T : BaseInputController
    {
        T controller = Ui(typeof(T).Name, canvas, typeof(T)).GetComponent<T>();
        controller.myButtons = Content.Buttons(controller.gameObject, buttons);
        return controller;
    }

    // A carousel card's root, one card wide.
    private static GameObject Card(string name, Type control)
    {
        GameObject root = Content.Root(name, typeof(RectTransform), control);
        root.GetComponent<RectTransform>().sizeDelta = new Vector2(CardWidth, CardHeight);
        return root;
    }

    // The tutorial's blinking frame around a control side.
    private static GameObject Frames(string name, GameObject parent)
    {
        GameObject frames = Ui(name, parent, typeof(Image), typeof(CanvasGroup), typeof(CanvasFader), typeof(ResizeBehaviour));
        frames.SetActive(false);
        return frames;
    }

    // A HorizontalScrollSnap over a ScrollRect whose content lays out `cards` cards, with its four anchors
    // and its next/previous buttons (named <name>NextButton / <name>PrevButton). The content is as wide as
    // its cards and padding, as a content size fitter would make it.
    private static HorizontalScrollSnap Carousel(GameObject parent, string name, int cards)
    {
        GameObject view = Ui(name + "Selector", parent, typeof(ScrollRect));
        view.GetComponent<RectTransform>().sizeDelta = new Vector2(ViewWidth, CardHeight);
        GameObject content = Ui("Content", view, typeof(HorizontalLayoutGroup));
        content.GetComponent<RectTransform>().sizeDelta = new Vector2(ViewWidth - CardWidth + cards * CardWidth, CardHeight);
        view.GetComponent<ScrollRect>().content = content.GetComponent<RectTransform>();
        HorizontalScrollSnap snap = view.AddComponent<HorizontalScrollSnap>();
        snap.AnchorNodeLeft = Anchor(view, "AnchorNodeLeft", -ViewWidth / 2f);
        snap.AnchorPaddingNodeLeft = Anchor(view, "AnchorPaddingNodeLeft", -CardWidth / 2f);
        snap.AnchorPaddingNodeRight = Anchor(view, "AnchorPaddingNodeRight", CardWidth / 2f);
        snap.AnchorNodeRight = Anchor(view, "AnchorNodeRight", ViewWidth / 2f);
        snap.NextButton = Ui(name + "NextButton", view, typeof(Image), typeof(Button));
        snap.PrevButton = Ui(name + "PrevButton", view, typeof(Image), typeof(Button));
        snap.FadeEffectCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        return snap;
    }

    private static RectTransform Anchor(GameObject view, string name, float x)
    {
        RectTransform anchor = Ui(name, view).GetComponent<RectTransform>();
        anchor.localPosition = new Vector3(x, 0f, 0f);
        return anchor;
    }

    // A hero carousel for one player: HeroSelector over every character, cards tinted in the player's colours.
    private static HeroSelector Hero(GameObject parent, string player, Color main, Color secondary, float rotation)
    {
        HeroSelector selector = Selector<HeroSelector>(parent, player, ItemSelector.ItemSelectionType.CHARACTERS, "characters", HeroAvatarPath);
        selector.PlayerColorMain = main;
        selector.PlayerColorSecondary = secondary;
        selector.PlayerAvatarRotation = rotation;
        return selector;
    }

    private static ItemSelector Map(GameObject parent)
    {
        return Selector<ItemSelector>(parent, "Map", ItemSelector.ItemSelectionType.MAPS, "maps", MapAvatarPath);
    }

    // The selector lists every item of its category plus "random".
    private static T Selector<T>(GameObject parent, string name, ItemSelector.ItemSelectionType type, string category, string card) where T : ItemSelector
    {
        int cards = Singleton.DataManager.ConfigManager.Viewer.GetItemListFromCategoryByName(category).Count + 1;
        HorizontalScrollSnap snap = Carousel(parent, name, cards);
        T selector = snap.gameObject.AddComponent<T>();
        selector.SelectorType = type;
        selector.ScrollSnapViewReference = snap;
        selector.ItemAvatarPrefab = Resources.Load<GameObject>(card);
        return selector;
    }

    // One HUD panel: timer, both scores, kill and objective counters, both faces, and the round-win banner
    // whose share button is one of BattleContextUiController's buttons.
    private static BattleContextUiSingleInstanceController ContextPanel(GameObject parent, BattleContextUiSingleInstanceController.TypeOfBattleUi type, List<GameObject> shareButtons)
    {
        GameObject go = Ui("Panel_" + type, parent, typeof(BattleContextUiSingleInstanceController));
        BattleContextUiSingleInstanceController panel = go.GetComponent<BattleContextUiSingleInstanceController>();
        panel.BattleUI = type;
        BattleTimeSetter timer = Ui("Timer", go, typeof(BattleTimeSetter)).GetComponent<BattleTimeSetter>();
        timer.TimeText = Ui("TimeText", timer.gameObject, typeof(Text)).GetComponent<Text>();
        Set(panel, "Timer", timer);
        Set(panel, "PlayerOneScore", Score(go, "PlayerOneScore"));
        Set(panel, "PlayerTwoScore", Score(go, "PlayerTwoScore"));
        Set(panel, "KillCounter", Ui("KillCounter", go, typeof(Text)).GetComponent<Text>());
        Set(panel, "ObjectiveCounter", Ui("ObjectiveCounter", go, typeof(Text)).GetComponent<Text>());
        Set(panel, "ObjectiveTarget", Ui("ObjectiveTarget", go, typeof(Text)).GetComponent<Text>());
        Set(panel, "PlayerOneFace", Ui("PlayerOneFace", go, typeof(Image)).GetComponent<Image>());
        Set(panel, "PlayerTwoFace", Ui("PlayerTwoFace", go, typeof(Image)).GetComponent<Image>());
        Set(panel, "PlayerOneScoreColor", new Color(0.2f, 0.5f, 1f));
        Set(panel, "PlayerOneScoreShadowColor", new Color(0.1f, 0.2f, 0.5f));
        Set(panel, "PlayerTwoScoreColor", new Color(1f, 0.3f, 0.2f));
        Set(panel, "PlayerTwoScoreShadowColor", new Color(0.5f, 0.1f, 0.1f));

        GameObject win = Ui("PlayerWinPanel", go, typeof(EndRoundPlanelControl));
        EndRoundPlanelControl banner = win.GetComponent<EndRoundPlanelControl>();
        banner.EndRoundInfoLabel = Ui("EndRoundInfoLabel", win, typeof(Text), typeof(Shadow)).GetComponent<Text>();
        banner.EveryplayButton = Content.Buttons(win, "EveryPlayButton")[0];
        banner.slideCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        shareButtons.Add(banner.EveryplayButton);
        Set(panel, "PlayerWinPanel", win);
        return panel;
    }

    private static GameObject Score(GameObject parent, string name)
    {
        GameObject go = Ui(name, parent, typeof(BattleScoreControl));
        go.GetComponent<BattleScoreControl>().ScoreText = Ui("ScoreText", go, typeof(Text)).GetComponent<Text>();
        return go;
    }

    // Sets a serialized field the component keeps protected, as the editor does.
    private static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }
}
