// Unity's part, and no more: sets the data folder and culture, registers the server stand-ins and
// every scene's and prefab's content, loads startScene, runs frames at a fixed 1/60 s and delivers
// the player's input. TimeMachine reads a real stopwatch, so frames are paced to real time.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameHost
{
    public const float FRAME_TIME = 1f / 60f;

    private readonly Stopwatch _clock = Stopwatch.StartNew();
    private long _frames;
    private readonly Dictionary<string, GameObject> _held = new Dictionary<string, GameObject>();
    private readonly HashSet<int> _fingers = new HashSet<int>();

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
        Console.WriteLine("> " + line);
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
            case "press":
                Pointer(Find(words[1]), true, true);
                Frame();
                break;
            case "hold":
                _held[words[1]] = Find(words[1]);
                Pointer(_held[words[1]], true, false);
                Frame();
                break;
            case "release":
                // The pointer goes up on the object it went down on, even if that was hidden since.
                Pointer(_held.ContainsKey(words[1]) ? _held[words[1]] : Find(words[1]), false, true);
                _held.Remove(words[1]);
                Frame();
                break;
            case "key":
                UnityStub.InputState.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true), words[2] == "down");
                Frame();
                break;
            case "mouse":
                UnityStub.InputState.mousePosition = new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture));
                Frame();
                break;
            case "touch":
                // A finger goes down, or moves if it is down.
                int finger = int.Parse(words[1], CultureInfo.InvariantCulture);
                Vector2 at = new Vector2(float.Parse(words[2], CultureInfo.InvariantCulture), float.Parse(words[3], CultureInfo.InvariantCulture));
                if (_fingers.Add(finger))
                {
                    UnityStub.InputState.BeginTouch(finger, at);
                }
                else
                {
                    UnityStub.InputState.MoveTouch(finger, at);
                }
                Frame();
                break;
            case "untouch":
                finger = int.Parse(words[1], CultureInfo.InvariantCulture);
                _fingers.Remove(finger);
                UnityStub.InputState.EndTouch(finger);
                Frame();
                break;
            case "drag":
                Drag(Find(words[1]), float.Parse(words[2], CultureInfo.InvariantCulture));
                break;
            case "contact":
                UnityStub.Contacts.Contact(Find(words[1]), Find(words[2]));
                Frame();
                break;
            case "pause":
            case "resume":
                UnityStub.Engine.SendToAll("OnApplicationPause", words[0] == "pause");
                Frame();
                break;
            case "show":
                Show();
                break;
            default:
                Console.WriteLine("unknown command: " + line);
                break;
        }
        return true;
    }

    // The active object of that name; the command fails when there is none.
    private static GameObject Find(string name)
    {
        GameObject go = GameObject.Find(name);
        if (go == null)
        {
            throw new ArgumentException("no active object named " + name);
        }
        return go;
    }

    // Pointer down and/or up (with its click) on an object, as the EventSystem delivers them.
    private static void Pointer(GameObject go, bool down, bool up)
    {
        PointerEventData data = PointerData(go);
        if (down)
        {
            ExecuteEvents.ExecuteHierarchy(go, data, ExecuteEvents.pointerDownHandler);
        }
        if (up)
        {
            ExecuteEvents.Execute(ExecuteEvents.GetEventHandler<IPointerUpHandler>(go), data, ExecuteEvents.pointerUpHandler);
            ExecuteEvents.Execute(ExecuteEvents.GetEventHandler<IPointerClickHandler>(go), data, ExecuteEvents.pointerClickHandler);
        }
    }

    private static PointerEventData PointerData(GameObject go)
    {
        PointerEventData data = new PointerEventData(EventSystem.current);
        data.position = new Vector2(Screen.width / 2f, Screen.height / 2f);
        data.pressPosition = data.position;
        data.pointerPress = go;
        data.rawPointerPress = go;
        data.pointerPressRaycast = new RaycastResult { gameObject = go };
        data.eligibleForClick = true;
        data.clickCount = 1;
        return data;
    }

    // A fling of DX pixels in one frame on a drag handler.
    private void Drag(GameObject go, float dx)
    {
        PointerEventData data = PointerData(go);
        GameObject target = ExecuteEvents.GetEventHandler<IDragHandler>(go);
        data.pointerDrag = target;
        ExecuteEvents.Execute(target, data, ExecuteEvents.initializePotentialDrag);
        ExecuteEvents.Execute(target, data, ExecuteEvents.beginDragHandler);
        data.dragging = true;
        data.delta = new Vector2(dx, 0f);
        data.position += data.delta;
        ExecuteEvents.Execute(target, data, ExecuteEvents.dragHandler);
        Frame();
        data.delta = Vector2.zero;
        ExecuteEvents.Execute(target, data, ExecuteEvents.endDragHandler);
        Frame();
    }

    // The loaded scenes, the main camera, the fighters, the popups shown and the texts on screen.
    private static void Show()
    {
        Console.WriteLine("scenes: " + string.Join(", ", UnityStub.Engine.LoadedScenes));
        if (Camera.main != null)
        {
            Console.WriteLine("camera: " + Camera.main.transform.position + " size " + Camera.main.orthographicSize.ToString("F2", CultureInfo.InvariantCulture));
        }
        foreach (Character fighter in UnityEngine.Object.FindObjectsOfType<Character>())
        {
            Console.WriteLine("fighter: " + fighter.name + " at " + fighter.transform.position + " holding " + (fighter.AttachedWeapon != null ? fighter.AttachedWeapon.name : "nothing"));
        }
        foreach (BasePopup popup in UnityEngine.Object.FindObjectsOfType<BasePopup>())
        {
            Console.WriteLine("popup: " + popup.name);
        }
        foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
        {
            if (!string.IsNullOrEmpty(text.text))
            {
                Console.WriteLine("text: " + text.name + " = " + text.text);
            }
        }
    }

    public void Quit()
    {
        UnityStub.Engine.SendToAll("OnApplicationQuit", null);
    }
}
