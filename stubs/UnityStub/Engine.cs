// Host-facing driver of the engine stand-in (no Unity counterpart): frames, scene and prefab content, reset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace UnityStub
{
    public static class Engine
    {
        private static string _resourcesRoot;

        // Folder Resources.Load reads TextAssets from.
        public static string ResourcesRoot
        {
            get { return _resourcesRoot ?? Path.Combine(AppContext.BaseDirectory, "Resources"); }
            set { _resourcesRoot = value; }
        }

        // Every address Application.OpenURL was asked to open.
        public static readonly List<string> OpenedUrls = new List<string>();

        // Exceptions the game threw inside messages, coroutines and invokes (logged, as Unity does).
        public static IList<Exception> LoggedExceptions
        {
            get { return PlayerLoop.exceptions; }
        }

        // Names of the loaded scenes, in load order.
        public static List<string> LoadedScenes
        {
            get
            {
                List<string> names = new List<string>();
                foreach (SceneData s in PlayerLoop.scenes)
                {
                    names.Add(s.name);
                }
                return names;
            }
        }

        // Clears every static state of the stand-ins: the engine's and every static ResetStub() in this assembly.
        public static void Reset()
        {
            PlayerLoop.Reset();
            Time.Reset();
            Resources.Reset();
            SceneManager.builders.Clear();
            OpenedUrls.Clear();
            _resourcesRoot = null;
            Application.Reset();
            foreach (Type type in typeof(Engine).Assembly.GetTypes())
            {
                if (type.ContainsGenericParameters)
                {
                    continue;
                }
                MethodInfo m = type.GetMethod("ResetStub", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (m != null)
                {
                    m.Invoke(null, null);
                }
            }
        }

        // One frame of Unity's player loop: pending loads, Start, fixed steps, Update, invokes, coroutines,
        // LateUpdate, end-of-frame coroutines, destroys.
        public static void Frame(float dt)
        {
            PlayerLoop.Frame(dt);
        }

        public static void RegisterScene(string name, Action builder)
        {
            SceneManager.builders[name] = builder;
        }

        public static void RegisterPrefab(string path, Func<GameObject> build)
        {
            Resources.prefabBuilders[path] = build;
        }

        // Calls the method on every component of go that has it (0 or 1 parameter), as Unity sends a message.
        public static void SendMessageTo(GameObject go, string method, object arg = null)
        {
            if (go == null || !go.IsLive)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                if (!c.destroyed)
                {
                    PlayerLoop.Send(c, method, arg);
                }
            }
        }

        // Sends a message to every active object (OnApplicationPause, OnApplicationQuit).
        public static void SendToAll(string method, object arg)
        {
            foreach (GameObject go in PlayerLoop.objects.ToArray())
            {
                SendMessageTo(go, method, arg);
            }
        }
    }
}
