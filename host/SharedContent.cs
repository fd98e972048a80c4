// Content of sharedScene (never unloaded) and of the UI and particle prefabs the game loads or references.
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Registers with UnityStub.Engine a builder for sharedScene and factories for the UI and particle
/// prefabs, each keyed by a resource path. SharedScene later reads some of those keys back through
/// Resources.Load: MESSAGE and every PARTICLES path. Because of that, a renamed path or enum value
/// has to match on both sides. Popups are built from name paths through Part, which reuses a child
/// that already exists and adds only the components it lacks.
/// </summary>
public static class SharedContent
{
    // ParticleContainer's own folder; one prefab per ParticleManager.ParticleType, named after it.
    public const string PARTICLES = "Prefabs/Particles/DynamiclySpawnable/";
    // The prefab asset MessageManager.MessagePrefab points at.
    public const string MESSAGE = "Prefabs/UI/Controls/MessageText";

    // Effects that run until stopped (trails, auras, the pilot flame); every other one plays once.
    private static readonly ParticleManager.ParticleType[] LOOPING =
    {
        ParticleManager.ParticleType.UNDEFINED, ParticleManager.ParticleType.FLAME_THROWER_SMALL,
        ParticleManager.ParticleType.STUN_MACE_GLOW, ParticleManager.ParticleType.STAR_BOOM_TRAIL,
        ParticleManager.ParticleType.PLAYER_STUN, ParticleManager.ParticleType.TRAIL_RED, ParticleManager.ParticleType.TRAIL_BLUE,
        ParticleManager.ParticleType.WIND, ParticleManager.ParticleType.SHIELD, ParticleManager.ParticleType.TRAIL_BLUE_FAST,
        ParticleManager.ParticleType.TRAIL_BLUE_SLOW, ParticleManager.ParticleType.TRAIL_RED_FAST, ParticleManager.ParticleType.TRAIL_RED_SLOW,
        ParticleManager.ParticleType.DEADLYTOUCH, ParticleManager.ParticleType.TRAIL_BATARANG_BLUE,
        ParticleManager.ParticleType.TRAIL_BATARANG_RED, ParticleManager.ParticleType.TRAIL_NEGATIVE_BOOSTER
    };

    public static void Register()
    {
        // SharedScene is passed as a method and is not run here.
        UnityStub.Engine.RegisterScene("sharedScene", SharedScene);
        // Both currency controls carry the same components and differ only in object name and key.
        UnityStub.Engine.RegisterPrefab("Prefabs/UI/Controls/CollectLikesControl", () => Content.Prefab("CollectLikesControl", typeof(RectTransform), typeof(Image), typeof(CollectCurrencyControl)));
        UnityStub.Engine.RegisterPrefab("Prefabs/UI/Controls/CollectSubsControl", () => Content.Prefab("CollectSubsControl", typeof(RectTransform), typeof(Image), typeof(CollectCurrencyControl)));
        UnityStub.Engine.RegisterPrefab(MESSAGE, () =>
        {
            // The message text is built inside the factory, so each call of the factory makes a
            // fresh object.
            GameObject message = Content.Prefab("MessageText", typeof(RectTransform), typeof(Text), typeof(CanvasGroup), typeof(CanvasFader), typeof(MessageTextControl));
            // Gives every message a sizeDelta of 800 by 60.
            message.GetComponent<RectTransform>().sizeDelta = new Vector2(800f, 60f);
            return message;
        });
        // Registers one factory per enum value, keyed by PARTICLES plus the value's name. For
        // example, WIND gets "Prefabs/Particles/DynamiclySpawnable/WIND". SharedScene loads the
        // same strings.
        foreach (ParticleManager.ParticleType type in Enum.GetValues(typeof(ParticleManager.ParticleType)))
        {
            // Each factory closes over this local, so whenever a key's factory is called it builds
            // the prefab of its own type.
            ParticleManager.ParticleType particleType = type;
            UnityStub.Engine.RegisterPrefab(PARTICLES + particleType, () => Particle(particleType));
        }
    }

