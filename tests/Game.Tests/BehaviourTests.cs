using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class BehaviourTests
{
    private const float DT = 1f / 60f;

    private static void Frames(float seconds)
    {
        // The 0.0001 slack stops rounding in the summed float t from adding a step. Frames(0.25f)
        // runs exactly 15 steps (t = 0 to 14/60) and Frames(1f) runs 60, even when sixty additions
        // of DT leave t a hair under 1.
        for (float t = 0f; t < seconds - 0.0001f; t += DT)
        {
            UnityStub.Engine.Frame(DT);
        }
    }

    private static T Make<T>(string name, params System.Type[] others) where T : Component
    {
        GameObject go = new GameObject(name);
        // The types in others are added before T, so they are already on the object when T is
        // added.
        foreach (System.Type type in others)
        {
            go.AddComponent(type);
        }
        return go.AddComponent<T>();
    }

    // The turn from angle a to angle b, in -180..180 degrees.
    private static float Turn(float a, float b)
    {
        // C#'s % keeps the dividend's sign, hence the +540 before the second %. For a = 350, b =
        // 10: -340 % 360 = -340, then +540 gives 200, 200 % 360 = 200, and minus 180 gives 20. A
        // half turn gives -180, never 180.
        return ((b - a) % 360f + 540f) % 360f - 180f;
    }

    private static float Angle(Transform t)
    {
        return t.localEulerAngles.z;
    }

    [Fact]
    public void MovingRotatingAndScalingBehavioursChangeTheirTransforms()
    {
        UnityStub.Engine.Reset();

        RotateBehaviour rotate = Make<RotateBehaviour>("Rotate");
        rotate.speed = 90f;

        ShakeBehaviour shake = Make<ShakeBehaviour>("Shake");
        GameObject tilted = new GameObject("Tilted");
        tilted.transform.rotation = Quaternion.Euler(0f, 0f, 30f);
        // With false the shake keeps a zero local rotation under the 30 degree parent, so its
        // world rotation starts at 30. The later check on localRotation therefore tells a return
        // to its own rotation apart from a return to world zero.
        shake.transform.SetParent(tilted.transform, false);
        shake.shakeSpeed = 10f;
        shake.shakePower = 20f;
        bool shaken = false;
        shake.OnShakedOnceComplete += () => shaken = true;

        PulseBehaviour pulse = Make<PulseBehaviour>("Pulse");
        pulse.startingScale = 1f;
        pulse.endingScale = 2f;
        int pulseMax = 0;
        pulse.OnPulseMaxScaleReached += go => pulseMax++;

        GameObject start = new GameObject("Start"), end = new GameObject("End");
        end.transform.position = new Vector3(10f, 0f, 0f);
        BlinkUI blink = Make<BlinkUI>("Blink", typeof(RectTransform));
        blink.blinkGraphic = new GameObject("BlinkGraphic").AddComponent<Image>();
        blink.startPositionHelper = start;
        blink.endPositionHelper = end;
        blink.moveTime = 1f;
        // Alpha is 0 at both ends of the curve and 1 halfway through.
        blink.BlinkAlphaOverLifetime = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
        GameObject blinkEnd = null;
        blink.OnEndReached += go => blinkEnd = go;

        SingleLikeMovement like = Make<SingleLikeMovement>("Like");

        NoiseEffect noise = Make<NoiseEffect>("Noise", typeof(RawImage));

        GameObject cam = new GameObject("MainCamera");
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        ParallaxBackground parallax = Make<ParallaxBackground>("Parallax");
        parallax.backgrounds = new[] { new GameObject("Far").transform, new GameObject("Near").transform };

        UnityStub.Engine.Frame(DT);
        shake.ShakeOnce(0.5f);
        pulse.PulseOnce();
        blink.StartMoveing();
        like.StartMove(3f, 0f, 1f, 0f, -2f);
        cam.transform.position = new Vector3(1f, 0f, -10f);
        // With the frame before the triggers, 16 frames have run. At 90 degrees a second, or 1.5 a
        // frame, that is 22.5 or 24 degrees depending on whether the first frame turns, both
        // inside 20..25.
        Frames(0.25f);

        // Rotation at speed degrees per second; the shake tilts (back to its own rotation in its
        // tilted parent once over); the pulse grows; the blink moves toward its end with its alpha
        // from the curve; the like drifts left; the camera's move pulls the backgrounds the other
        // way, the nearer layer more.
        Assert.InRange(Angle(rotate.transform), 20f, 25f);
        Assert.NotEqual(0f, shake.transform.localRotation.eulerAngles.z);
        Assert.InRange(pulse.transform.localScale.x, 1.3f, 1.7f);
        // An even move over moveTime 1 from x 0 to 10 would be at 2.5 after a quarter second; the
        // range allows for easing either way.
        Assert.InRange(blink.transform.position.x, 1f, 5f);
        Assert.InRange(blink.blinkGraphic.color.a, 0.2f, 0.99f);
        Assert.InRange(like.transform.localPosition.x, -1f, -0.5f);
        Transform[] layers = parallax.backgrounds;
        Assert.True(layers[0].position.x < 0f && layers[1].position.x < layers[0].position.x);

        Quaternion noiseRotation = noise.transform.localRotation;
        Rect uv = noise.GetComponent<RawImage>().uvRect;
        // eulerAngles.z lies in 0..360, so an angle just under 360 rounds to 360, which is why
        // both 0 and 360 are listed.
        Assert.Contains(Mathf.RoundToInt(noiseRotation.eulerAngles.z), new[] { 0, 90, 180, 270, 360 });
        UnityStub.Engine.Frame(DT);
        // uv holds the rect from before this frame, so the noise must have changed it within a
        // single frame.
        Assert.NotEqual(uv, noise.GetComponent<RawImage>().uvRect);

        // These are 60 more frames, 76 in all: 114 degrees, or 112.5 if the first frame did not
        // turn, hence 110..117.
        Frames(1f);
        Assert.InRange(Angle(rotate.transform), 110f, 117f);
        Assert.True(shaken);
        Assert.Equal(0f, shake.transform.localRotation.eulerAngles.z, 3);
        Assert.Equal(1, pulseMax);
        Assert.Equal(PulseBehaviour.PulseState.IDLE, pulse.GetPulseState());
        Assert.Equal(1f, pulse.transform.localScale.x, 3);
        Assert.Same(blink.gameObject, blinkEnd);
        Assert.Equal(10f, blink.transform.position.x, 3);
        // The check uses == rather than Assert.Null, so it goes through UnityEngine.Object's
        // operator, which treats a destroyed object as null.
        Assert.True(like == null);
    }

    [Fact]
    public void FadingShowingAndSpawningBehavioursChangeAlphaAndPresence()
    {
        UnityStub.Engine.Reset();

        CanvasFader fader = Make<CanvasFader>("Fader", typeof(RectTransform), typeof(CanvasGroup));
        fader.GetComponent<CanvasGroup>().alpha = 0.8f;
        int shown = 0, hidden = 0;
        fader.OnShowComplete += () => shown++;
        fader.OnHideComplete += () => hidden++;

        ObjectVisibility never = Make<ObjectVisibility>("Never");
        never.probabilityOfVisibility = 0f;
        ObjectVisibility always = Make<ObjectVisibility>("Always");
        always.probabilityOfVisibility = 1f;

        RemoveIfSpriterenderer withSprite = Make<RemoveIfSpriterenderer>("WithSprite", typeof(SpriteRenderer));
        RemoveIfSpriterenderer checksOther = Make<RemoveIfSpriterenderer>("ChecksOther");
        checksOther.ObjectToCheck = new GameObject("Plain");

        GameObject flake = new GameObject("Flake");
        flake.AddComponent<Rigidbody2D>();
        flake.SetActive(false);
        snowGenerator snow = Make<snowGenerator>("Snow");
        snow.obj = flake;
        snow.szerokosc_gen = 5f;

        UnityStub.Engine.Frame(DT);
        Assert.False(never.gameObject.activeSelf);
        Assert.True(always.gameObject.activeSelf);
        // One frame in, the object carrying its own SpriteRenderer is inactive, while the one told
        // to check a plain object without one stays active.
        Assert.False(withSprite.gameObject.activeSelf);
        Assert.True(checksOther.gameObject.activeSelf);

        // Show fades from 0 up to the alpha the group had; Hide fades down and deactivates.
        fader.Show(0.5f);
        Assert.Equal(0f, fader.GetComponent<CanvasGroup>().alpha);
        Frames(0.25f);
        // This is 15 of the 0.5 s fade's 30 frames, so about half of 0.8, inside 0.3..0.5.
        Assert.InRange(fader.GetComponent<CanvasGroup>().alpha, 0.3f, 0.5f);
        // 18 more frames make 33, or 0.55 s, which is past the fade's end.
        Frames(0.3f);
        Assert.Equal(0.8f, fader.GetComponent<CanvasGroup>().alpha, 3);
        Assert.Equal(1, shown);
        fader.Hide(0.5f);
        Frames(0.25f);
        Assert.InRange(fader.GetComponent<CanvasGroup>().alpha, 0.3f, 0.5f);
        Assert.True(fader.gameObject.activeSelf);
        Frames(0.3f);
        Assert.Equal(1, hidden);
        Assert.False(fader.gameObject.activeSelf);

        // A flake a frame under the generator, across its width, each gone after 10 s.
        Transform[] flakes = Enumerable.Range(0, snow.transform.childCount).Select(i => snow.transform.GetChild(i)).ToArray();
        Assert.InRange(flakes.Length, 60, 70);
        // szerokosc_gen is 5, and every flake must sit within -5..5 of the generator.
        Assert.All(flakes, f => Assert.InRange(f.localPosition.x, -5f, 5f));
        Assert.All(flakes, f => Assert.InRange(f.GetComponent<Rigidbody2D>().mass, 0.01f, 0.2f));
        // This runs 600 frames, so the last snapshot flake, made at frame 67, has had its 10 s by
        // frame 667, where the run ends.
        Frames(10f);
        Assert.All(flakes, f => Assert.True(f == null));

        // A fade time of zero shows at once at that alpha; a hide of zero leaves it there, hidden.
        fader.Show(0f);
        UnityStub.Engine.Frame(DT);
        Assert.Equal(0.8f, fader.GetComponent<CanvasGroup>().alpha, 3);
        Assert.Equal(2, shown);
        fader.Hide(0f);
        UnityStub.Engine.Frame(DT);
        Assert.False(fader.gameObject.activeSelf);
        Assert.Equal(0.8f, fader.GetComponent<CanvasGroup>().alpha, 3);
    }

    [Fact]
    public void PointerWidgetsTutorialFrameAndGameTimedBehavioursInTheRunningGame()
    {
        // No reset here: the test works on the objects of the game that GameRun.Fresh starts,
        // finding them by name or type.
        GameHost host = GameRun.Fresh();

        // The tutorial's frame sits on the button it leaves reachable.
        ClickBlocker blocker = Singleton.GuiManager.ClickBlocker.GetComponent<ClickBlocker>();
        RectTransform play = GameObject.Find("PlayButton").GetComponent<RectTransform>();
        Assert.True(blocker.gameObject.activeInHierarchy);
        // The casts to Vector2 drop z, so only x and y must match.
        Assert.Equal((Vector2)play.position, (Vector2)blocker.Middle.position);
        Assert.Equal(new Vector2(play.rect.width, play.rect.height), blocker.Middle.sizeDelta);

        // A cloud flies to its target, then its manager restarts it from the start helper.
        MoveingCloud cloud = Object.FindObjectOfType<MoveingCloud>();
        CloudManager clouds = cloud.transform.parent.GetComponent<CloudManager>();
        cloud.ReInit(clouds.spritesList[0], Color.white, 0f, 0f, 0f, 10f, new Vector3(-2f, 0f, 0f));
        host.Wait(0.1f);
        // The cloud must be strictly between -0.1 and -1.9, partway toward the target at x -2.
        Assert.InRange(cloud.transform.position.x, -1.9f, -0.1f);
        host.Wait(0.3f);
        Assert.InRange(cloud.transform.position.x, clouds.startPositionHelper.transform.position.x - 2f, clouds.startPositionHelper.transform.position.x);

        // A button that is not interactable sends nothing; an interactable one sends down and up.
        List<ButtonTriggerControl.ButtonActionType> actions = new List<ButtonTriggerControl.ButtonActionType>();
        play.GetComponent<ButtonTriggerControl>().OnButtonAction += (type, go) => actions.Add(type);
        play.GetComponent<Button>().interactable = false;
        // The press is sent through the host's command line, addressed by the button object's
        // name.
        host.Command("press PlayButton");
        Assert.Empty(actions);
        play.GetComponent<Button>().interactable = true;
        host.Command("press PlayButton");
        // Down comes before up, and there is exactly one of each for the single accepted press.
        Assert.Equal(new[] { ButtonTriggerControl.ButtonActionType.POINTER_DOWN, ButtonTriggerControl.ButtonActionType.POINTER_UP }, actions);
        // Until returns whether the condition came true within the time given, here 5 s for the
        // next scene to load.
        Assert.True(host.Until(() => UnityStub.Engine.LoadedScenes.Contains("gameModeChooseScene"), 5f));

        // No map here: a camera of our own, a widget at the screen's centre, the timed behaviours.
        GameObject cam = new GameObject("MainCamera");
        cam.AddComponent<Camera>();
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0f, 0f, -10f);
        cam.GetComponent<Camera>().orthographicSize = 10f;
        // The widget is made at the origin, right under the camera at (0, 0, -10), with a
        // BoxCollider2D so a pointer at the screen's centre can hit it.
        GUIWidgetInput widget = Make<GUIWidgetInput>("Widget", typeof(BoxCollider2D));
        List<string> events = new List<string>();
        // A press state is recorded only when it differs from the last entry, so a state reported
        // every frame while held shows up once.
        widget.onPress = d => { if (events.LastOrDefault() != d.pressState.ToString()) events.Add(d.pressState.ToString()); };
        widget.onClick = go => events.Add("CLICK");
        widget.onDragDrop = d => events.Add(d.dragState.ToString());
        StylusMouse stylus = new StylusMouse();
        List<StylusAction> hover = new List<StylusAction>();

        AnimationCurve rise = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
        PulseAlphaBehaviour pulseAlpha = Make<PulseAlphaBehaviour>("PulseAlpha", typeof(RectTransform), typeof(Image));
        pulseAlpha.durationTime = 0.5f;
        pulseAlpha.effectCurve = rise;
        pulseAlpha.playOnAwake = true;
        ResizeBehaviour resize = Make<ResizeBehaviour>("Resize");
        int resized = 0;
        resize.OnMaxScaleReached += go => resized++;
        FloatingBehaviour floating = Make<FloatingBehaviour>("Floating");
        floating.Amplitude = 1f;
        floating.TimeIntervalInSeconds = 1f;
        BackgroundBlinker blinker = Make<BackgroundBlinker>("Blinker", typeof(RectTransform), typeof(Image));
        blinker.BlinkCurve = rise;
        blinker.BlinkSpeed = 2f;
        WrappedMovingBehaviour wrapped = Make<WrappedMovingBehaviour>("Wrapped");
        wrapped.moveSpeed = new Vector2(4f, 0f);
        wrapped.wrapRightBounds = 1f;
        wrapped.wrapDistance = 2f;
        GellyBehaviour gelly = Make<GellyBehaviour>("Gelly");
        UIPanelScroller scroller = Make<UIPanelScroller>("Scroller", typeof(RectTransform));
        scroller.Curve = rise;
        scroller.ScrollTime = 0.5f;
        scroller.DestinationPosition = new Vector2(100f, 0f);
        int scrolled = 0;
        scroller.OnScrollFinished += () => scrolled++;
        ComicSpeechBalloon balloon = ((GameObject)Object.Instantiate(Resources.Load("Prefabs/Effects/ComicSpeechBalloon"))).GetComponent<ComicSpeechBalloon>();
        host.Frame();

        resize.StartResizing(1f, 2f, 0.5f, ResizeBehaviour.Progress.LINEAR);
        floating.EnableFloating(true);
        scroller.StartScrolling();
        balloon.InitComicBalloon(new Vector3(-1f, 0f), Vector3.zero, ItemManager.Weapon.HAMMER, 2);
        float blinkAlpha = blinker.GetComponent<Image>().color.a;
        // (640, 360) is used as the screen's centre; the left button and LeftShift stay held for
        // the loop's three frames.
        UnityStub.InputState.mousePosition = new Vector3(640f, 360f);
        UnityStub.InputState.SetMouseButton(0, true);
        UnityStub.InputState.SetKey(KeyCode.LeftShift, true);
        for (int i = 0; i < 3; i++)
        {
            host.Frame();
            // stylus.Update is called by hand after each host frame, and its state is read once
            // per frame.
            stylus.Update();
            hover.Add(stylus.GetStylusState().Action);
        }
        UnityStub.InputState.SetMouseButton(0, false);
        UnityStub.InputState.SetKey(KeyCode.LeftShift, false);
        host.Frame();
        stylus.Update();
        // Reading the state consumes the pending event: HasPendingEvent is true before
        // GetStylusState and false after it.
        Assert.True(stylus.HasPendingEvent());
        hover.Add(stylus.GetStylusState().Action);
        Assert.False(stylus.HasPendingEvent());
        // Holding across three frames gives an enter and two moves; the frame after release gives
        // the exit.
        Assert.Equal(new[] { StylusAction.HOVER_ENTER, StylusAction.HOVER_MOVE, StylusAction.HOVER_MOVE, StylusAction.HOVER_EXIT }, hover);
        // For the same press the widget reports PRESS, a single STILL_PRESSED for the held frames,
        // and then RELEASE and CLICK after release.
        Assert.Equal(new[] { "PRESS", "STILL_PRESSED", "RELEASE", "CLICK" }, events);
        Assert.NotEqual(blinkAlpha, blinker.GetComponent<Image>().color.a);

        // A press that moves on becomes a drag and drop.
        events.Clear();
        UnityStub.InputState.SetMouseButton(0, true);
        host.Frame();
        // The pointer moves 60 px a frame while pressed, and the release comes one frame after the
        // last move.
        UnityStub.InputState.mousePosition = new Vector3(700f, 360f);
        host.Frame();
        UnityStub.InputState.mousePosition = new Vector3(760f, 360f);
        host.Frame();
        UnityStub.InputState.SetMouseButton(0, false);
        host.Frame();
        // STILL_PRESSED entries are dropped before comparing. RELEASE is expected before
        // DRAG_START, and no CLICK is expected.
        Assert.Equal(new[] { "PRESS", "RELEASE", "DRAG_START", "DRAG", "DROP" }, events.Where(e => e != "STILL_PRESSED"));

        host.Wait(0.1f);
        // The pulse's 0.5 s rise must be partway: neither 0 nor 1.
        Assert.InRange(pulseAlpha.GetComponent<Image>().color.a, 0.01f, 0.99f);
        // The scale must likewise lie strictly between the 1 and the 2 passed to StartResizing.
        Assert.InRange(resize.transform.localScale.x, 1.01f, 1.99f);
        // The amplitude is 1, yet this early in the float only 0.001..0.25 is accepted.
        Assert.InRange(floating.transform.localPosition.y, 0.001f, 0.25f);
        // The panel must be strictly between 0 and the destination 100.
        Assert.InRange(scroller.GetComponent<RectTransform>().anchoredPosition.x, 1f, 99f);
        Assert.True(balloon.foreground.transform.localScale.x > balloon.startScale);
        // The 2 passed to InitComicBalloon is expected to pick the Player_2 background colour, and
        // the hammer the bang sprite.
        Assert.Equal(balloon.Player_2, balloon.background.color);
        Assert.Same(balloon.bang, balloon.foreground.sprite);
        Assert.NotEqual(Vector3.one, gelly.transform.localScale);
        // Moving right at 4 units a second, the object first passes 0.5 and then shows up below 0
        // again. The range -1..0 expects it set back by about wrapDistance 2 from just past
        // wrapRightBounds 1.
        Assert.True(host.Until(() => wrapped.transform.localPosition.x > 0.5f, 1f));
        Assert.True(host.Until(() => wrapped.transform.localPosition.x < 0f, 1f));
        Assert.InRange(wrapped.transform.localPosition.x, -1f, 0f);

        // Both 0.5 s runs must finish within the next second, and each must signal once.
        Assert.True(host.Until(() => resized == 1 && scrolled == 1, 1f));
        // At their ends the pulse holds the rise curve's final value, 1, and the scroller sits
        // exactly on its destination.
        Assert.Equal(1f, pulseAlpha.GetComponent<Image>().color.a, 3);
        Assert.Equal(2f, resize.transform.localScale.x, 3);
        Assert.Equal(new Vector2(100f, 0f), scroller.GetComponent<RectTransform>().anchoredPosition);
        // top is read right after the other runs end, and the float must then come down by more
        // than 0.02 within a second.
        float top = floating.transform.localPosition.y;
        Assert.True(host.Until(() => floating.transform.localPosition.y < top - 0.02f, 1f));
        Assert.True(host.Until(() => balloon == null, 2f));

        // At twice the speed the blinker plays its whole curve in half a second.
        float brightest = 0f;
        // 33 frames are 0.55 s, longer than one 0.5 s pass of the curve, so wherever the blink is
        // in its cycle the high end of the rise curve is reached.
        for (int i = 0; i < 33; i++)
        {
            host.Frame();
            brightest = Mathf.Max(brightest, blinker.GetComponent<Image>().color.a);
        }
        Assert.True(brightest > 0.9f);
    }

    /// <summary>
    /// Makes a child UI rect 400 high with the given width at local x. The RectTransform goes on
    /// before SetParent and the other components after it.
    /// </summary>
    private static RectTransform Rect(string name, Transform parent, float x, float width, params System.Type[] others)
    {
        GameObject go = new GameObject(name);
        go.AddComponent<RectTransform>();
        go.transform.SetParent(parent, false);
        foreach (System.Type type in others)
        {
            go.AddComponent(type);
        }
        RectTransform rect = go.GetComponent<RectTransform>();
        rect.sizeDelta = new Vector2(width, 400f);
        rect.localPosition = new Vector3(x, 0f, 0f);
        return rect;
    }

    [Fact]
    public void CarouselSnapsToTheNearestCardAndMiniLotterySpinsByItself()
    {
        UnityStub.Engine.Reset();

        // A carousel as the shop holds it: a 1280 wide ScrollRect, a row of three 400 wide cards laid
        // out by a HorizontalLayoutGroup, the anchor nodes at the view's and the centred card's edges.
        GameObject canvas = new GameObject("Canvas");
        canvas.AddComponent<RectTransform>();
        // The canvas stays inactive while the carousel is wired, so nothing under it wakes until
        // SetActive(true) below, by which time every node and the button are set.
        canvas.SetActive(false);
        RectTransform view = Rect("PurchaseScrollView", canvas.transform, 0f, 1280f, typeof(ScrollRect));
        // 880 is 1280 - 400: the 440 of slack at each end lets the first and last cards reach the
        // view's centre. The row is 2080 wide.
        RectTransform row = Rect("Content", view, 0f, 880f + 3 * 400f, typeof(HorizontalLayoutGroup));
        view.GetComponent<ScrollRect>().content = row;
        RectTransform[] cards = Enumerable.Range(0, 3).Select(i => Rect("likepack" + i, row, 0f, 400f, typeof(Image))).ToArray();
        HorizontalScrollSnap snap = view.gameObject.AddComponent<HorizontalScrollSnap>();
        // The anchors sit at the view's edges, ±640, and at the edges of a centred 400 wide card,
        // ±200.
        snap.AnchorNodeLeft = Rect("AnchorNodeLeft", view, -640f, 0f);
        snap.AnchorPaddingNodeLeft = Rect("AnchorPaddingNodeLeft", view, -200f, 0f);
        snap.AnchorPaddingNodeRight = Rect("AnchorPaddingNodeRight", view, 200f, 0f);
        snap.AnchorNodeRight = Rect("AnchorNodeRight", view, 640f, 0f);
        snap.NextButton = Rect("NextButton", view, 0f, 100f, typeof(Image), typeof(Button)).gameObject;
        List<int> selected = new List<int>();
        snap.OnItemSelectedByUser += i => selected.Add(i);

        // Awake lays the row out and centres the second card, which the fish-eye enlarges.
        canvas.SetActive(true);
        UnityStub.Engine.Frame(DT);
        // This gives a card's centre in the view's space, where 0 means centred. Cards are 400
        // apart, so with card 1 centred card 2 is at 400.
        System.Func<int, float> centre = i => row.localPosition.x + cards[i].localPosition.x;
        Assert.Equal(1, snap.CurrentItem());
        Assert.Equal(0f, centre(1), 2);
        Assert.Equal(snap.FishEyeMagnitude.x, cards[1].localScale.x, 2);
        Assert.Equal(1f, cards[0].localScale.x, 2);

        // Next eases the row until the third card is centred.
        snap.NextButton.GetComponent<Button>().onClick.Invoke();
        Frames(0.1f);
        // After 0.1 s the row has started to move but not arrived, so card 2 is strictly between
        // 400 and 0.
        Assert.InRange(centre(2), 1f, 399f);
        Frames(1.5f);
        Assert.Equal(new[] { 2 }, selected);
        Assert.Equal(0f, centre(2), 1);
        Assert.Equal(snap.FishEyeMagnitude.x, cards[2].localScale.x, 2);
        Assert.Equal(1f, cards[1].localScale.x, 2);

        // A slow drag of 250 px that stops between cards snaps back to the nearer one, the second.
        PointerEventData drag = new PointerEventData(EventSystem.current);
        ExecuteEvents.Execute(view.gameObject, drag, ExecuteEvents.beginDragHandler);
        // Ten drag steps of 25 px, one a frame, pull the content 250 px right with the pointer,
        // one to one. Card 1 therefore goes from -400 to -150.
        for (int i = 1; i <= 10; i++)
        {
            drag.position = new Vector2(25f * i, 0f);
            ExecuteEvents.Execute(view.gameObject, drag, ExecuteEvents.dragHandler);
            UnityStub.Engine.Frame(DT);
        }
        // Each still frame lerps ScrollRect's velocity a sixth of the way toward zero (deltaTime ×
        // 10). Thirty still frames scale it by (5/6)^30 ≈ 0.004, so the drag's 1500 px/s falls to
        // a few px/s and the release carries no fling.
        Frames(0.5f);
        Assert.Equal(250f - 400f, centre(1), 1);
        ExecuteEvents.Execute(view.gameObject, drag, ExecuteEvents.endDragHandler);
        // After release the nearer card, card 1 at -150 against card 2 at 250, is eased back to
        // the centre.
        Frames(2.5f);
        Assert.Equal(new[] { 2, 1 }, selected);
        Assert.Equal(1, snap.CurrentItem());
        Assert.Equal(0f, centre(1), 1);

        // Down to one card, as a tab with a single mission, a new calibration centres it.
        Object.Destroy(cards[1].gameObject);
        Object.Destroy(cards[2].gameObject);
        UnityStub.Engine.Frame(DT);
        snap.CalibratePaddingForCurrentResolution(0);
        UnityStub.Engine.Frame(DT);
        Assert.Equal(0f, centre(0), 1);
        Assert.Equal(snap.FishEyeMagnitude.x, cards[0].localScale.x, 2);

        // A decorative spinner: three items in its -110..110 band, a spin of 2 s at 400 a second.
        MiniLottery lottery = Make<MiniLottery>("MiniLottery");
        lottery.spinTime = 2f;
        // A flat curve at 1 means full speed for the whole spin.
        lottery.speedCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 1f));
        float[] starts = { -100f, 0f, 100f };
        foreach (float x in starts)
        {
            GameObject item = new GameObject("Item");
            item.transform.SetParent(lottery.transform, false);
            item.transform.localPosition = new Vector3(x, 0f, 0f);
            lottery.Items.Add(item);
        }
        System.Func<float[]> spun = () => lottery.Items.Select(i => i.transform.localPosition.x).ToArray();

        // It spins by itself: still for its first second, then moving right, wrapping within its
        // band; still again once the spin is over, until the next one 5 s after the first.
        Frames(0.9f);
        Assert.Equal(starts, spun());
        // 30 more frames bring the time to 1.4 s, in the middle of the spin.
        Frames(0.5f);
        Assert.NotEqual(starts, spun());
        Assert.All(spun(), x => Assert.InRange(x, -110f, 110f));
        // 108 more frames bring the time to 3.2 s, past the spin's end at 1 + 2 s.
        Frames(1.8f);
        float[] stopped = spun();
        // At 3.7 s nothing has moved since 3.2 s; by 6.2 s the second spin, due at 6 s, has moved
        // the items.
        Frames(0.5f);
        Assert.Equal(stopped, spun());
        Frames(2.5f);
        Assert.NotEqual(stopped, spun());
    }

    // The main menu's map as the game loads it: its layout's pickups, its fighters, and a background
    // layer of its own that the menu's load hands the camera to.
    [Fact]
    public void LayoutRespawnsPickupsHandFollowsTheWeaponAndParallaxLayerTrailsTheCamera()
    {
        GameHost host = GameRun.Boot(true);
        Assert.True(host.Until(() => GameObject.Find("Walls") != null, 10f));
        bool loaded = false;
        // |= keeps loaded true once the main menu's END phase has been seen, whatever later calls
        // pass.
        Singleton.ScenesManager.OnSceneLoad += (type, phase) => loaded |= type == ScenesManager.ESceneType.SCENE_MAIN_MENU && phase == ScenesManager.LevelStatePhase.END;
        ParallaxObject parallax = Make<ParallaxObject>("Parallax");
        // The layer is parented under Walls with false, so it keeps its zero local position.
        parallax.transform.SetParent(GameObject.Find("Walls").transform, false);
        parallax.influenceY = 0.5f;
        Assert.True(host.Until(() => loaded, 5f));
        host.Frame();

        // The layer follows the camera by a fraction of its move (0.12 of it at 60 fps, times its
        // influence), so on screen it drifts back against the camera's move.
        Transform cam = Camera.main.transform;
        Vector3 camStart = cam.position, start = parallax.transform.position;
        // Thirty frames of 0.1 each way move the camera 3 units right and 3 up. The layer should
        // then move 0.12 × 3 = 0.36 in x and, at influence 0.5, 0.06 × 3 = 0.18 in y.
        for (int i = 0; i < 30; i++)
        {
            cam.position += new Vector3(0.1f, 0.1f, 0f);
            host.Frame();
        }
        Assert.Equal(0.12f * (cam.position.x - camStart.x), parallax.transform.position.x - start.x, 2);
        Assert.Equal(0.06f * (cam.position.y - camStart.y), parallax.transform.position.y - start.y, 2);

        // The layout put one pickup at most on a spot, 1 to 3 weapons and up to 2 boosters; spots
        // freed are filled again, one of each kind a respawn period (none while it is long), up to
        // those counts.
        LayoutDescriptor layout = Object.FindObjectOfType<LayoutDescriptor>();
        // A spot counts for a kind when its SpawnPoint has that item type and is not free.
        System.Func<ItemManager.GettableItemType, int> pickups = type => layout.SpawnPoints.Count(p => p.GetComponent<SpawnPoint>().itemType == type && !p.GetComponent<SpawnPoint>().IsFree());
        Assert.All(layout.SpawnPoints, p => Assert.InRange(p.transform.childCount, 0, 1));
        Assert.InRange(pickups(ItemManager.GettableItemType.ITEM_WEAPON), 1, 3);
        Assert.InRange(pickups(ItemManager.GettableItemType.ITEM_BOOSTER), 0, 2);
        System.Func<int, int, bool> counts = (weapons, boosters) => pickups(ItemManager.GettableItemType.ITEM_WEAPON) == weapons && pickups(ItemManager.GettableItemType.ITEM_BOOSTER) == boosters;
        // Respawns are held off first, so the destroyed pickups stay gone for the (0, 0) check one
        // frame later.
        layout.weaponRespawnRate = layout.boosterRespawnRate = 1000f;
        foreach (GameObject point in layout.SpawnPoints)
        {
            if (point.transform.childCount > 0)
            {
                Object.Destroy(point.transform.GetChild(0).gameObject);
            }
        }
        host.Frame();
        Assert.True(counts(0, 0));
        // At 0.5 s a period, one weapon and one booster must come back within 0.6 s.
        layout.weaponRespawnRate = layout.boosterRespawnRate = 0.5f;
        Assert.True(host.Until(() => counts(1, 1), 0.6f));
        int frames = 0;
        // ++frames > 0 is always true; it only counts the predicate's calls until the counts move
        // away from (1, 1).
        Assert.True(host.Until(() => ++frames > 0 && !counts(1, 1), 0.6f));
        Assert.True(counts(2, 2));
        // 29..32 calls surround the 30 frames of a 0.5 s period at 60 fps.
        Assert.InRange(frames, 29, 32);
        Assert.True(host.Until(() => !counts(2, 2), 0.6f));
        // Boosters stop at 2 while weapons go on to 3, and a further 0.6 s, longer than a period,
        // adds none.
        Assert.True(counts(3, 2));
        host.Wait(0.6f);
        Assert.True(counts(3, 2));

        // A fighter's hand: its IK target sits on the held weapon's grip, the hand turned half
        // round from it; without a weapon both follow the animation's target.
        Character fighter = Object.FindObjectsOfType<Character>()[0];
        PositionConstraint ik = Make<PositionConstraint>("HandIK");
        ik.Player = fighter.gameObject;
        ik.hand = new GameObject("Hand");
        ik.animTarget = new GameObject("HandAnimTarget");
        ik.weaponTarget = new GameObject("HandWeaponTarget");
        foreach (GameObject part in new[] { ik.gameObject, ik.hand, ik.animTarget, ik.weaponTarget })
        {
            // All four parts go under the fighter with false, so their local values become
            // relative to it.
            part.transform.SetParent(fighter.transform, false);
        }
        ik.animTarget.transform.localPosition = new Vector3(0.3f, -0.5f, 0f);
        ik.animTarget.transform.localRotation = Quaternion.Euler(0f, 0f, 30f);
        host.Frame();
        GameObject weapon = fighter.AttachedWeapon;
        // A chain weapon is gripped at its AnchorObject, and any other weapon at its own
        // transform.
        GameObject grip = weapon.GetComponent<BaseChainWeapon>() != null ? weapon.GetComponent<BaseChainWeapon>().AnchorObject : weapon;
        Assert.True(fighter.GetComponent<CharacterAnimation>().IKhandsActive);
        Assert.Equal(0f, Vector3.Distance(grip.transform.position, ik.transform.position), 3);
        // Abs is needed because Turn reports a half turn as -180.
        Assert.Equal(180f, Mathf.Abs(Turn(grip.transform.eulerAngles.z, ik.hand.transform.eulerAngles.z)), 1);
        fighter.DetachWeapon();
        host.Frame();
        host.Frame();
        Assert.Equal(0f, Vector3.Distance(ik.animTarget.transform.position, ik.transform.position), 3);
        Assert.Equal(180f, Mathf.Abs(Turn(ik.animTarget.transform.eulerAngles.z, ik.hand.transform.eulerAngles.z)), 1);
    }
}
