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

    // A UI object (with its RectTransform) under parent carrying the given components.
    public static GameObject Ui(string name, GameObject parent, params Type[] components)
    {
        GameObject go = Make(name, parent, typeof(RectTransform));
        foreach (Type type in components)
        {
            go.AddComponent(type);
        }
        return go;
    }

    // A screen-sized canvas root, built inactive as Root builds it, carrying the given components too.
    public static GameObject Canvas(string name, params Type[] components)
    {
        GameObject canvas = Root(name, typeof(RectTransform), typeof(Canvas));
        foreach (Type type in components)
        {
            canvas.AddComponent(type);
        }
        canvas.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
        return canvas;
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

    // A prefab asset: built active (the engine keeps it as an asset that gets no messages), its null
    // serialized references given their placeholders.
    public static GameObject Prefab(GameObject root)
    {
        FillNulls(root, 0);
        return root;
    }

    public static GameObject Prefab(string name, params Type[] components)
    {
        return Prefab(Make(name, null, components));
    }

    // Sets a serialized field as the editor does, one the class keeps protected too; a class without the
    // field is left as it is (not every gun has an AnimController).
    public static void SetField(object target, string name, object value)
    {
        FieldInfo field = target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (field != null)
        {
            field.SetValue(target, value);
        }
    }

    // The likes and subs counters; ShopManager flies collected currency to their icons.
    public static void Counters(GameObject parent)
    {
        LikesCounter(parent);
        SubsCounter(parent);
    }

    public static void LikesCounter(GameObject parent)
    {
        PlayerLikesControl likes = Ui("PlayerLikes", parent, typeof(PlayerLikesControl)).GetComponent<PlayerLikesControl>();
        Ui("PlayersLikesSprite", likes.gameObject, typeof(Image));
        likes.LikesCountLabel = Ui("LikesCountLabel", likes.gameObject, typeof(Text)).GetComponent<Text>();
    }

    public static void SubsCounter(GameObject parent)
    {
        PlayerSubsControl subs = Ui("PlayerSubs", parent, typeof(PlayerSubsControl)).GetComponent<PlayerSubsControl>();
        Ui("PlayersSubsSprite", subs.gameObject, typeof(Image));
        subs.SubsCountLabel = Ui("SubsCountLabel", subs.gameObject, typeof(Text)).GetComponent<Text>();
    }

    // A snapping carousel: a ScrollRect view (viewWidth wide, a card high) with HorizontalScrollSnap over a
    // row laid out by a HorizontalLayoutGroup and sized (as a content size fitter would) to centre each of
    // `cards` cards in turn; the anchor nodes mark the view's edges and the centred card's edges. Its
    // buttons are named <buttons>PrevButton and <buttons>NextButton.
    public static HorizontalScrollSnap Carousel(GameObject parent, string name, string buttons, int cards, float viewWidth, float cardWidth, float cardHeight)
    {
        GameObject view = Ui(name, parent, typeof(ScrollRect));
        view.GetComponent<RectTransform>().sizeDelta = new Vector2(viewWidth, cardHeight);
        GameObject row = Ui("Content", view, typeof(HorizontalLayoutGroup));
        row.GetComponent<RectTransform>().sizeDelta = new Vector2(viewWidth - cardWidth + Math.Max(cards, 1) * cardWidth, cardHeight);
        view.GetComponent<ScrollRect>().content = row.GetComponent<RectTransform>();
        HorizontalScrollSnap snap = view.AddComponent<HorizontalScrollSnap>();
        snap.AnchorNodeLeft = Anchor(view, "AnchorNodeLeft", -viewWidth / 2f);
        snap.AnchorPaddingNodeLeft = Anchor(view, "AnchorPaddingNodeLeft", -cardWidth / 2f);
        snap.AnchorPaddingNodeRight = Anchor(view, "AnchorPaddingNodeRight", cardWidth / 2f);
        snap.AnchorNodeRight = Anchor(view, "AnchorNodeRight", viewWidth / 2f);
        snap.PrevButton = Ui(buttons + "PrevButton", view, typeof(Image), typeof(Button));
        snap.NextButton = Ui(buttons + "NextButton", view, typeof(Image), typeof(Button));
        return snap;
    }

    private static RectTransform Anchor(GameObject view, string name, float x)
    {
        RectTransform anchor = Ui(name, view).GetComponent<RectTransform>();
        anchor.localPosition = new Vector3(x, 0f, 0f);
        return anchor;
    }

    // A carousel card's root (its ItemAvatarControl among the components), a card in size.
    public static GameObject Card(string name, float width, float height, params Type[] components)
    {
        GameObject card = Ui(name, null, components);
        card.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
        return card;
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
