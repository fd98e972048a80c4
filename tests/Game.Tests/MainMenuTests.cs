/*
 * Checks the main menu that a fresh start ends in. The first test looks at the loaded scenes, the
 * two AI-driven fighters moving in the background and the likes label read from the profile. The
 * second test checks that pausing the host schedules device reminders and resuming clears them.
 */
using System.Linq;
using Prime31;
using UnityEngine;
using Xunit;

public class MainMenuTests
{
    [Fact]
    public void StartEndsInTheMainMenuWithItsBackgroundFightAndTheLikesCounter()
    {
        GameHost host = GameRun.Fresh();

        var scenes = UnityStub.Engine.LoadedScenes;
        Assert.DoesNotContain("startScene", scenes);
        Assert.DoesNotContain("initScene", scenes);
        Assert.Contains("sharedScene", scenes);
        Assert.Contains("mainMenuScene", scenes);
        // At least one map from the config's "maps" category must be loaded as a scene, matched by
        // its collectibleId.
        Assert.Contains(Singleton.DataManager.ConfigManager.Viewer.GetItemListFromCategoryByName("maps"), map => scenes.Contains(map.collectibleId));
        Assert.Equal(ScenesManager.ESceneType.SCENE_MAIN_MENU, Singleton.ScenesManager.GetSceneType());
        Character[] fighters = Object.FindObjectsOfType<Character>();
        Assert.Equal(2, fighters.Length);
        Assert.All(fighters, f => Assert.NotNull(f.GetComponent<AIinputControl>()));
        Vector3[] before = fighters.Select(f => f.transform.position).ToArray();
        host.Wait(1f);
        // Each fighter must have moved more than 0.1 units in that second.
        Assert.All(fighters.Select((f, i) => (f.transform.position - before[i]).magnitude), moved => Assert.True(moved > 0.1f));
        Assert.Equal(Singleton.DataManager.ProfileManager.Viewer.GetSoftCurrencyCount().ToString(), Object.FindObjectOfType<PlayerLikesControl>().LikesCountLabel.text);
    }

    [Fact]
    public void PauseSchedulesTheRemindersAndResumeCancelsThem()
    {
        GameHost host = GameRun.Fresh();

        host.Command("pause");
        // The pause has to leave reminders in the stub's schedule, and the resume right after has
        // to empty it again.
        Assert.NotEmpty(EtceteraAndroid.StubScheduled);
        host.Command("resume");
        Assert.Empty(EtceteraAndroid.StubScheduled);
    }
}