    // A ParticleControl of the type on its ParticleSystem; the Igni fire also carries IgniSignControl.
    private static GameObject Particle(ParticleManager.ParticleType type)
    {
        // The negative booster's trail flies the booster to the enemy (FollowingBoosterParticleControl).
        GameObject root = Content.Prefab(type.ToString(), typeof(ParticleSystem), type == ParticleManager.ParticleType.TRAIL_NEGATIVE_BOOSTER ? typeof(FollowingBoosterParticleControl) : typeof(ParticleControl));
        // Only IGNI_FIRE gets the extra IgniSignControl. It also plays once, because it is not in
        // LOOPING.
        if (type == ParticleManager.ParticleType.IGNI_FIRE)
        {
            root.AddComponent<IgniSignControl>();
        }
        if (type == ParticleManager.ParticleType.TRAIL_NEGATIVE_BOOSTER)
        {
            // The booster trail's follower moves at 20. No other type gets a speed here.
            root.GetComponent<FollowingBoosterParticleControl>().Speed = 20f;
        }
        if (type == ParticleManager.ParticleType.FLAME_THROWER_FULL)
        {
            // The vent's big fire: its particles burn a fighter they reach (Character.OnParticleCollision); they stop with it.
            ParticleSystem.MainModule fire = Content.Make("Flame_colider", root, typeof(ParticleSystem)).GetComponent<ParticleSystem>().main;
            // The collider child plays once for 1 second. This matches the root, which is one-shot
            // because FLAME_THROWER_FULL is not in LOOPING.
            fire.loop = false;
            fire.duration = 1f;
        }
        // Records the enum value on the control component of every particle prefab.
        root.GetComponent<ParticleControl>().particleType = type;
        // MainModule is a struct handle onto the system, so setting properties through this local
        // changes the ParticleSystem itself. The same holds for the flame child and in Burst.
        ParticleSystem.MainModule main = root.GetComponent<ParticleSystem>().main;
        // Array.IndexOf returns -1 when the type is absent, so only LOOPING types loop: WIND
        // loops, IGNI_FIRE plays once. Every type gets a duration of 1 second, which is one cycle
        // for the looping ones.
        main.loop = Array.IndexOf(LOOPING, type) >= 0;
        main.duration = 1f;
        return root;
    }

