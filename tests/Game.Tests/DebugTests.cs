/*
 * Drives the debug popup and the diagnostics behind it: unlocking every collectible, god mode,
 * pixelation, clearing the profile, winning a mission, benchmark AI fights and adapting resolution
 * to frame rate. It also checks the camera's follow zoom, mouse panning and pinch zoom. Each test
 * starts from GameRun.Menu or GameRun.Fresh and feeds input as host.Command strings. Time moves
 * forward through host.Until polling, host.Wait or single host.Frame steps, and the results are
 * then read back from the Singleton managers.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DebugTests
{
    /// <summary>
    /// Reads the caption of the child named Text under the given debug popup button. Transform.Find
    /// returns null for a missing path, so a renamed button fails here with a null reference.
    /// </summary>
    private static string Label(string button)
    {
        return Singleton.GuiManager.DebugPopup.transform.Find(button + "/Text").GetComponent<Text>().text;
    }

    [Fact]
    public void DebugPanelUnlocksEverythingSetsGodModePixelatesAndClearsTheProfile()
    {
        GameHost host = GameRun.Menu();
        DataManager.ConfigDataManager.ConfigDataViewer config = Singleton.DataManager.ConfigManager.Viewer;
        DataManager.ProfileDataManager.ProfileDataViewer profile = Singleton.DataManager.ProfileManager.Viewer;
        // This precondition makes sure at least one hero is locked, so ButtonClaimAll has
        // something to change.
        Assert.Contains(config.GetItemListFromCategoryByName("characters"), c => !profile.IsItemAlreadyInPlayersCollection(c.collectibleId, "characters"));

        host.Command("press DebugButton");
        Assert.True(Singleton.GuiManager.DebugPopup.gameObject.activeInHierarchy);

        host.Command("press ButtonClaimAll");
        Assert.All(config.GetItemListFromCategoryByName("characters"), c => Assert.True(profile.IsItemAlreadyInPlayersCollection(c.collectibleId, "characters")));
        Assert.All(config.GetItemListFromCategoryByName("maps"), m => Assert.True(profile.IsItemAlreadyInPlayersCollection(m.collectibleId, "maps")));

        host.Command("press ButtonGodMode");
        Assert.True(Singleton.DebugManager.IsGodModeSet());
        Assert.Equal("God Mode (On)", Label("ButtonGodMode"));

        PixelateEffect pixelate = Singleton.CameraManager.GameCamera.GetComponent<PixelateEffect>();
        // The size is read before any toggle, so one Plus press must show size + 1. For example, 4
        // becomes "Size: 5".
        int size = pixelate.GetPixelSize();
        host.Command("press ButtonPixelate");
        host.Command("press ButtonPixelatePlus");
        Assert.True(pixelate.GetPixelate());
        Assert.Equal("Pixelate (On) Size: " + (size + 1), Label("ButtonPixelate"));

        host.Wait(0.2f);
        // The Profile folder must exist before ButtonClear, so its absence afterwards shows that
        // the clear deleted it.
        Assert.True(Directory.Exists(Path.Combine(GameRun.DataPath, "Profile")));
        host.Command("press ButtonClear");
        Assert.False(Directory.Exists(Path.Combine(GameRun.DataPath, "Profile")));
        // After the restart the viewer is fetched again from Singleton instead of reusing the
        // profile variable, so the assertions read the reloaded profile.
        GameRun.Again();
        Assert.Equal(DataManager.ProfileDataManager.TutorialStatusEnum.NOT_STARTED, Singleton.DataManager.ProfileManager.Viewer.GetTutorialStatus());
        Assert.Contains(config.GetItemListFromCategoryByName("characters"), c => !Singleton.DataManager.ProfileManager.Viewer.IsItemAlreadyInPlayersCollection(c.collectibleId, "characters"));
    }

    [Fact]
    public void DebugPanelWinsTheMatchInABattleAndOpensTheTutorial()
    {
        GameHost host = GameRun.Menu();
        host.Command("press PlayButton");
        Assert.True(host.Until(() => UnityStub.Engine.LoadedScenes.Contains("gameModeChooseScene"), 5f));
        host.Command("press MissionsSelectButton");
        Assert.True(host.Until(() => UnityStub.Engine.LoadedScenes.Contains("missionsScene"), 5f));
        host.Wait(0.5f);
        host.Command("press ChooseMissionButton");
        // The battle counts as ready only when both fighters exist and the scene type is battle,
        // and the test allows it up to 8 seconds.
        Assert.True(host.Until(() => Object.FindObjectsOfType<Character>().Length == 2 && Singleton.ScenesManager.GetSceneType() == ScenesManager.ESceneType.SCENE_BATTLE, 8f));
        // The mission id is read before the win, so the same mission is checked as not completed
        // and then as completed.
        string mission = Singleton.GameManager.CurrentObjective.MissionID;
        Assert.NotEqual(DataManager.ProfileDataManager.MissionStatusEnum.COMPLETED, Singleton.DataManager.ProfileManager.Viewer.GetMissionStatus(mission));

        host.Command("press DebugButton");
        host.Command("press ButtonWinMatch");
        Assert.Equal(DataManager.ProfileDataManager.MissionStatusEnum.COMPLETED, Singleton.DataManager.ProfileManager.Viewer.GetMissionStatus(mission));
        Assert.True(Singleton.GuiManager.RewardPopup.gameObject.activeInHierarchy);

        host.Command("press TutorialScene");
        Assert.True(host.Until(() => UnityStub.Engine.LoadedScenes.Contains("tutorialKnowHow"), 8f));
        Assert.Equal(ScenesManager.ESceneType.SCENE_TUTORIAL, Singleton.ScenesManager.GetSceneType());
    }

    [Fact]
    public void BenchmarkRunsAnAiFightOfTheFirstTwoCharactersInGodModeAndChartsIt()
    {
        GameHost host = GameRun.Fresh();
        // An odd count of characters.
        var characters = Singleton.DataManager.ConfigManager.Viewer.GetItemListFromCategoryByName("characters");
        // Keeping only the first three characters makes the benchmark's pairings predictable:
        // first with second, then first with third. The list still has an odd count.
        characters.RemoveRange(3, characters.Count - 3);
        host.Command("press DebugButton");
        host.Command("press ButtonBenchmark");
        Assert.True(host.Until(() => UnityStub.Engine.LoadedScenes.Contains("Map_01_01") && Object.FindObjectsOfType<Character>().Length == 2, 8f));

        Assert.True(Singleton.DebugManager.IsGodModeSet());
        Assert.Equal(GameManager.GameMode.AI_VS_AI, Singleton.GameManager.currentGameMode);
        Character[] fighters = Object.FindObjectsOfType<Character>();
        // Both id lists are sorted, so either fighter may hold either character.
        Assert.Equal(new[] { characters[0].collectibleId, characters[1].collectibleId }.OrderBy(id => id), fighters.Select(f => f.CharacterId).OrderBy(id => id));
        Assert.All(fighters, f => Assert.NotNull(f.GetComponent<AIinputControl>()));

        // The chart outlives the menu scene it was made in, and samples about twice a second.
        host.Wait(1.2f);
        // Unity adds "(Clone)" to the name of an instantiated object.
        GameObject benchmark = GameObject.Find("Benchmark(Clone)");
        Assert.NotNull(benchmark);
        // Every chart has a LineRenderer under Background and a TextMesh under Labels, named after
        // the chart plus "label".
        foreach (string chart in new[] { "fps", "camera zoom", "particles sys", "particles", "GC mem" })
        {
            Assert.NotNull(benchmark.transform.Find("Background/" + chart).GetComponent<LineRenderer>());
            Assert.StartsWith(chart + ": ", benchmark.transform.Find("Labels/" + chart + "label").GetComponent<TextMesh>().text);
        }
        float zoom = GameObject.Find("MainCamera").GetComponent<Camera>().orthographicSize;
        // The zoom label uses two decimals, so an orthographic size of 6.5 must read "camera zoom:
        // 6.50".
        Assert.Equal(string.Format("camera zoom: {0:F2}", zoom), benchmark.transform.Find("Labels/camera zoomlabel").GetComponent<TextMesh>().text);
        Assert.True(Singleton.BenchmarkManager.IsStarted());

        // After its 30 s the next fight pairs the last character with the first.
        string[] next = { characters[0].collectibleId, characters[2].collectibleId };
        // The wait of 32 s covers the 30 s fight plus a margin for the next pair to spawn.
        Assert.True(host.Until(() => Object.FindObjectsOfType<Character>().Select(f => f.CharacterId).OrderBy(id => id).SequenceEqual(next.OrderBy(id => id)), 32f));
    }

    [Fact]
    public void ResolutionIsHalvedOnlyWhenTheThirdSlowPeriodInARowIsMeasured()
    {
        GameHost host = GameRun.Fresh();
        List<float> fps = new List<float>();
        List<int> widths = new List<int>();
        // Each report records the screen width at the moment of the reading, so the test can tell
        // which readings came before the halving.
        Singleton.PerformanceManager.onCurrentFPS += f => { fps.Add(f); widths.Add(Screen.width); };
        // From full resolution and a fast period (which clears the count of slow ones).
        Singleton.PerformanceManager.IncreaseResolution();
        int native = Screen.width;
        // It waits for a reading of at least 30 fps, which gives a fast baseline for the count of
        // slow periods.
        Assert.True(host.Until(() => fps.Count > 0 && fps[fps.Count - 1] >= 30f, 5f));
        int start = fps.Count;

        // Frames of about 60 ms (the manager reads the real clock): about 16 fps.
        for (float t = 0f; t < 6f && Screen.width == native; t += 0.06f)
        {
            Thread.Sleep(60);
            host.Frame();
        }
        int run = 0;
        for (int i = start; i < fps.Count; i++)
        {
            // run counts the slow readings in a row and drops back to 0 on any reading of 30 fps
            // or more.
            run = fps[i] < 30f ? run + 1 : 0;
            // The width is still native at every reading, even the third slow one, so the halving
            // takes effect after that report.
            Assert.Equal(native, widths[i]);
            // A third slow reading may appear only as the last reading. With readings of 16, 16,
            // 16, run goes 1, 2, 3 and reaches 3 only at the end.
            Assert.True(run < 3 || i == fps.Count - 1);
        }
        Assert.Equal(3, run);
        // For example, a native width of 1280 becomes 640.
        Assert.Equal(native / 2, Screen.width);
        Assert.Equal(2, Singleton.PerformanceManager.GetResolutionDivider());
    }

    [Fact]
    public void AFollowedTargetThatStopsTakesTheCameraBackToItsLeastSizeAndACameraNeedsNoMainTag()
    {
        GameHost host = GameRun.Fresh();
        BaseCamera camera = GameObject.Find("MainCamera").GetComponent<BaseCamera>();
        Camera cam = camera.GetComponent<Camera>();

        // Followed at a speed of 10 the camera zooms out with it (least size 6 + 0.5 a unit of
        // speed); once the target stops, the camera goes back to its least size.
        Rigidbody2D target = new GameObject("Target").AddComponent<Rigidbody2D>();
        target.gravityScale = 0f;
        target.velocity = new Vector2(10f, 0f);
        camera.SetTarget(target, 0.5f, 1f, 0.2f);
        host.Frame();
        // A speed of 10 × 0.5 adds 5 to the least size after a single frame. The check uses 3
        // decimals.
        Assert.Equal(camera.GetMinOrthoSize() + 5f, cam.orthographicSize, 3);
        target.velocity = Vector2.zero;
        host.Wait(0.1f);
        // 0.1 s is enough for the size to settle back to the least size once the speed is zero.
        Assert.Equal(camera.GetMinOrthoSize(), cam.orthographicSize, 3);

        // A scene with no main camera: a camera of its own still takes its zoom range.
        host.Command("press ShopButton");
        // Camera.main is null when no camera carries the MainCamera tag.
        Assert.True(host.Until(() => Singleton.ScenesManager.GetSceneType() == ScenesManager.ESceneType.SCENE_SHOP && Camera.main == null, 5f));
        GameObject own = new GameObject("OwnCamera");
        own.AddComponent<Camera>().orthographicSize = 10f;
        BaseCamera ownCamera = own.AddComponent<BaseCamera>();
        // The curve is set before the first frame the new BaseCamera runs.
        ownCamera.linearCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        host.Frame();
        ownCamera.ResetCameraState(4f, 8f, new Vector2(-40f, -20f), new Vector2(40f, 20f));
        host.Frame();
        // The size started at 10, and after the reset it must end at 8, the top of the 4–8 range.
        Assert.Equal(8f, own.GetComponent<Camera>().orthographicSize, 3);
    }

    [Fact]
    public void MouseSlideAndPinchPanAndZoomTheCameraWithinItsBounds()
    {
        GameHost host = GameRun.Fresh();
        Camera cam = GameObject.Find("MainCamera").GetComponent<Camera>();
        BaseCameraOperator op = cam.GetComponent<BaseCameraOperator>();
        Vector2 min = op.cameraBoundsMinXY, max = op.cameraBoundsMaxXY;
        // The whole view inside the bounds, the size within the zoom range.
        System.Action inside = () =>
        {
            Vector3 p = cam.transform.position;
            float h = cam.orthographicSize, w = h * cam.aspect;
            Assert.InRange(p.x - w, min.x - 0.01f, max.x);
            Assert.InRange(p.x + w, min.x, max.x + 0.01f);
            Assert.InRange(p.y - h, min.y - 0.01f, max.y);
            Assert.InRange(p.y + h, min.y, max.y + 0.01f);
            Assert.InRange(h, op.zoomMin - 0.001f, op.zoomMax + 0.001f);
        };
        Vector3 start = cam.transform.position;
        float ortho = cam.orthographicSize;

        // A mouse drag 100 px to the left pans the camera right by as much world.
        host.Command("mouse 640 360");
        host.Command("key Mouse0 down");
        host.Command("mouse 540 360");
        // World units per pixel are 2 · ortho / Screen.height. With ortho 5 and a height of 720,
        // the 100 px drag moves the camera 1.389 units.
        Assert.Equal(start.x + 100f * 2f * ortho / Screen.height, cam.transform.position.x, 3);
        for (int i = 1; i <= 20; i++)
        {
            // Each step moves the mouse 100 px further left and down, far past the bounds, so the
            // camera must end clamped at the max corner.
            host.Command("mouse " + (540 - 100 * i) + " " + (360 - 100 * i));
            inside();
        }
        Assert.Equal(max.x - ortho * cam.aspect, cam.transform.position.x, 2);
        Assert.Equal(max.y - ortho, cam.transform.position.y, 2);
        host.Command("key Mouse0 up");
        // After release, 30 more frames check that any leftover motion still stays inside the
        // bounds.
        for (int i = 0; i < 30; i++)
        {
            host.Frame();
            inside();
        }

        // Two fingers spreading zoom in down to the least size, closing zoom out to the largest.
        host.Command("touch 0 600 360");
        host.Command("touch 1 680 360");
        for (int i = 1; i <= 10; i++)
        {
            host.Command("touch 0 " + (600 - 30 * i) + " 360");
            host.Command("touch 1 " + (680 + 30 * i) + " 360");
            Assert.True(cam.orthographicSize < ortho);
            inside();
        }
        Assert.Equal(op.zoomMin, cam.orthographicSize, 3);
        // Closing the fingers back to their starting 80 px gap must zoom out all the way to
        // zoomMax, beyond the starting size.
        for (int i = 9; i >= 0; i--)
        {
            host.Command("touch 0 " + (600 - 30 * i) + " 360");
            host.Command("touch 1 " + (680 + 30 * i) + " 360");
            inside();
        }
        Assert.Equal(op.zoomMax, cam.orthographicSize, 3);
        // Lifting both fingers must leave the camera within its bounds.
        host.Command("untouch 0");
        host.Command("untouch 1");
        inside();
    }
}
