// Stand-in for Unity's Object (UnityEngine): base of every engine object; a destroyed object compares equal to null.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        private string _name = "";

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName()
        {
            return _name;
        }

        internal virtual void SetName(string value)
        {
            _name = value;
        }

        public override string ToString()
        {
            return destroyed ? "null" : name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (o == null && other != null && !(other is Object))
            {
                return false;
            }
            return Compare(this, o);
        }

        public override int GetHashCode()
        {
            // Unity returns the object's instance ID here. This stub has no instance IDs and uses
            // the runtime's identity hash instead, so the number differs from Unity's, though it
            // still stays fixed for each object.
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        private static bool Compare(Object a, Object b)
        {
            bool aNull = (object)a == null;
            bool bNull = (object)b == null;
            if (aNull && bNull)
            {
                return true;
            }
            if (bNull)
            {
                return a.destroyed;
            }
            if (aNull)
            {
                return b.destroyed;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator ==(Object x, Object y)
        {
            return Compare(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !Compare(x, y);
        }

        public static implicit operator bool(Object exists)
        {
            return !Compare(exists, null);
        }

        internal Object ShallowClone()
        {
            return (Object)MemberwiseClone();
        }

        // ---- Instantiate ----
        public static Object Instantiate(Object original)
        {
            return Cloner.Instantiate(original, null);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Cloner.Instantiate(original, parent);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Instantiate((Object)original, parent);
        }

        // ---- Destroy ----
        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if ((object)obj == null || obj.destroyed)
            {
                return;
            }
            if (t > 0f)
            {
                PlayerLoop.delayedDestroys.Add(new KeyValuePair<Object, double>(obj, Time.timeD + t));
            }
            else if (!PlayerLoop.destroyQueue.Contains(obj))
            {
                PlayerLoop.destroyQueue.Add(obj);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            PlayerLoop.DestroyNow(obj);
        }

        public static void DestroyObject(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void DestroyObject(Object obj, float t)
        {
            Destroy(obj, t);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            Component c = target as Component;
            if (go == null && c != null)
            {
                go = c.gameObject;
            }
            if (go == null || go.destroyed)
            {
                return;
            }
            // Unity acts only on a root object, or a component on one: for a child it logs a
            // warning and leaves the object in its scene. This stub takes any object and sets the
            // scene of its root to PlayerLoop.dontDestroyScene, so the whole hierarchy above a
            // child moves with it.
            go.transform.root.gameObject.sceneField = PlayerLoop.dontDestroyScene;
        }

        // ---- Find ----
        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in PlayerLoop.objects)
            {
                if (!go.IsLive)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    return go;
                }
                foreach (Component c in go.components)
                {
                    if (!c.destroyed && type.IsInstanceOfType(c))
                    {
                        return c;
                    }
                }
            }
            return null;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in PlayerLoop.objects)
            {
                if (!go.IsLive)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    found.Add(go);
                }
                foreach (Component c in go.components)
                {
                    if (!c.destroyed && type.IsInstanceOfType(c))
                    {
                        found.Add(c);
                    }
                }
            }
            return found.ToArray();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            Object[] all = FindObjectsOfType(typeof(T));
            T[] result = new T[all.Length];
            for (int i = 0; i < all.Length; i++)
            {
                result[i] = (T)all[i];
            }
            return result;
        }
    }
}
