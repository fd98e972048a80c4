using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BehaviourTests
{
    private const float DT = 1f / 60f;

    private static void Frames(float seconds)
    {
        for (float t = 0f; t < seconds - 0.0001f; t += DT)
        {
            UnityStub.Engine.Frame(DT);
        }
    }

    private static T Make<T>(string name, params System.Type[] others) where T : Component
    {
        GameObject go = new GameObject(name);
        foreach (System.Type type in others)
        {
            go.AddComponent(type);
        }
        return go.AddComponent<T>();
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
        Frames(0.25f);

        // Rotation at speed degrees per second; the shake tilts; the pulse grows; the blink moves
        // toward its end with its alpha from the curve; the like drifts left; the camera's move
        // pulls the backgrounds the other way, the nearer layer more.
        Assert.InRange(Angle(rotate.transform), 20f, 25f);
        Assert.NotEqual(0f, shake.transform.localRotation.eulerAngles.z);
        Assert.InRange(pulse.transform.localScale.x, 1.3f, 1.7f);
        Assert.InRange(blink.transform.position.x, 1f, 5f);
        Assert.InRange(blink.blinkGraphic.color.a, 0.2f, 0.99f);
        Assert.InRange(like.transform.localPosition.x, -1f, -0.5f);
        Transform[] layers = parallax.backgrounds;
        Assert.True(layers[0].position.x < 0f && layers[1].position.x < layers[0].position.x);

        Quaternion noiseRotation = noise.transform.localRotation;
        Rect uv = noise.GetComponent<RawImage>().uvRect;
        Assert.Contains(Mathf.RoundToInt(noiseRotation.eulerAngles.z), new[] { 0, 90, 180, 270, 360 });
        UnityStub.Engine.Frame(DT);
        Assert.NotEqual(uv, noise.GetComponent<RawImage>().uvRect);

        Frames(1f);
        Assert.InRange(Angle(rotate.transform), 110f, 117f);
        Assert.True(shaken);
        Assert.Equal(0f, shake.transform.localRotation.eulerAngles.z, 3);
        Assert.Equal(1, pulseMax);
        Assert.Equal(PulseBehaviour.PulseState.IDLE, pulse.GetPulseState());
        Assert.Equal(1f, pulse.transform.localScale.x, 3);
        Assert.Same(blink.gameObject, blinkEnd);
        Assert.Equal(10f, blink.transform.position.x, 3);
        Assert.True(like == null);
    }
}
