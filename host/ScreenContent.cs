// Content of dailyMissionsScene, lotteryScene, collectionScene, shopScene and tutorialKnowHow.
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the daily-missions, lottery, collection, shop and tutorial screens, and registers the
/// card prefabs those screens load by path under PREFABS. Most screens go through ScreenRoot, which
/// puts the input controller on the root canvas itself and builds its buttons in a fixed order that
/// later myButtons indices depend on. The carousel screens pair a HorizontalScrollSnap with a
/// selector that loads its card prefab from a path registered here, while the lottery reel and the
/// collection grid build their rows and slots by hand. Controls the game shows only in certain
/// states start inactive. The tutorial screen is a world scene, not a canvas: an arena with a
/// trigger and a two-wing gate placed above it.
/// </summary>
public static class ScreenContent
{
    // Width and height of a carousel card; the lottery reel's cards are narrower.
    private const float CARD = 400f;
    /// <summary>
    /// Reel cards are REEL_CARD wide and CARD tall; other cards are CARD by CARD, i.e. square.
    /// </summary>
    private const float REEL_CARD = 300f;
    private const string PREFABS = "Host/Screens/";
    // The game draws three daily missions a day (ProfileDataManager.MAX_DAILY_MISSIONS).
    private const int DAILY_CARDS = 3;

    public static void Register()
    {
        UnityStub.Engine.RegisterScene("dailyMissionsScene", DailyMissionsScene);
        UnityStub.Engine.RegisterScene("lotteryScene", LotteryScene);
        UnityStub.Engine.RegisterScene("collectionScene", CollectionScene);
        UnityStub.Engine.RegisterScene("shopScene", ShopScene);
        UnityStub.Engine.RegisterScene("tutorialKnowHow", TutorialScene);
        // The daily-mission card is only a sized Image plus its control, with no child elements.
        UnityStub.Engine.RegisterPrefab(PREFABS + "DailyMissionAvatar", () => Content.Prefab(Content.Card("DailyMissionAvatar", CARD, CARD, typeof(Image), typeof(DailyMissionAvatarControl))));
        UnityStub.Engine.RegisterPrefab(PREFABS + "PurchaseAvatar", PurchaseAvatar);
        UnityStub.Engine.RegisterPrefab(PREFABS + "LotteryItem", LotteryItem);
        // An empty object with no parent and no components, used as the tutorial's helperTrail
        // prefab.
        UnityStub.Engine.RegisterPrefab(PREFABS + "HelperTrail", () => Content.Prefab(Content.Make("HelperTrail", null)));
    }

    // ---- dailyMissionsScene: the mission carousel, play / inactive play, the countdown ----
    private static void DailyMissionsScene()
    {
        GameObject canvas;
        // Button order: myButtons[0] is ChooseMissionButton, [1] ReturnButton.
        DailyMissionsInputController controller = ScreenRoot<DailyMissionsInputController>(out canvas, "ChooseMissionButton", "ReturnButton");
        // The view is the width of the screen and holds exactly DAILY_CARDS cards, whatever the
        // mission data contains.
        HorizontalScrollSnap snap = Content.Carousel(canvas, "MissionsScrollView", "", DAILY_CARDS, Screen.width, CARD, CARD);
        // Unlike the MenuContent selectors, this selector is on its own GameObject, not on the
        // carousel's, and is linked to it by reference.
        DailyMissionSelector selector = Content.Make("MissionSelector", canvas, typeof(DailyMissionSelector)).GetComponent<DailyMissionSelector>();
        selector.ScrollSnapViewReference = snap;
        selector.ItemAvatarPrefab = Resources.Load<GameObject>(PREFABS + "DailyMissionAvatar");
        controller.MissionSelector = selector;
        controller.MissionsScrollView = snap;
        controller.PlayMissionButton = controller.myButtons[0];
        controller.InactivePlayButton = Content.Make("InactivePlayButton", canvas, typeof(RectTransform), typeof(Image));
        // The inactive play button and the countdown node start hidden, and the countdown text is
        // built before its node is hidden.
        controller.InactivePlayButton.SetActive(false);
        controller.ComeBackNode = Content.Make("ComeBackNode", canvas, typeof(RectTransform));
        controller.ComeBackTimerText = Content.Make("ComeBackTimerText", controller.ComeBackNode, typeof(RectTransform), typeof(Text)).GetComponent<Text>();
        controller.ComeBackNode.SetActive(false);
        Content.Activate(canvas);
    }

