// Builds scene and prefab content the plainest way: objects with their components, the buttons a
// controller switches on, and a blank placeholder child for every serialized reference left null.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Content
{
    // An object under parent (a root when parent is null) carrying the given components.
    public static GameObject Make(string name, GameObject parent, params Type[] components)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            go.transform.SetParent(parent.transform, false);
        }
        foreach (Type type in components)
        {
            if (go.GetComponent(type) == null)
            {
                go.AddComponent(type);
            }
        }
        return go;
    }

    // A root object built inactive, so that its fields are set before Awake; Activate wakes it.
    public static GameObject Root(string name, params Type[] components)
    {
        GameObject go = Make(name, null);
        go.SetActive(false);
        foreach (Type type in components)
        {
            go.AddComponent(type);
        }
        return go;
    }

    // The buttons of a controller: a GameObject with Button and ButtonTriggerControl for each name.
    public static GameObject[] Buttons(GameObject parent, params string[] names)
    {
        GameObject[] buttons = new GameObject[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            buttons[i] = Make(names[i], parent, typeof(RectTransform), typeof(Image), typeof(Button), typeof(ButtonTriggerControl));
            Make("Text", buttons[i], typeof(RectTransform), typeof(Text));
        }
        return buttons;
    }

    // Fills the null serialized references of every component in the tree, then activates the root.
    public static GameObject Activate(GameObject root)
    {
        FillNulls(root, 0);
        root.SetActive(true);
        return root;
    }

    public static void FillNulls(GameObject root, int depth)
    {
        if (depth > 3)
        {
            return;
        }
        foreach (MonoBehaviour component in root.GetComponentsInChildren<MonoBehaviour>(true))
        {
            for (Type type = component.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(field) || !IsReference(field.FieldType) || !IsNull(field.GetValue(component)))
                    {
                        continue;
                    }
                    GameObject placeholder = Make(field.Name, component.gameObject);
                    if (field.FieldType == typeof(GameObject))
                    {
                        field.SetValue(component, placeholder);
                        continue;
                    }
                    Component value = field.FieldType == typeof(Transform) ? placeholder.transform : placeholder.GetComponent(field.FieldType) ?? placeholder.AddComponent(field.FieldType);
                    field.SetValue(component, value);
                    FillNulls(placeholder, depth + 1);
                }
            }
        }
    }

    private static bool IsSerialized(FieldInfo field)
    {
        if (field.IsStatic || field.IsInitOnly || field.IsNotSerialized || field.IsDefined(typeof(HideInInspector), false))
        {
            return false;
        }
        return field.IsPublic || field.IsDefined(typeof(SerializeField), false);
    }

    private static bool IsReference(Type type)
    {
        if (type == typeof(GameObject))
        {
            return true;
        }
        return typeof(Component).IsAssignableFrom(type) && !type.IsAbstract;
    }

    private static bool IsNull(object value)
    {
        UnityEngine.Object obj = value as UnityEngine.Object;
        return obj == null;
    }
}
