// Content of battleGUIScene, gameModeChooseScene, MatchPrepareScene, KOTHPrepareScene and missionsScene,
// with the carousel cards (hero, map and mission avatars) and the hero animation a centred hero card loads.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the fight HUD, the game-mode menu, the two match-prepare screens and the missions screen,
/// plus the hero, map and mission cards their carousels show and the animated hero rig a centred
/// hero card loads. Register hands each scene and card builder to UnityStub.Engine under its scene
/// name or prefab path. Each scene builder makes a canvas and an input controller with its buttons,
/// then fills the controller's fields with the panels, carousels and selectors it drives. The
/// carousel builders load their card prefab with Resources.Load on the same constant path Register
/// used, so the registered path and the loaded path stay the same string. Every builder ends by
/// activating its root.
/// </summary>
public static class MenuContent
{
    // Card prefabs the selectors' ItemAvatarPrefab fields point at (assets, as a scene's prefab reference is;
    // host-only paths, the game loads none of them by path).
    private const string HERO_AVATAR = "Host/Menus/HeroAvatar";
    private const string MAP_AVATAR = "Host/Menus/MapAvatar";
    private const string MISSION_AVATAR = "Host/Menus/MissionAvatar";

    // Carousel geometry: the view shows one centred card; the padding anchors sit on the centred card's edges.
    private const float VIEW_WIDTH = 1000f;
    private const float CARD_WIDTH = 200f;
    private const float CARD_HEIGHT = 300f;

    public static void Register()
    {
        // Scenes are registered by the name the game opens them with, so each string must match a
        // scene name exactly.
        UnityStub.Engine.RegisterScene("battleGUIScene", BattleGuiScene);
        UnityStub.Engine.RegisterScene("gameModeChooseScene", GameModeChooseScene);
        UnityStub.Engine.RegisterScene("MatchPrepareScene", MatchPrepareScene);
        UnityStub.Engine.RegisterScene("KOTHPrepareScene", KothPrepareScene);
        UnityStub.Engine.RegisterScene("missionsScene", MissionsScene);
        // These three paths are the ones Selector and MissionsScene pass to Resources.Load for
        // ItemAvatarPrefab, so a path changed here must be the same constant there.
        UnityStub.Engine.RegisterPrefab(HERO_AVATAR, HeroAvatar);
        UnityStub.Engine.RegisterPrefab(MAP_AVATAR, MapAvatar);
        UnityStub.Engine.RegisterPrefab(MISSION_AVATAR, MissionAvatar);
        // Every hero id falls back to this one (HeroAvatarControl.Update).
        UnityStub.Engine.RegisterPrefab(DataManager.PathData.PrefabDataUICharacter + "ExampleCharacterPrefab", HeroAnimation);
    }

    // ---- scenes ----

    // The fight's controls and HUD: BattleCommonInputController with its move buttons, and
    // BattleContextUiController with one panel for every TypeOfBattleUi.
    private static void BattleGuiScene()
    {
        // Every control below hangs under this canvas; DeviceScaller is attached before any child
        // is built.
        GameObject canvas = Content.Canvas("BattleGUICanvas");
        canvas.AddComponent<DeviceScaller>();

        // The input controller is a child named after its type; it gets no buttons from
        // Controller, because its button list is put together by hand below.
        BattleCommonInputController input = Controller<BattleCommonInputController>(canvas);
        GameObject go = input.gameObject;
        input.RoundStartTimer = Content.Ui("RoundStartTimer", go, typeof(Text)).GetComponent<Text>();
        input.BottomPanel = Content.Ui("BottomPanel", go);
        input.SinglePlayerControls = Content.Ui("SinglePlayerControls", input.BottomPanel);
        input.SPLeft = Content.Ui("SPLeft", input.SinglePlayerControls);
        input.SPRight = Content.Ui("SPRight", input.SinglePlayerControls);
        input.SPLeftFrames = Frames("SPLeftFrames", input.SPLeft);
        input.SPRightFrames = Frames("SPRightFrames", input.SPRight);
        input.SplitScreenControls = Content.Ui("SplitScreenControls", input.BottomPanel);
        // myButtons comes out in a fixed order: the single-player left and right buttons, the four
        // split-screen buttons, then pause last. That gives seven entries, with pause at index 6.
        List<GameObject> buttons = new List<GameObject>();
        buttons.AddRange(Content.Buttons(input.SPLeft, "Player1MoveLeft"));
        buttons.AddRange(Content.Buttons(input.SPRight, "Player1MoveRight"));
        buttons.AddRange(Content.Buttons(input.SplitScreenControls, "Player1MoveLeft", "Player1MoveRight", "Player2MoveLeft", "Player2MoveRight"));
        // Content.Buttons returns a sequence, so [0] takes its only button, the pause button.
        input.PauseButton = Content.Buttons(go, "ButtonPause")[0];
        buttons.Add(input.PauseButton);
        input.myButtons = buttons.ToArray();

        BattleContextUiController context = Controller<BattleContextUiController>(canvas);
        List<GameObject> shareButtons = new List<GameObject>();
        // One panel per enum value, appended in the enum's declared order, so uiObjects[k] matches
        // the k-th TypeOfBattleUi value.
        foreach (BattleContextUiSingleInstanceController.TypeOfBattleUi type in Enum.GetValues(typeof(BattleContextUiSingleInstanceController.TypeOfBattleUi)))
        {
            // Each panel adds its share button to shareButtons, so the shared list ends with one
            // button per panel, in the same order as uiObjects.
            context.uiObjects.Add(ContextPanel(context.gameObject, type, shareButtons));
        }
        // The context controller's buttons are only the panels' share buttons; it never receives
        // the move or pause buttons.
        context.myButtons = shareButtons.ToArray();
        Content.Activate(canvas);
    }

