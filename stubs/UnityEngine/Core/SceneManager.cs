// Stand-in for Unity's SceneManagement (UnityEngine.SceneManagement): scenes built by what the host registers.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        internal SceneData data;

        internal Scene(SceneData data)
        {
            this.data = data;
        }

        public string name
        {
            get { return data != null ? data.name : null; }
        }
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();

        public static int sceneCount
        {
            get { return PlayerLoop.scenes.Count; }
        }

        public static Scene GetSceneAt(int index)
        {
            if (index < 0 || index >= PlayerLoop.scenes.Count)
            {
                throw new ArgumentException("Index out of range");
            }
            return new Scene(PlayerLoop.scenes[index]);
        }

        public static Scene GetSceneByName(string name)
        {
            foreach (SceneData s in PlayerLoop.scenes)
            {
                if (s.name == name)
                {
                    return new Scene(s);
                }
            }
            return new Scene(null);
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (scene.data == null || !PlayerLoop.scenes.Contains(scene.data))
            {
                return false;
            }
            PlayerLoop.activeScene = scene.data;
            return true;
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            LoadSceneAsync(sceneName, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            AsyncOperation op = new AsyncOperation();
            Action builder;
            builders.TryGetValue(sceneName, out builder);
            PlayerLoop.AddPending(op, () => PlayerLoop.LoadSceneNow(sceneName, mode == LoadSceneMode.Single, builder));
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            // The scene is unloaded at once, before the op is even made. Unity unloads over later
            // frames, with the op's completion marking the end.
            PlayerLoop.UnloadScene(GetSceneByName(sceneName).data);
            AsyncOperation op = new AsyncOperation();
            PlayerLoop.AddPending(op, null);
            return op;
        }
    }
}
