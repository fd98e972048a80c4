// Starts the game through the host's own boot for a test: a fresh data folder, the stand-ins reset.
// After every test: the game logged no exception.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Xunit.Sdk;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: NoLoggedException]

public static class GameRun
{
    // The game fixes its data paths once a process (PathData), so every test gets the same folder,
    // emptied before it starts.
    public static readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);

    // A new start on an emptied data folder, until the main menu is up.
    public static GameHost Fresh()
    {
        return Boot(true).UntilMenu();
    }

    // A new start on the data folder as the last run left it, until the main menu is up.
    public static GameHost Again()
    {
        return Boot(false).UntilMenu();
    }

    // The boot alone, for a test that follows the start itself; fresh: on an emptied data folder.
    public static GameHost Boot(bool fresh)
    {
        if (fresh && Directory.Exists(DataPath))
        {
            Directory.Delete(DataPath, true);
        }
        return GameHost.Boot(DataPath);
    }

    // Runs until the main menu is up: its scene loaded with its PlayButton, the start scene gone.
    public static GameHost UntilMenu(this GameHost host)
    {
        Assert.True(host.Until(() => Singleton.IsValid && Singleton.ScenesManager.GetSceneType() == ScenesManager.ESceneType.SCENE_MAIN_MENU
            && GameObject.Find("PlayButton") != null && !UnityStub.Engine.LoadedScenes.Contains("startScene"), 15f));
        return host;
    }

    // Runs frames until the condition holds, for at most that long; true when it held.
    public static bool Until(this GameHost host, Func<bool> condition, float seconds)
    {
        for (float waited = 0f; !condition(); waited += GameHost.FRAME_TIME)
        {
            if (waited >= seconds)
            {
                return false;
            }
            host.Frame();
        }
        return true;
    }

    // A new player past the tutorial, in the main menu.
    public static GameHost Menu()
    {
        GameHost host = Fresh();
        Singleton.DataManager.ProfileManager.Writer.SetTutorialStatus(DataManager.ProfileDataManager.TutorialStatusEnum.TUTORIAL_DONE);
        return host;
    }

    // Until the round's fighters are ready and its warm-up (time stopped) is over.
    public static void NextRound(this GameHost host, Func<bool> ready)
    {
        Assert.True(host.Until(() => ready() && Singleton.GameManager.RoundWarmUpTimer.IsTimerRunning, 15f));
        Assert.Equal(0f, Time.timeScale);
        Assert.True(host.Until(() => !Singleton.GameManager.RoundWarmUpTimer.IsTimerRunning, 3f));
        Assert.Equal(1f, Time.timeScale);
    }

    // ... against that enemy.
    public static void NextRound(this GameHost host, string enemy)
    {
        host.NextRound(() => GameObject.Find(enemy) != null);
    }

    // That fighter is there with its weapon (started).
    public static bool Armed(string fighter)
    {
        GameObject go = GameObject.Find(fighter);
        return go != null && go.GetComponent<Character>().AttachedWeapon != null;
    }

    public static GameManager.BaseObjectiveDescription Objective
    {
        get { return Singleton.GameManager.CurrentObjective; }
    }

    public static SummaryPopup Summary
    {
        get { return (SummaryPopup)Singleton.GuiManager.SummaryPopup; }
    }

    public static DataManager.ProfileDataManager.ProfileDataViewer Profile
    {
        get { return Singleton.DataManager.ProfileManager.Viewer; }
    }

    public static int Likes()
    {
        return Profile.GetSoftCurrencyCount();
    }

    public static bool Shown(BasePopup popup)
    {
        return popup.gameObject.activeInHierarchy;
    }

    // A text on screen.
    public static bool Shown(string text)
    {
        return UnityEngine.Object.FindObjectsOfType<Text>().Any(t => t.text == text);
    }
}

// Fails a test after which the game's logged exceptions are not empty; a test that causes one on purpose
// checks and clears them itself.
[AttributeUsage(AttributeTargets.Assembly)]
public class NoLoggedExceptionAttribute : BeforeAfterTestAttribute
{
    public override void After(MethodInfo methodUnderTest)
    {
        Assert.Empty(UnityStub.Engine.LoggedExceptions);
    }
}
