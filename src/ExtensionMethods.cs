using UnityEngine;

/// <summary>
/// Extension methods on Unity types used across the game.
/// </summary>
public static class ExtensionMethods
{
    public static Vector2 ToVector2(this Vector3 vector)
    {
        return new Vector2(vector.x, vector.y);
    }

    /// <summary>
    /// The first descendant with that name, searched depth first in child order, inactive ones
    /// included; null when there is none.
    /// </summary>
    public static GameObject GetChildByName(this GameObject gameObject, string name)
    {
        Transform transform = gameObject.transform;
        for (int i = 0; i < transform.childCount; ++i)
        {
            GameObject child = transform.GetChild(i).gameObject;
            if (child.name == name)
            {
                return child;
            }

            GameObject found = child.GetChildByName(name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    /// <summary>
    /// True while any part of the rectangle overlaps its root canvas's rectangle.
    /// </summary>
    public static bool IsVisibleOnCanvas(this RectTransform rectTransform)
    {
        Canvas canvas = rectTransform.GetComponentInParent<Canvas>();
        if (canvas == null)
        {
            return false;
        }

        Canvas rootCanvas = canvas;
        Transform parent = canvas.transform.parent;
        while (parent != null)
        {
            Canvas parentCanvas = parent.GetComponent<Canvas>();
            if (parentCanvas != null)
            {
                rootCanvas = parentCanvas;
            }
            parent = parent.parent;
        }

        Vector2 min, max, canvasMin, canvasMax;
        GetWorldBounds(rectTransform, out min, out max);
        GetWorldBounds(rootCanvas.GetComponent<RectTransform>(), out canvasMin, out canvasMax);
        return max.x > canvasMin.x && min.x < canvasMax.x && max.y > canvasMin.y && min.y < canvasMax.y;
    }

    private static void GetWorldBounds(RectTransform rectTransform, out Vector2 min, out Vector2 max)
    {
        Vector3[] corners = new Vector3[4];
        rectTransform.GetWorldCorners(corners);
        min = corners[0];
        max = corners[0];
        for (int i = 1; i < corners.Length; ++i)
        {
            min.x = Mathf.Min(min.x, corners[i].x);
            min.y = Mathf.Min(min.y, corners[i].y);
            max.x = Mathf.Max(max.x, corners[i].x);
            max.y = Mathf.Max(max.y, corners[i].y);
        }
    }
}