    private static void GameModeChooseScene()
    {
        GameObject canvas = Content.Canvas("GameModeChooseCanvas");
        // The button names are created in this order, so myButtons[0] is the missions button, [1]
        // the classic button, [2] the KOTH button and [3] return.
        GameModeChooseInputController input = Controller<GameModeChooseInputController>(canvas, "MissionsSelectButton", "ClassicSelectButton", "KOTHSelectButton", "ReturnButton");
        // The area the tutorial's ClickBlocker frames on this screen (TutorialManager): the classic button.
        Content.Ui("TutorialSelectorClassicSelectButton", input.myButtons[1]);
        Content.Activate(canvas);
    }

    private static void MatchPrepareScene()
    {
        GameObject canvas = Content.Canvas("MatchPrepareCanvas");
        // myButtons[0] is FightButton and [1] ReturnButton, which is why the FightButton field
        // reads index 0.
        MatchPrepareInputController input = Controller<MatchPrepareInputController>(canvas, "FightButton", "ReturnButton");
        // Player 1 gets blues and no rotation. Player 2 below gets reds and 180 degrees; the same
        // colour pairs are used for the HUD score colours in ContextPanel.
        input.CharactersSelectorScript = Hero(canvas, "Player1", new Color(0.2f, 0.5f, 1f), new Color(0.1f, 0.2f, 0.5f), 0f);
        input.Characters2SelectorScript = Hero(canvas, "Player2", new Color(1f, 0.3f, 0.2f), new Color(0.5f, 0.1f, 0.1f), 180f);
        input.MapsSelectorScript = Map(canvas);
        // The scroll views are the HorizontalScrollSnap each selector was built on, so controller
        // and selector always refer to the same carousel.
        input.CharactersScrollView = input.CharactersSelectorScript.ScrollSnapViewReference;
        input.Characters2ScrollView = input.Characters2SelectorScript.ScrollSnapViewReference;
        input.MapsScrollView = input.MapsSelectorScript.ScrollSnapViewReference;
        input.FightButton = input.myButtons[0].GetComponent<Button>();
        input.Player2Label = Content.Ui("Player2Label", canvas, typeof(Text)).GetComponent<Text>();
        Content.Activate(canvas);
    }

