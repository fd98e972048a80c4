// Unity's part, and no more: sets the data folder and culture, registers the server stand-ins and
// every scene's and prefab's content, loads startScene, runs frames at a fixed 1/60 s and delivers
// the player's input. TimeMachine reads a real stopwatch, so frames are paced to real time.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameHost
{
    public const float FRAME_TIME = 1f / 60f;

    private readonly Stopwatch _clock = Stopwatch.StartNew();
    private long _frames;

    // Starts the game from startScene, as the player does. A dataPath gives the game its own data folder.
    public static GameHost Boot(string dataPath = null)
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.InvariantCulture;
        Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
        if (dataPath != null)
        {
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
        }

        UnityStub.Engine.Reset();
        UnityStub.Servers.GameServer.Register();
        UnityStub.Servers.VoteServer.Register();
        Scenes.Register();
        SceneManager.LoadScene("startScene");
        return new GameHost();
    }

    // One frame, paced so that the game's stopwatch and the engine's time agree.
    public void Frame()
    {
        UnityStub.Engine.Frame(FRAME_TIME);
        UnityStub.InputState.EndFrame();
        _frames++;
        long due = (long)(_frames * FRAME_TIME * 1000.0);
        long now = _clock.ElapsedMilliseconds;
        if (due > now)
        {
            Thread.Sleep((int)(due - now));
        }
    }

    public void Wait(float seconds)
    {
        int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / FRAME_TIME));
        for (int i = 0; i < frames; i++)
        {
            Frame();
        }
    }

    // Runs one command line; false once the player quits.
    public bool Command(string line)
    {
        string[] words = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return true;
        }
        switch (words[0])
        {
            case "wait":
                Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
                break;
            case "quit":
                return false;
            default:
                Console.WriteLine("unknown command: " + line);
                break;
        }
        return true;
    }

    public void Quit()
    {
        UnityStub.Engine.SendToAll("OnApplicationQuit", null);
    }
}
