// Stand-in for Unity's GameObject (UnityEngine): name, tag, layer, active state and its components.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal SceneData sceneField;
        internal bool isAsset;
        private bool _activeSelf = true;
        private string _tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            Transform t = new Transform();
            t.gameObject = this;
            components.Add(t);
            sceneField = PlayerLoop.CurrentScene;
            PlayerLoop.objects.Add(this);
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// Any int is accepted here, whereas Unity requires a layer from 0 to 31.
        /// </summary>
        public int layer { get; set; }

        public string tag
        {
            get { return _tag; }
            // Any tag is accepted in this stub; Unity throws for a tag that is not defined.
            set { _tag = value; }
        }

        public bool activeSelf
        {
            get { return _activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parentField)
                {
                    if (!t.gameObject._activeSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        // Active in a scene: what receives messages (a prefab asset never does).
        internal bool IsLive
        {
            get
            {
                if (destroyed)
                {
                    return false;
                }
                Transform t = transform;
                while (true)
                {
                    if (!t.gameObject._activeSelf)
                    {
                        return false;
                    }
                    if (t.parentField == null)
                    {
                        return !t.gameObject.isAsset;
                    }
                    t = t.parentField;
                }
            }
        }

        internal SceneData SceneOfRoot
        {
            get { return transform.root.gameObject.sceneField; }
        }

        public void SetActive(bool value)
        {
            // On a destroyed object this returns quietly, where Unity throws a
            // MissingReferenceException.
            if (_activeSelf == value || destroyed)
            {
                return;
            }
            _activeSelf = value;
            PlayerLoop.SyncTree(this);
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform))
            {
                return null;
            }
            if (componentType == typeof(RectTransform))
            {
                RectTransform existing = transform as RectTransform;
                return existing != null ? existing : RectTransform.Replace(transform);
            }
            // Only the first type of each RequireComponent is added in this stub; Unity also adds
            // the types in m_Type1 and m_Type2.
            foreach (RequireComponent required in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (required.m_Type0 != null && GetComponent(required.m_Type0) == null)
                {
                    AddComponent(required.m_Type0);
                }
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            AttachComponent(c);
            PlayerLoop.SyncObject(this);
            return c;
        }

        internal void AttachComponent(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            PlayerLoop.components.Add(c);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in components)
            {
                if (c is T)
                {
                    found.Add((T)(object)c);
                }
            }
            return found.ToArray();
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] found = GetComponentsInChildren<T>(includeInactive, true);
            return found.Length > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive, false);
        }

        private T[] GetComponentsInChildren<T>(bool includeInactive, bool firstOnly)
        {
            List<T> found = new List<T>();
            List<GameObject> tree = new List<GameObject>();
            PlayerLoop.Collect(transform, tree);
            foreach (GameObject go in tree)
            {
                if (!includeInactive && !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.components)
                {
                    if (c is T)
                    {
                        found.Add((T)(object)c);
                        if (firstOnly)
                        {
                            return found.ToArray();
                        }
                    }
                }
            }
            return found.ToArray();
        }

        // Only active objects are searched, as in the Unity versions without includeInactive.
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parentField)
            {
                if (!t.gameObject.activeInHierarchy)
                {
                    continue;
                }
                T c = t.gameObject.GetComponent<T>();
                if (c != null)
                {
                    return c;
                }
            }
            return default(T);
        }

        // ---- find ----
        public static GameObject Find(string name)
        {
            if (name == null)
            {
                return null;
            }
            bool rootOnly = name.StartsWith("/");
            string path = rootOnly ? name.Substring(1) : name;
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            foreach (GameObject go in PlayerLoop.objects)
            {
                if (go.name != first || !go.IsLive || (rootOnly && go.transform.parentField != null))
                {
                    continue;
                }
                if (slash < 0)
                {
                    return go;
                }
                Transform t = go.transform.Find(path.Substring(slash + 1));
                if (t != null && t.gameObject.IsLive)
                {
                    return t.gameObject;
                }
            }
            return null;
        }
    }
}