    private static void KothPrepareScene()
    {
        GameObject canvas = Content.Canvas("KOTHPrepareCanvas");
        // Same layout as MatchPrepareScene but for one player only: no second hero carousel and no
        // Player2Label.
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
        GameObject canvas = Content.Canvas("MissionsCanvas");
        // Button order fixes the indices used below: 0–2 are the tabs, 3 choose, 4 active skip, 5
        // inactive skip and 6 return.
        MissionsInputController input = Controller<MissionsInputController>(canvas, "Tab1Button", "Tab2Button", "Tab3Button",
            "ChooseMissionButton", "SkipMissionActiveButton", "SkipMissionInactiveButton", "ReturnButton");
        // The shown categories are 1.. (category 0 is hidden); the carousel keeps as many cards as the largest.
        int cards = 1;
        List<DataManager.ConfigDataManager.MissionCategory> categories = Singleton.DataManager.ConfigManager.Viewer.GetMissionCategoryList();
        // Index 0 is skipped. For example, categories whose lists hold 2, 4, 6 and 5 missions give
        // cards = max(1, 4, 6, 5) = 6.
        for (int i = 1; i < categories.Count; i++)
        {
            cards = Mathf.Max(cards, categories[i].missionsList.Count);
        }
        // Unlike the daily-missions carousel, this one uses the fixed VIEW_WIDTH rather than the
        // screen width.
        HorizontalScrollSnap snap = Content.Carousel(canvas, "MissionSelector", "Mission", cards, VIEW_WIDTH, CARD_WIDTH, CARD_HEIGHT);
        // A linear 0→1 curve, so the fade grows in direct proportion to the curve input.
        snap.FadeEffectCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        // The selector sits on the carousel's own GameObject, as in Selector.
        MissionSelector selector = snap.gameObject.AddComponent<MissionSelector>();
        selector.ScrollSnapViewReference = snap;
        selector.ItemAvatarPrefab = Resources.Load<GameObject>(MISSION_AVATAR);
        input.MissionSelector = selector;
        input.MissionsScrollView = snap;
        input.PlayMissionButton = input.myButtons[3];
        input.InactivePlayButton = Content.Ui("InactivePlayButton", canvas, typeof(Image), typeof(Button));
        input.SkipMissionActiveButton = input.myButtons[4];
        input.SkipMissionInactiveButton = input.myButtons[5];
        // The three tab arrays line up by index with myButtons 0–2; tab i uses lock sprite i and
        // selected panel i.
        input.TabButtons = new GameObject[3];
        input.TabLockSprites = new Image[3];
        input.SelectedTabPanels = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            input.TabButtons[i] = input.myButtons[i];
            // Names count from 1, so i = 0 gives "Tab1Lock" under the first tab button. The
            // selected panels are children of the canvas, not of the buttons.
            input.TabLockSprites[i] = Content.Ui("Tab" + (i + 1) + "Lock", input.myButtons[i], typeof(Image)).GetComponent<Image>();
            input.SelectedTabPanels[i] = Content.Ui("Tab" + (i + 1) + "SelectedPanel", canvas, typeof(Image));
        }
        Content.Activate(canvas);
    }

    // ---- prefabs ----

    private static GameObject HeroAvatar()
    {
        // Every card is CARD_WIDTH by CARD_HEIGHT, the same size the carousels are built for.
        GameObject root = Content.Card("HeroAvatar", CARD_WIDTH, CARD_HEIGHT, typeof(HeroAvatarControl));
        HeroAvatarControl card = root.GetComponent<HeroAvatarControl>();
        card.HeroBackgroundSprite = Content.Ui("HeroBackgroundSprite", root, typeof(Image));
        card.HeroBackgroundRotatedSprite = Content.Ui("HeroBackgroundRotatedSprite", root, typeof(Image));
        card.HeroHighlightSprite = Content.Ui("HeroHighlightSprite", root, typeof(Image));
        card.ItemAvatarSprite = Content.Ui("ItemAvatarSprite", root, typeof(Image));
        // Only the Transform is kept; this empty node is where the hero animation is placed on a
        // centred card.
        card.HeroAnimationNode = Content.Ui("HeroAnimationNode", root).transform;
        card.HeroName = Content.Ui("HeroName", root, typeof(Text));
        card.Blinks = Content.Ui("Blinks", root);
        // Two identical Blink images go under one Blinks node, so both are shown or hidden
        // together through that node.
        Content.Ui("Blink", card.Blinks, typeof(Image));
        Content.Ui("Blink", card.Blinks, typeof(Image));
        // The blinks start hidden; the card's own code has to turn them on.
        card.Blinks.SetActive(false);
        return Content.Activate(root);
    }

    private static GameObject MapAvatar()
    {
        GameObject root = Content.Card("MapAvatar", CARD_WIDTH, CARD_HEIGHT, typeof(MapAvatarControl));
        MapAvatarControl card = root.GetComponent<MapAvatarControl>();
        card.MapCityBackground = Content.Ui("MapCityBackground", root, typeof(Image)).GetComponent<Image>();
        card.ItemAvatarSprite = Content.Ui("ItemAvatarSprite", root, typeof(Image));
        card.MapGradientSprite = Content.Ui("MapGradientSprite", root, typeof(Image)).GetComponent<Image>();
        card.MapNameLabel = Content.Ui("MapNameLabel", root, typeof(Text)).GetComponent<Text>();
        // Three slots are filled with the paths CityBackground1, CityBackground2 and
        // CityBackground3 under MapAvatarsPath; i + 1 shifts the zero-based index to the numbering
        // in those paths.
        card.CityBackgroundSprites = new Sprite[3];
        for (int i = 0; i < card.CityBackgroundSprites.Length; i++)
        {
            card.CityBackgroundSprites[i] = Resources.Load<Sprite>(DataManager.PathData.MapAvatarsPath + "CityBackground" + (i + 1));
        }
        return Content.Activate(root);
    }

    private static GameObject MissionAvatar()
    {
        GameObject root = Content.Card("MissionAvatar", CARD_WIDTH, CARD_HEIGHT, typeof(MissionAvatarControl));
        MissionAvatarControl card = root.GetComponent<MissionAvatarControl>();
        card.ItemAvatarSprite = Content.Ui("ItemAvatarSprite", root, typeof(Image));
        card.MissionName = Content.Ui("MissionName", root, typeof(Text)).GetComponent<Text>();
        card.MissionObjectiveDesc = Content.Ui("MissionObjectiveDesc", root, typeof(Text)).GetComponent<Text>();
        card.MissionPrize = Content.Ui("MissionPrize", root, typeof(Text)).GetComponent<Text>();
        card.MissionCompleteTickSprite = Content.Ui("MissionCompleteTickSprite", root, typeof(Image)).GetComponent<Image>();
        // Only the GameObject is kept, so the locked overlay is shown or hidden as a whole.
        card.MissionLockedPanel = Content.Ui("MissionLockedPanel", root, typeof(Image));
        return Content.Activate(root);
    }

    // The hero's animated rig on a centred card: a canvas whose rig canvases CharacterGUI sorts.
    private static GameObject HeroAnimation()
    {
        // The root is named after the last segment of the path it is registered under in Register.
        GameObject root = Content.Root("ExampleCharacterPrefab", typeof(RectTransform), typeof(Canvas), typeof(CharacterGUI));
        Content.Ui("Body", root, typeof(Canvas), typeof(RigSpritesValueComponent), typeof(Image));
        // Only Head gets iGlobalOffset = 1; Body keeps the component's default value.
        Content.Ui("Head", root, typeof(Canvas), typeof(RigSpritesValueComponent), typeof(Image)).GetComponent<RigSpritesValueComponent>().iGlobalOffset = 1;
        return Content.Activate(root);
    }

    // ---- parts ----

    private static T Controller<T>(GameObject canvas, params string[] buttons) where T : BaseInputController
    {
        // The controller lives on a child of the canvas named after the controller type, and its
        // buttons are built under that child.
        T controller = Content.Ui(typeof(T).Name, canvas, typeof(T)).GetComponent<T>();
        // Buttons come back in the order of the params array, and the scene builders rely on that
        // order when they index myButtons.
        controller.myButtons = Content.Buttons(controller.gameObject, buttons);
        return controller;
    }

    // The tutorial's blinking frame around a control side.
    private static GameObject Frames(string name, GameObject parent)
    {
        // CanvasGroup, CanvasFader and ResizeBehaviour are attached with the image so the frame
        // can fade and resize; it stays inactive until switched on.
        GameObject frames = Content.Ui(name, parent, typeof(Image), typeof(CanvasGroup), typeof(CanvasFader), typeof(ResizeBehaviour));
        frames.SetActive(false);
        return frames;
    }

    // A hero carousel for one player: HeroSelector over every character, cards tinted in the player's colours.
    private static HeroSelector Hero(GameObject parent, string player, Color main, Color secondary, float rotation)
    {
        // The same HERO_AVATAR card prefab serves both players; the colours and rotation set below
        // are what tell them apart.
        HeroSelector selector = Selector<HeroSelector>(parent, player, ItemSelector.ItemSelectionType.CHARACTERS, "characters", HERO_AVATAR);
        selector.PlayerColorMain = main;
        selector.PlayerColorSecondary = secondary;
        selector.PlayerAvatarRotation = rotation;
        return selector;
    }

    private static ItemSelector Map(GameObject parent)
    {
        return Selector<ItemSelector>(parent, "Map", ItemSelector.ItemSelectionType.MAPS, "maps", MAP_AVATAR);
    }

    // The selector lists every item of its category plus "random".
    private static T Selector<T>(GameObject parent, string name, ItemSelector.ItemSelectionType type, string category, string card) where T : ItemSelector
    {
        // One extra card for "random": a category of 5 items gives a carousel of 6 cards.
        int cards = Singleton.DataManager.ConfigManager.Viewer.GetItemListFromCategoryByName(category).Count + 1;
        // The carousel object is called name + "Selector" (e.g. "Player1Selector", "MapSelector"),
        // and the plain name is passed on to Content.Carousel.
        HorizontalScrollSnap snap = Content.Carousel(parent, name + "Selector", name, cards, VIEW_WIDTH, CARD_WIDTH, CARD_HEIGHT);
        snap.FadeEffectCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        T selector = snap.gameObject.AddComponent<T>();
        selector.SelectorType = type;
        selector.ScrollSnapViewReference = snap;
        // The card path has to be one Register gave to RegisterPrefab; HERO_AVATAR and MAP_AVATAR
        // are the two used here.
        selector.ItemAvatarPrefab = Resources.Load<GameObject>(card);
        return selector;
    }

    // One HUD panel: timer, both scores, kill and objective counters, both faces, and the round-win banner
    // whose share button is one of BattleContextUiController's buttons.
    private static BattleContextUiSingleInstanceController ContextPanel(GameObject parent, BattleContextUiSingleInstanceController.TypeOfBattleUi type, List<GameObject> shareButtons)
    {
        // Panels are named after the enum value, e.g. "Panel_" + type, so each battle UI type gets
        // its own distinctly named child.
        GameObject go = Content.Ui("Panel_" + type, parent, typeof(BattleContextUiSingleInstanceController));
        BattleContextUiSingleInstanceController panel = go.GetComponent<BattleContextUiSingleInstanceController>();
        panel.BattleUI = type;
        BattleTimeSetter timer = Content.Ui("Timer", go, typeof(BattleTimeSetter)).GetComponent<BattleTimeSetter>();
        timer.TimeText = Content.Ui("TimeText", timer.gameObject, typeof(Text)).GetComponent<Text>();
        // These fields are set by their string names, so renaming a field on the panel type would
        // not be caught by the compiler.
        Content.SetField(panel, "Timer", timer);
        Content.SetField(panel, "PlayerOneScore", Score(go, "PlayerOneScore"));
        Content.SetField(panel, "PlayerTwoScore", Score(go, "PlayerTwoScore"));
        Content.SetField(panel, "KillCounter", Content.Ui("KillCounter", go, typeof(Text)).GetComponent<Text>());
        Content.SetField(panel, "ObjectiveCounter", Content.Ui("ObjectiveCounter", go, typeof(Text)).GetComponent<Text>());
        Content.SetField(panel, "ObjectiveTarget", Content.Ui("ObjectiveTarget", go, typeof(Text)).GetComponent<Text>());
        Content.SetField(panel, "PlayerOneFace", Content.Ui("PlayerOneFace", go, typeof(Image)).GetComponent<Image>());
        Content.SetField(panel, "PlayerTwoFace", Content.Ui("PlayerTwoFace", go, typeof(Image)).GetComponent<Image>());
        // The same blue and red pairs the hero carousels use in MatchPrepareScene, so the HUD
        // scores match the players' card colours.
        Content.SetField(panel, "PlayerOneScoreColor", new Color(0.2f, 0.5f, 1f));
        Content.SetField(panel, "PlayerOneScoreShadowColor", new Color(0.1f, 0.2f, 0.5f));
        Content.SetField(panel, "PlayerTwoScoreColor", new Color(1f, 0.3f, 0.2f));
        Content.SetField(panel, "PlayerTwoScoreShadowColor", new Color(0.5f, 0.1f, 0.1f));

        GameObject win = Content.Ui("PlayerWinPanel", go, typeof(EndRoundPlanelControl));
        EndRoundPlanelControl banner = win.GetComponent<EndRoundPlanelControl>();
        banner.EndRoundInfoLabel = Content.Ui("EndRoundInfoLabel", win, typeof(Text), typeof(Shadow)).GetComponent<Text>();
        // The banner's share button is built as a one-element button list under the banner; the
        // same object is then added to the shared list.
        banner.EveryplayButton = Content.Buttons(win, "EveryPlayButton")[0];
        // A linear 0→1 slide curve, so the banner moves at a steady rate.
        banner.slideCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        shareButtons.Add(banner.EveryplayButton);
        // The banner is assigned to the panel only after its label, button and curve are set.
        Content.SetField(panel, "PlayerWinPanel", win);
        return panel;
    }

    private static GameObject Score(GameObject parent, string name)
    {
        // Each score is a BattleScoreControl with a child ScoreText; both score objects share this
        // shape.
        GameObject go = Content.Ui(name, parent, typeof(BattleScoreControl));
        go.GetComponent<BattleScoreControl>().ScoreText = Content.Ui("ScoreText", go, typeof(Text)).GetComponent<Text>();
        return go;
    }
}