    // ---- lotteryScene: the reel (ScrollRect, content row, seven cards from the card prefab), spin info, mask ----
    private static void LotteryScene()
    {
        GameObject canvas;
        LotteryInputController controller = ScreenRoot<LotteryInputController>(out canvas, "MaskButton", "ReturnButton");
        Content.Counters(canvas);
        controller.Canvas = canvas;
        // myButtons[0] is MaskButton and [1] ReturnButton. The mask is stretched to the full
        // screen and starts hidden, so it blocks input only while it is active.
        controller.InputMask = controller.myButtons[0];
        controller.InputMask.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
        controller.InputMask.SetActive(false);
        controller.backButton = controller.myButtons[1];

        // LotteryPanel: what the tutorial points at on its lottery step.
        GameObject panel = Content.Make("LotteryPanel", canvas, typeof(RectTransform));
        // The panel and the reel both span the screen width and one card height.
        panel.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, CARD);
        GameObject reel = Content.Make("LotteryScrollBar", panel, typeof(RectTransform), typeof(ScrollRect), typeof(LotteryScrollBar));
        reel.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, CARD);
        GameObject row = Content.Make("Content", reel, typeof(RectTransform), typeof(HorizontalLayoutGroup));
        // The row is wide enough for seven reel cards side by side: 7 × 300 = 2100 by 400.
        row.GetComponent<RectTransform>().sizeDelta = new Vector2(7 * REEL_CARD, CARD);
        // The ScrollRect scrolls this row, and LotteryScrollBar gets the same row as
        // scrollbarContent, so both work on one object.
        reel.GetComponent<ScrollRect>().content = row.GetComponent<RectTransform>();
        LotteryScrollBar bar = reel.GetComponent<LotteryScrollBar>();
        bar.scrollbarContent = row;
        bar.lotteryItemRef = Resources.Load<GameObject>(PREFABS + "LotteryItem");
        // The win frame and blink are children of the reel, not of the row, so they stay put while
        // the row scrolls.
        bar.winFrame = Content.Make("WinFrame", reel, typeof(RectTransform), typeof(Image));
        bar.blink = Content.Make("Blink", reel, typeof(RectTransform), typeof(BlinkUI));
        controller.LotteryScrollBarObject = reel;

        GameObject spin = Content.Make("SpinInfoControl", canvas, typeof(RectTransform));
        GameObject cost = Content.Make("CostForSpinContainer", spin, typeof(RectTransform));
        Content.Make("CostValueText", cost, typeof(RectTransform), typeof(Text));
        // The paid-cost container and the free-spin container both live under SpinInfoControl; the
        // free one carries fixed text.
        Content.Make("CostForFreeSpinContainer", spin, typeof(RectTransform), typeof(Text)).GetComponent<Text>().text = "FREE SPIN";
        // The inner Make builds FreeSpinInfo, and "Time" is created as its child.
        Content.Make("Time", Content.Make("FreeSpinInfo", spin, typeof(RectTransform)), typeof(RectTransform), typeof(Text));
        controller.SpinInfoControl = spin;
        controller.SwipeErrorInfoControl = Content.Make("SwipeErrorInfoControl", canvas, typeof(RectTransform), typeof(Text));
        controller.SwipeErrorInfoControl.GetComponent<Text>().text = "SWIPE FASTER!";
        controller.SwipeErrorInfoControl.SetActive(false);
        // Both info controls the controller switches between: the spin info, and the swipe error
        // that starts hidden.
        controller.InfoControls = new[] { spin, controller.SwipeErrorInfoControl };
        Content.Activate(canvas);
    }

    // A reel card: name, picture with its back plate, background, stripe and glow, and the map back plates.
    private static GameObject LotteryItem()
    {
        GameObject card = Content.Make("LotteryItem", null, typeof(RectTransform), typeof(LotteryItem));
        // Reel cards are REEL_CARD wide, which is what the seven-card row width in LotteryScene
        // assumes.
        card.GetComponent<RectTransform>().sizeDelta = new Vector2(REEL_CARD, CARD);
        LotteryItem item = card.GetComponent<LotteryItem>();
        item.itemBackground = Content.Make("itemBackground", card, typeof(RectTransform), typeof(Image));
        item.itemImageBack = Content.Make("itemImageBack", card, typeof(RectTransform), typeof(Image));
        item.itemImage = Content.Make("itemImage", card, typeof(RectTransform), typeof(Image));
        item.itemName = Content.Make("itemName", card, typeof(RectTransform), typeof(Text));
        item.bottomStripe = Content.Make("bottomStripe", card, typeof(RectTransform), typeof(Image));
        item.bottomGlow = Content.Make("bottomGlow", card, typeof(RectTransform), typeof(Image));
        // Two map back plates, loaded from UI/ by Sprites.
        item.backgroundItemSprites = Sprites("lotteryCityBack1", "lotteryCityBack2");
        return Content.Prefab(card);
    }

    // ---- collectionScene: hero and arena tabs, paging, eight hero and eight map slots ----
    private static void CollectionScene()
    {
        GameObject canvas;
        CollectionsInputController controller = ScreenRoot<CollectionsInputController>(out canvas,
            "HeroesTabButton", "ArenaTabButton", "ReturnButton", "LeftButton", "RightButton");
        Content.Counters(canvas);
        controller.HeroesTabButton = controller.myButtons[0];
        controller.ArenaTabButton = controller.myButtons[1];
        controller.LeftButton = controller.myButtons[3].GetComponent<Button>();
        controller.RightButton = controller.myButtons[4].GetComponent<Button>();
        controller.SelectedHeroesTabPanel = Content.Make("SelectedHeroesTabPanel", canvas, typeof(RectTransform), typeof(Image));
        controller.SelectedArenaTabPanel = Content.Make("SelectedArenaTabPanel", canvas, typeof(RectTransform), typeof(Image));
        controller.HeroesCollectionPanel = Content.Make("HeroesCollectionPanel", canvas, typeof(RectTransform));
        controller.ArenaCollectionPanel = Content.Make("ArenaCollectionPanel", canvas, typeof(RectTransform));
        controller.CollectionHeroes = new CollectionItemControl[8];
        controller.CollectionMaps = new CollectionItemControl[8];
        // Builds eight hero slots and eight map slots in step. Slot i is named from i + 1, so i =
        // 0 gives "HeroSlot1" and "MapSlot1".
        for (int i = 0; i < 8; i++)
        {
            // The cast holds because Slot attaches exactly the requested type, and
            // CollectionHeroControl is that type here.
            CollectionHeroControl hero = (CollectionHeroControl)Slot(controller.HeroesCollectionPanel, "HeroSlot" + (i + 1), typeof(CollectionHeroControl));
            hero.HeroBackground = Content.Make("HeroBackground", hero.gameObject, typeof(RectTransform), typeof(Image), typeof(BackgroundBlinker)).GetComponent<Image>();
            // The blink curve runs from 0.5 at t = 0 up to 1 at t = 0.5 and back to 0.5 at t = 1.
            hero.HeroBackground.GetComponent<BackgroundBlinker>().BlinkCurve = new AnimationCurve(new Keyframe(0f, 0.5f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0.5f));
            controller.CollectionHeroes[i] = hero;
            CollectionMapControl map = (CollectionMapControl)Slot(controller.ArenaCollectionPanel, "MapSlot" + (i + 1), typeof(CollectionMapControl));
            // Every map slot gets its own array holding the same two city sprites.
            map.BackgroundCitySprites = Sprites("collectionCity1", "collectionCity2");
            controller.CollectionMaps[i] = map;
        }
        Content.Activate(canvas);
    }

    // A collection card: its picture (a rect the hero card resizes) and its own action button, which the card listens to.
    private static CollectionItemControl Slot(GameObject panel, string name, Type type)
    {
        GameObject slot = Content.Make(name, panel, typeof(RectTransform), type);
        // The type passed in must be a CollectionItemControl, or this cast throws.
        CollectionItemControl control = (CollectionItemControl)slot.GetComponent(type);
        control.ItemsSprite = Content.Make("ItemsSprite", slot, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        // The button is named after the slot, e.g. "HeroSlot3Button", and becomes a child of the
        // slot.
        control.ItemActionButton = Content.Buttons(slot, name + "Button")[0].GetComponent<Button>();
        // The two colour plates and the two labels are all children of the action button, so they
        // move and hide with it.
        control.ItemActionButtonPurpleSprite = Content.Make("ItemActionButtonPurpleSprite", control.ItemActionButton.gameObject, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        control.ItemActionButtonGreenSprite = Content.Make("ItemActionButtonGreenSprite", control.ItemActionButton.gameObject, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        control.ItemActionButtonPriceLabel = Content.Make("ItemActionButtonPriceLabel", control.ItemActionButton.gameObject, typeof(RectTransform), typeof(Text)).GetComponent<Text>();
        control.ItemActionButtonNameLabel = Content.Make("ItemActionButtonNameLabel", control.ItemActionButton.gameObject, typeof(RectTransform), typeof(Text)).GetComponent<Text>();
        // A fixed dark grey, fully opaque, is used for locked items.
        control.LockedColor = new Color(0.3f, 0.3f, 0.3f, 1f);
        return control;
    }

    // ---- shopScene: the like-pack carousel, buy and ad buttons ----
    private static void ShopScene()
    {
        GameObject canvas;
        // Button order: 0 buy, 1 ad, 2 inactive ad, 3 return.
        ShopInputController controller = ScreenRoot<ShopInputController>(out canvas, "BuyButton", "AdButton", "InactiveAdButton", "ReturnButton");
        Content.Counters(canvas);
        // The carousel has one card per shop entry, counted when the scene is built.
        HorizontalScrollSnap snap = Content.Carousel(canvas, "PurchaseScrollView", "", Singleton.DataManager.ConfigManager.Viewer.GetShopList().Count, Screen.width, CARD, CARD);
        PurchaseSelector selector = Content.Make("PurchaseSelector", canvas, typeof(PurchaseSelector)).GetComponent<PurchaseSelector>();
        selector.ScrollSnapViewReference = snap;
        selector.ItemAvatarPrefab = Resources.Load<GameObject>(PREFABS + "PurchaseAvatar");
        controller.PurchaseSelector = selector;
        controller.PurchaseScrollView = snap;
        controller.BuyButton = controller.myButtons[0];
        controller.AdButton = controller.myButtons[1];
        controller.InactiveAdButton = controller.myButtons[2];
        controller.InactiveBuyButton = Content.Make("InactiveBuyButton", canvas, typeof(RectTransform), typeof(Image));
        // The ad button, inactive ad button and inactive buy button all start hidden; only the buy
        // button starts visible.
        controller.AdButton.SetActive(false);
        controller.InactiveAdButton.SetActive(false);
        controller.InactiveBuyButton.SetActive(false);
        Content.Activate(canvas);
    }

    // A like-pack card: price, watch-ad badge, the value text in its layout row, and one icon per shop id.
    private static GameObject PurchaseAvatar()
    {
        GameObject card = Content.Card("PurchaseAvatar", CARD, CARD, typeof(Image), typeof(PurchaseAvatarControl));
        PurchaseAvatarControl control = card.GetComponent<PurchaseAvatarControl>();
        GameObject row = Content.Make("PurchaseValueRow", card, typeof(RectTransform), typeof(HorizontalLayoutGroup));
        control.PurchaseValue = Content.Make("PurchaseValue", row, typeof(RectTransform), typeof(Text), typeof(ContentSizeFitter)).GetComponent<Text>();
        control.WatchAd = Content.Make("WatchAd", card, typeof(RectTransform), typeof(Image));
        control.WatchAd.SetActive(false);
        // The ids follow the order of the shop list, so InAppSprites[k] is the icon for the k-th
        // shop entry.
        string[] ids = Singleton.DataManager.ConfigManager.Viewer.GetShopList().ConvertAll(iap => iap.shopId).ToArray();
        control.InAppSprites = Sprites(ids);
        return Content.Prefab(card);
    }

    // ---- tutorialKnowHow: a map (WorldContent.Arena) with the tutorial's gate at its top ----
    private static void TutorialScene()
    {
        // The arena is built first, and the tutorial objects are added to the scene after it.
        WorldContent.Arena();
        GameObject root = Content.Root("TutorialInspector", typeof(TutorialInspector));
        TutorialInspector tutorial = root.GetComponent<TutorialInspector>();
        tutorial.helperTrail = Resources.Load<GameObject>(PREFABS + "HelperTrail");
        GameObject trigger = Content.Make("TutorialTrigger", root, typeof(BoxCollider2D), typeof(TutorialTrigger));
        // A trigger 6 units wide and 1 unit tall, centred at height 12, two units above the gate
        // line.
        trigger.transform.position = new Vector3(0f, 12f, 0f);
        trigger.GetComponent<BoxCollider2D>().isTrigger = true;
        trigger.GetComponent<BoxCollider2D>().size = new Vector2(6f, 1f);
        tutorial.triggerCollider = trigger.GetComponent<TutorialTrigger>();
        // The wings sit at x = −1.5 and +1.5 and are each 3 wide, so together they span −3 to 3,
        // the same 6 units the trigger covers.
        tutorial.gateLeft = Gate(root, "GateLeft", -1.5f);
        tutorial.gateRight = Gate(root, "GateRight", 1.5f);
        tutorial.gateLock = Content.Make("GateLock", root, typeof(SpriteRenderer));
        // The lock sits at the gate's centre, x = 0, on the wings' line at height 10.
        tutorial.gateLock.transform.position = new Vector3(0f, 10f, 0f);
        tutorial.neonArrows = Content.Make("NeonArrows", root, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        tutorial.neonArrows2 = Content.Make("NeonArrows2", root, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        Content.Activate(root);
    }

    // A gate wing: a kinematic body with a solid box, held shut until the tutorial opens it.
    private static Rigidbody2D Gate(GameObject parent, string name, float x)
    {
        GameObject gate = Content.Make(name, parent, typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(SpriteRenderer));
        // Every wing is placed at height 10; only x differs from one wing to the other.
        gate.transform.position = new Vector3(x, 10f, 0f);
        gate.GetComponent<BoxCollider2D>().size = new Vector2(3f, 0.5f);
        Rigidbody2D body = gate.GetComponent<Rigidbody2D>();
        // Kinematic, so neither gravity nor collisions move the wing; it stays where it was
        // placed.
        body.isKinematic = true;
        return body;
    }

    // ---- shared builders ----

    // A screen: the root canvas (screen sized) carrying its input controller, and the controller's buttons.
    private static T ScreenRoot<T>(out GameObject canvas, params string[] buttons) where T : BaseInputController
    {
        // Unlike MenuContent's Controller, the controller goes on the canvas itself, which is
        // always named "Canvas".
        canvas = Content.Canvas("Canvas", typeof(T));
        T controller = canvas.GetComponent<T>();
        // Buttons are created in the order given, and each screen's myButtons indices depend on
        // that order.
        controller.myButtons = Content.Buttons(canvas, buttons);
        return controller;
    }

    // Blank sprites with the given names.
    private static Sprite[] Sprites(params string[] names)
    {
        Sprite[] sprites = new Sprite[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            // Every name is looked up under "UI/". The result keeps the order and length of the
            // names; a name that does not load leaves a null entry, since Resources.Load returns
            // null for a missing asset.
            sprites[i] = Resources.Load<Sprite>("UI/" + names[i]);
        }
        return sprites;
    }
}