    // Never unloaded: the curtain, SharedScene, the particle container, every popup GuiManager looks up
    // (active, so that FindObjectOfType finds them; GuiManager hides them), the messages and a debug button.
    private static void SharedScene()
    {
        // All the UI below is parented to this canvas. The particle container is a separate root.
        GameObject canvas = Content.Canvas("SharedCanvas");
        BaseCurtainControl curtain = Content.Make("CurtainControl", canvas, typeof(RectTransform), typeof(BaseCurtainControl)).GetComponent<BaseCurtainControl>();
        // Get puts CanvasGroup first, so a missing "Curtain" child is made with RectTransform,
        // CanvasGroup and Image, and the curtain field holds that CanvasGroup.
        curtain.curtain = Get<CanvasGroup>(curtain, "Curtain", typeof(Image));
        Content.Make("SharedScene", canvas, typeof(SharedScene));

        // Popup makes the buttons first, so the two Get calls below find "ButtonMusic" and
        // "ButtonSFX" and only add a "Text" child under each.
        PausePopup pause = Popup<PausePopup>(canvas, "ButtonBack", "ButtonReplayLevel", "ButtonMusic", "ButtonSFX", "ButtonClose");
        pause.musicToggle = Get<Text>(pause, "ButtonMusic/Text");
        pause.sfxToggle = Get<Text>(pause, "ButtonSFX/Text");

        NotEnoughLikesPopup likes = Popup<NotEnoughLikesPopup>(canvas, "ButtonAD", "ButtonNoAD", "ButtonClose");
        // Part finds the buttons Popup already made and returns them unchanged, because no
        // component types are passed.
        likes.adButton = Part(likes, "ButtonAD");
        likes.noAdButton = Part(likes, "ButtonNoAD");
        // MainPanel does not exist yet, so it is made under the popup with RectTransform and
        // ResizeBehaviour.
        likes.mainPanel = Part(likes, "MainPanel", typeof(ResizeBehaviour));

        CollectionViewPopup view = Popup<CollectionViewPopup>(canvas, "ButtonPurchase", "ButtonAccept", "ButtonClose");
        view.HeroItem = Part(view, "HeroItem", typeof(CollectionViewPopupHero));
        view.MapItem = Part(view, "MapItem", typeof(CollectionViewPopupMap));
        view.ButtonBuyPriceLabel = Get<Text>(view, "ButtonPurchase/Text");
        view.AcceptButton = Part(view, "ButtonAccept");
        view.DuplicateItemReward = Part(view, "DuplicateItemReward");
        // These two objects are made in place; no field here keeps them.
        Part(view, "DuplicateItemReward/MatsValue", typeof(Text));
        Part(view, "MatsIco", typeof(Image));
        view.MainPanel = Part(view, "MainPanel", typeof(ResizeBehaviour));
        // Each square burst is a one-shot ParticleSystem child of the popup.
        view.SquareParticleCommon = Burst(view, "SquareParticleCommon");
        view.SquareParticleRare = Burst(view, "SquareParticleRare");
        view.SquareParticleLegend = Burst(view, "SquareParticleLegend");
        // PopupBlink also gets two siblings, PopupBlinkStart and PopupBlinkEnd, as its helpers.
        view.PopupBlink = Blink(view, "PopupBlink");

        // These popups set no fields here, so only their buttons are made.
        Popup<MissionCategoryUnlockPopup>(canvas, "ButtonOK", "ButtonClose");
        Popup<SkipMissionConfirmPopup>(canvas, "ButtonSkip", "ButtonClose");

        InfoPopup info = Popup<InfoPopup>(canvas, "ButtonOK", "ButtonClose");
        info.ButtonOK = Part(info, "ButtonOK");
        info.ButtonClose = Part(info, "ButtonClose");

        // "ButtonReward/BigButtonReward" puts BigButtonReward inside a ButtonReward container. The
        // next line's Part therefore returns that container, not the button stored in myButtons.
        RewardPopup reward = Popup<RewardPopup>(canvas, "ButtonReward/BigButtonReward", "ButtonAdReward/BigButtonAdReward", "ButtonEveryplay", "ButtonClose");
        reward.ButtonReward = Part(reward, "ButtonReward");
        reward.ButtonAdReward = Part(reward, "ButtonAdReward");
        // The AdIcon path runs under BigButtonAdReward, which Popup already made, so only AdIcon
        // is created, with RectTransform and Image.
        reward.adButton = Part(reward, "ButtonAdReward/BigButtonAdReward/AdIcon", typeof(Image));
        reward.noAdButton = Part(reward, "ButtonAdReward/BigButtonAdReward/NoAdIcon", typeof(Image));
        reward.PanelsGroup = Part(reward, "PanelsGroup", typeof(ResizeBehaviour));
        reward.Frame = Part(reward, "PanelsGroup/Frame", typeof(ResizeBehaviour));
        Content.LikesCounter(reward.gameObject);

        // Same layout as RewardPopup, but with a subs counter instead of the likes counter, plus
        // the chest parts.
        RewardDailyMissionPopup daily = Popup<RewardDailyMissionPopup>(canvas, "ButtonReward/BigButtonReward", "ButtonAdReward/BigButtonAdReward", "ButtonEveryplay", "ButtonClose");
        daily.ButtonReward = Part(daily, "ButtonReward");
        daily.ButtonAdReward = Part(daily, "ButtonAdReward");
        daily.adButton = Part(daily, "ButtonAdReward/BigButtonAdReward/AdIcon", typeof(Image));
        daily.noAdButton = Part(daily, "ButtonAdReward/BigButtonAdReward/NoAdIcon", typeof(Image));
        daily.PanelsGroup = Part(daily, "PanelsGroup", typeof(ResizeBehaviour));
        daily.Frame = Part(daily, "PanelsGroup/Frame", typeof(ResizeBehaviour));
        // The player's subs counter; the reward flies to its icon (ShopManager.AddCurrencyWithEffect).
        Content.SubsCounter(daily.gameObject);
        daily.NormalChest = Part(daily, "NormalChest", typeof(Image));
        // Only the BlinkUI's GameObject is kept in AdRewardLid.
        daily.AdRewardLid = Blink(daily, "AdRewardLid").gameObject;
        daily.ChestRay = Part(daily, "ChestRay", typeof(Image), typeof(BackgroundBlinker));
        // The ray's curve rises from 0 to 1 at half time and falls back to 0 at the end.
        daily.ChestRay.GetComponent<BackgroundBlinker>().BlinkCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));

        // The seven buttons fill myButtons[0] to myButtons[6] in this order. ButtonAD lands in the
        // additionalRewardContainer made for it.
        SummaryPopup summary = Popup<SummaryPopup>(canvas, "additionalRewardContainer/ButtonAD", "ButtonSkip", "ButtonWinPrizes", "ButtonEveryplay", "ButtonReplayLevel", "ButtonBack", "ButtonClose");
        summary.additionalRewardContainer = Part(summary, "additionalRewardContainer");
        summary.adButton = Part(summary, "additionalRewardContainer/ButtonAD");
        summary.skipButton = Part(summary, "ButtonSkip");
        summary.Likes = Get<Text>(summary, "LikesGroup/Likes");
        summary.PanelsGroup = Part(summary, "PanelsGroup", typeof(ResizeBehaviour));
        summary.Frame = Part(summary, "PanelsGroup/Frame", typeof(ResizeBehaviour));
        Content.LikesCounter(summary.gameObject);
        summary.winColor = Color.green;
        summary.looseColor = Color.red;

        SettingsPopup settings = Popup<SettingsPopup>(canvas, "ButtonMusic", "ButtonSFX", "ButtonClose");
        settings.musicToggle = Get<Text>(settings, "ButtonMusic/Text");
        settings.sfxToggle = Get<Text>(settings, "ButtonSFX/Text");

        RateUsPopup rate = Popup<RateUsPopup>(canvas, "ButtonYES", "ButtonNO", "ButtonClose");
        rate.ButtonYES = Part(rate, "ButtonYES");
        rate.ButtonNO = Part(rate, "ButtonNO");
        rate.ButtonClose = Part(rate, "ButtonClose");
        rate.YESText = Get<Text>(rate, "ButtonYES/Text");
        rate.NOText = Get<Text>(rate, "ButtonNO/Text");

        // No button names are passed, so myButtons is an empty array.
        ClickBlocker blocker = Popup<ClickBlocker>(canvas);
        // The blocker gets the Canvas of SharedCanvas itself.
        blocker.mainCanvas = canvas.GetComponent<Canvas>();

        Popup<DebugPopup>(canvas, "ButtonShowFPS", "ButtonToggleParticles", "ButtonPixelate", "ButtonPixelateMinus", "ButtonPixelatePlus",
            "ButtonClaimAll", "ButtonClear", "ButtonDisableParticles", "ButtonGodMode", "ButtonPlayAllScenes", "GetDebugValue", "ButtonWinMatch",
            "ButtonMinusRes", "ButtonPlusRes", "ButtonResolution", "ButtonBenchmark", "RateUs", "TutorialScene", "ButtonClose");
        // Nothing in the code opens the debug panel: a scene button does, through its onClick.
        GameObject debugButton = Content.Make("DebugButton", canvas, typeof(RectTransform), typeof(Image), typeof(Button));
        // The lambda looks up GuiManager and its DebugPopup when the button is clicked, not when
        // the scene is built.
        debugButton.GetComponent<Button>().onClick.AddListener(() => Singleton.GuiManager.DebugPopup.ShowPopup());

        MessageManager messages = Content.Make("MessageManager", canvas, typeof(RectTransform), typeof(MessageManager)).GetComponent<MessageManager>();
        // Loads through the key registered as MESSAGE in Register, so the two strings must stay
        // equal.
        messages.MessagePrefab = Resources.Load<GameObject>(MESSAGE);
        // Runs only after every child and field above is set.
        Content.Activate(canvas);

        GameObject particles = Content.Root("particleContainer", typeof(ParticleContainer));
        // Loads the prefabs in the order Enum.GetValues gives, so index i holds the prefab of the
        // i-th value in that order.
        Array types = Enum.GetValues(typeof(ParticleManager.ParticleType));
        GameObject[] prefabs = new GameObject[types.Length];
        for (int i = 0; i < types.Length; i++)
        {
            // Concatenating the boxed enum uses its name, giving the same PARTICLES key that
            // Register used.
            prefabs[i] = Resources.Load<GameObject>(PARTICLES + types.GetValue(i));
        }
        particles.GetComponent<ParticleContainer>().particles = prefabs;
        Content.Activate(particles);
    }

    // A popup as GuiManager finds it: a backdrop with CanvasGroup and CanvasFader, its buttons (a path
    // puts a button in a container) in myButtons.
    private static T Popup<T>(GameObject canvas, params string[] buttons) where T : BasePopup
    {
        // The object is named after the popup type, for example "PausePopup".
        GameObject go = Content.Make(typeof(T).Name, canvas, typeof(RectTransform), typeof(Image), typeof(CanvasGroup), typeof(CanvasFader), typeof(T));
        T popup = go.GetComponent<T>();
        // myButtons has the same length and order as the arguments, and is empty when no names are
        // passed.
        popup.myButtons = new GameObject[buttons.Length];
        for (int i = 0; i < buttons.Length; i++)
        {
            // For "ButtonAdReward/BigButtonAdReward", slash is 14: the parent path is
            // "ButtonAdReward" and the button is "BigButtonAdReward". With no slash, -1 makes the
            // parent go and Substring(0) the whole name.
            int slash = buttons[i].LastIndexOf('/');
            GameObject parent = slash < 0 ? go : Part(popup, buttons[i].Substring(0, slash));
            // Keeps the first object Content.Buttons returns under that parent.
            popup.myButtons[i] = Content.Buttons(parent, buttons[i].Substring(slash + 1))[0];
        }
        return popup;
    }

    // The object at path under owner (made, with its missing parents, when absent), carrying the types.
    private static GameObject Part(Component owner, string path, params Type[] components)
    {
        // Transform.Find takes a slash-separated path relative to owner.
        Transform found = owner.transform.Find(path);
        if (found == null)
        {
            int slash = path.LastIndexOf('/');
            // Recursion makes missing ancestors first. For "A/B/C" with only A present, B is made
            // under A, then C under B.
            GameObject parent = slash < 0 ? owner.gameObject : Part(owner, path.Substring(0, slash));
            // A newly made object always gets RectTransform ahead of the requested types.
            return Content.Make(path.Substring(slash + 1), parent, Prepend(typeof(RectTransform), components));
        }
        // On an existing object only missing types are added, so repeated calls do not duplicate
        // components. A call with no types returns the object untouched.
        foreach (Type type in components)
        {
            if (found.gameObject.GetComponent(type) == null)
            {
                found.gameObject.AddComponent(type);
            }
        }
        return found.gameObject;
    }

    private static T Get<T>(Component owner, string path, params Type[] components) where T : Component
    {
        // T is put first so that a new object carries it, and GetComponent<T> then returns that
        // component.
        return Part(owner, path, Prepend(typeof(T), components)).GetComponent<T>();
    }

    private static Type[] Prepend(Type first, Type[] rest)
    {
        // Copies rest after first. An empty rest gives a one-element array.
        Type[] all = new Type[rest.Length + 1];
        all[0] = first;
        rest.CopyTo(all, 1);
        return all;
    }

    // A one-shot particle effect of the popup.
    private static GameObject Burst(Component owner, string path)
    {
        // The effect plays once for 1 second.
        GameObject go = Part(owner, path, typeof(ParticleSystem));
        ParticleSystem.MainModule main = go.GetComponent<ParticleSystem>().main;
        main.loop = false;
        main.duration = 1f;
        return go;
    }

    // A graphic that BlinkUI moves between its two helpers.
    private static BlinkUI Blink(Component owner, string path)
    {
        BlinkUI blink = Get<BlinkUI>(owner, path, typeof(Image));
        // The blink graphic is the Image that Get just ensured on the same object.
        blink.blinkGraphic = blink.GetComponent<Image>();
        blink.moveTime = 0.5f;
        // The helpers are made under owner, named path plus "Start" or "End", beside the blink and
        // not inside it.
        blink.startPositionHelper = Part(owner, path + "Start");
        blink.endPositionHelper = Part(owner, path + "End");
        return blink;
    }
}
