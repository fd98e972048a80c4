// Stand-in for Unity's Resources and TextAsset (UnityEngine): text files, host-registered prefabs, blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] _bytes;

        public TextAsset()
        {
            _bytes = new byte[0];
        }

        internal TextAsset(byte[] bytes)
        {
            _bytes = bytes;
        }

        public string text
        {
            get
            {
                using (StreamReader reader = new StreamReader(new MemoryStream(_bytes), Encoding.UTF8, true))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }

    // TextAssets are read from the files under UnityStub.Engine.ResourcesRoot; GameObject prefabs come from what the
    // host registers; any other asset type is a blank placeholder (made by its (string name) or empty constructor).
    public static class Resources
    {
        private static readonly string[] Extensions = { ".xml", ".txt", ".bytes", ".json", ".csv", ".html", ".htm", ".yaml", ".fnt" };
        internal static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
        private static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        private static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        internal static void Reset()
        {
            prefabBuilders.Clear();
            prefabs.Clear();
            assets.Clear();
        }

        public static Object Load(string path)
        {
            GameObject prefab = LoadPrefab(path);
            if (prefab != null)
            {
                return prefab;
            }
            return LoadText(path);
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (systemTypeInstance == typeof(Object))
            {
                return Load(path);
            }
            if (systemTypeInstance == typeof(GameObject))
            {
                return LoadPrefab(path);
            }
            if (typeof(Component).IsAssignableFrom(systemTypeInstance))
            {
                GameObject prefab = LoadPrefab(path);
                return prefab != null ? prefab.GetComponent(systemTypeInstance) : null;
            }
            if (systemTypeInstance == typeof(TextAsset))
            {
                return LoadText(path);
            }
            if (!typeof(Object).IsAssignableFrom(systemTypeInstance) || systemTypeInstance.IsAbstract)
            {
                return null;
            }
            string key = systemTypeInstance.FullName + ":" + path;
            Object asset;
            if (!assets.TryGetValue(key, out asset))
            {
                string name = Path.GetFileName(path);
                ConstructorInfo named = systemTypeInstance.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new Type[] { typeof(string) }, null);
                asset = named != null ? (Object)named.Invoke(new object[] { name }) : (Object)Activator.CreateInstance(systemTypeInstance, true);
                asset.name = name;
                assets[key] = asset;
            }
            return asset;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            ResourceRequest request = new ResourceRequest();
            PlayerLoop.AddPending(request, () => request.asset = Load<T>(path));
            return request;
        }

        /// <summary>
        /// Frees nothing: the op only completes through the pending queue, and every cached prefab
        /// and asset stays in the dictionaries. Unity unloads assets that nothing references.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            PlayerLoop.AddPending(op, null);
            return op;
        }

        private static GameObject LoadPrefab(string path)
        {
            GameObject prefab;
            if (prefabs.TryGetValue(path, out prefab))
            {
                return prefab;
            }
            Func<GameObject> build;
            if (!prefabBuilders.TryGetValue(path, out build))
            {
                return null;
            }
            PlayerLoop.BeginDefer();
            PlayerLoop.building.Push(null);
            try
            {
                prefab = build();
                if (prefab != null)
                {
                    Transform root = prefab.transform.root;
                    root.gameObject.isAsset = true;
                    root.gameObject.sceneField = null;
                }
            }
            finally
            {
                PlayerLoop.building.Pop();
                PlayerLoop.EndDefer();
            }
            prefabs[path] = prefab;
            return prefab;
        }

        private static TextAsset LoadText(string path)
        {
            string file = FindFile(path);
            if (file == null)
            {
                return null;
            }
            string key = typeof(TextAsset).FullName + ":" + path;
            Object asset;
            if (!assets.TryGetValue(key, out asset))
            {
                asset = new TextAsset(File.ReadAllBytes(file));
                asset.name = Path.GetFileName(path);
                assets[key] = asset;
            }
            return (TextAsset)asset;
        }

        private static string FindFile(string path)
        {
            string full = Path.Combine(UnityStub.Engine.ResourcesRoot, path);
            // A path that already ends in the file's extension is found here. Unity expects the
            // extension left off and gives null for such a path.
            if (File.Exists(full))
            {
                return full;
            }
            foreach (string ext in Extensions)
            {
                if (File.Exists(full + ext))
                {
                    return full + ext;
                }
            }
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir))
            {
                return null;
            }
            string stem = Path.GetFileName(full);
            foreach (string f in Directory.GetFiles(dir, stem + ".*"))
            {
                if (Path.GetFileNameWithoutExtension(f) == stem)
                {
                    return f;
                }
            }
            return null;
        }
    }
}
