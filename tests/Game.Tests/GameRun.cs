// Starts the game through the host's own boot for a test: a fresh data folder, the stand-ins reset.
using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class GameRun
{
    // The game fixes its data paths once a process (PathData), so every test gets the same folder,
    // emptied before it starts.
    public static readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);

    public static GameHost Fresh(float seconds)
    {
        if (Directory.Exists(DataPath))
        {
            Directory.Delete(DataPath, true);
        }
        return Again(seconds);
    }

    // A new start on the data folder as the last run left it.
    public static GameHost Again(float seconds)
    {
        GameHost host = GameHost.Boot(DataPath);
        host.Wait(seconds);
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
        GameHost host = Fresh(8f);
        Singleton.DataManager.ProfileManager.Writer.SetTutorialStatus(DataManager.ProfileDataManager.TutorialStatusEnum.TUTORIAL_DONE);
        return host;
    }
}
