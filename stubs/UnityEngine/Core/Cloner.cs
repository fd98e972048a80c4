// Stand-in for Unity's Instantiate internals (UnityEngine): clones an object tree and copies serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const int MaxDepth = 10;
        private static readonly object Skip = new object();
        private static readonly Assembly StubAssembly = typeof(Object).Assembly;

        internal static Object Instantiate(Object original, Transform parent)
        {
            if ((object)original == null || original.destroyed)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject;
            Component sourceComponent = original as Component;
            if (source == null && sourceComponent != null)
            {
                source = sourceComponent.gameObject;
            }
            if (source == null)
            {
                Object copy = original.ShallowClone();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            bool hasParent = (object)parent != null && !parent.destroyed;
            PlayerLoop.BeginDefer();
            try
            {
                GameObject clone = CloneTree(source, null, map, pairs);
                clone.name = source.name + "(Clone)";
                foreach (KeyValuePair<Component, Component> p in pairs)
                {
                    CopyFields(p.Key, p.Value, p.Key.GetType(), map, 0, true);
                }
                if (hasParent)
                {
                    clone.transform.SetParent(parent, false);
                }
                PlayerLoop.SyncTree(clone);
                return (Object)map[original];
            }
            finally
            {
                PlayerLoop.EndDefer();
            }
        }

        private static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject go = new GameObject(src.name);
            go.tag = src.tag;
            go.layer = src.layer;
            if (!src.activeSelf)
            {
                go.SetActive(false);
            }
            map[src] = go;
            Transform st = src.transform;
            Transform t = st is RectTransform ? RectTransform.Replace(go.transform) : go.transform;
            map[st] = t;
            if (parent != null)
            {
                t.parentField = parent;
                parent.children.Add(t);
            }
            t.localRotationField = st.localRotationField;
            t.localScaleField = st.localScaleField;
            RectTransform srt = st as RectTransform;
            if (srt != null)
            {
                RectTransform rt = (RectTransform)t;
                rt.anchorMin = srt.anchorMin;
                rt.anchorMax = srt.anchorMax;
                rt.pivot = srt.pivot;
                rt.sizeDelta = srt.sizeDelta;
                rt.anchoredPosition3D = srt.anchoredPosition3D;
            }
            else
            {
                t.localPositionField = st.localPositionField;
            }
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed)
                {
                    continue;
                }
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                Behaviour b = c as Behaviour;
                if (b != null)
                {
                    ((Behaviour)copy).enabledField = b.enabledField;
                }
                go.AttachComponent(copy);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in st.children.ToArray())
            {
                CloneTree(child.gameObject, t, map, pairs);
            }
            return go;
        }

        // Copies the fields Unity would serialize (every field for the engine's own stand-in types).
        private static void CopyFields(object src, object dst, Type type, Dictionary<object, object> map, int depth, bool component)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                if (component && (t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Component)))
                {
                    break;
                }
                bool all = t.Assembly == StubAssembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!all && (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true))))
                    {
                        continue;
                    }
                    object value = CopyValue(f.GetValue(src), f.FieldType, map, depth);
                    if (value != Skip)
                    {
                        f.SetValue(dst, value);
                    }
                }
            }
        }

        private static object CopyValue(object value, Type declared, Dictionary<object, object> map, int depth)
        {
            if (typeof(Delegate).IsAssignableFrom(declared))
            {
                return Skip;
            }
            if (declared.IsValueType || declared == typeof(string))
            {
                return value;
            }
            if (typeof(Object).IsAssignableFrom(declared))
            {
                object mapped;
                return value != null && map.TryGetValue(value, out mapped) ? mapped : value;
            }
            if (declared.IsArray)
            {
                Type element = declared.GetElementType();
                if (typeof(Delegate).IsAssignableFrom(element))
                {
                    return Skip;
                }
                if (value == null)
                {
                    return Array.CreateInstance(element, 0);
                }
                Array a = (Array)value;
                Array copy = Array.CreateInstance(element, a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    object v = CopyValue(a.GetValue(i), element, map, depth + 1);
                    copy.SetValue(v == Skip ? null : v, i);
                }
                return copy;
            }
            if (declared.IsGenericType && declared.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = declared.GetGenericArguments()[0];
                if (typeof(Delegate).IsAssignableFrom(element))
                {
                    return Skip;
                }
                IList copy = (IList)Activator.CreateInstance(declared);
                if (value != null)
                {
                    foreach (object item in (IList)value)
                    {
                        object v = CopyValue(item, element, map, depth + 1);
                        copy.Add(v == Skip ? null : v);
                    }
                }
                return copy;
            }
            bool systemType = declared.Namespace != null && declared.Namespace.StartsWith("System");
            if (systemType || declared.IsInterface || declared.IsAbstract || !(declared.IsDefined(typeof(SerializableAttribute), false) || declared.Assembly == StubAssembly))
            {
                return Skip;
            }
            if (value == null)
            {
                // A null field of a [Serializable] class from outside the engine keeps whatever
                // the new component's own initializer gave it; Unity's serializer stores no null
                // for such classes and gives the clone a new instance instead.
                return declared.Assembly == StubAssembly ? null : Skip;
            }
            if (depth >= MaxDepth)
            {
                return null;
            }
            Type type = value.GetType();
            object clone = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(value, clone, type, map, depth + 1, false);
            return clone;
        }
    }
}
