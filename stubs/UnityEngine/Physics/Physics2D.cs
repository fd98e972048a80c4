// Stand-in for Unity's Physics2D, RaycastHit2D and LayerMask (UnityEngine).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics2D
    {
        public const int DefaultRaycastLayers = -5;

        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);

        // No collision shapes are simulated, so a ray hits nothing.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return new RaycastHit2D();
        }

        // The colliders whose world position lies inside the box (rotated by angle degrees).
        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers)
        {
            Quaternion inverse = Quaternion.Euler(0f, 0f, -angle);
            List<Collider2D> result = new List<Collider2D>();
            foreach (Collider2D c in LiveColliders(layerMask))
            {
                Vector3 local = inverse * (Vector3)((Vector2)c.transform.TransformPoint(c.offset) - point);
                if (Mathf.Abs(local.x) <= size.x / 2f && Mathf.Abs(local.y) <= size.y / 2f)
                {
                    result.Add(c);
                }
            }
            return result.ToArray();
        }

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers)
        {
            foreach (Collider2D c in LiveColliders(layerMask))
            {
                if (c.OverlapPoint(point))
                {
                    return c;
                }
            }
            return null;
        }

        private static List<Collider2D> LiveColliders(int layerMask)
        {
            List<Collider2D> list = new List<Collider2D>();
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
            {
                if (c != null && c.enabled && c.gameObject.activeInHierarchy && (layerMask & (1 << c.gameObject.layer)) != 0)
                {
                    list.Add(c);
                }
            }
            return list;
        }

        public static void ResetStub()
        {
            gravity = new Vector2(0f, -9.81f);
        }
    }

    /// <summary>
    /// Unity's RaycastHit2D also converts implicitly to bool, giving true when a collider was hit;
    /// this stub has no such conversion, so a hit must be checked through collider.
    /// </summary>
    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public float distance { get; set; }
    }

    /// <summary>
    /// Unity's LayerMask also has a value property; here the mask is read and written only through
    /// the two int conversions.
    /// </summary>
    public struct LayerMask
    {
        // The project's layer table (Unity's built-in layers, then the game's own).
        private static readonly string[] s_Names = new string[32]
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "Player1", "Player2", "Player1Weapon", "Player2Weapon", "Obstacles", "AvoidAI", "benchmark", "",
            "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", ""
        };

        private int m_Mask;

        public static implicit operator int(LayerMask mask)
        {
            return mask.m_Mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }

        public static string LayerToName(int layer)
        {
            if (layer < 0 || layer >= 32)
            {
                return "";
            }
            return s_Names[layer];
        }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            return System.Array.IndexOf(s_Names, layerName);
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }
}
