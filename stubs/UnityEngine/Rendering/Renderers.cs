// Stand-in for Unity's Renderer, SpriteRenderer, LineRenderer, TextMesh and Gizmos (UnityEngine): values kept, nothing drawn.
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1,
        TwoSided = 2,
        ShadowsOnly = 3
    }
}

namespace UnityEngine
{
    public enum SpriteDrawMode
    {
        Simple = 0,
        Sliced = 1,
        Tiled = 2
    }

    public enum SpriteTileMode
    {
        Continuous = 0,
        Adaptive = 1
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        /// <summary>
        /// Returns the stored reference, while Unity's getter first clones the shared material and
        /// hands out that per-renderer copy, so edits here reach every renderer that shares the
        /// material.
        /// </summary>
        public Material material { get; set; }
        public int sortingOrder { get; set; }
        public bool receiveShadows { get; set; } = true;
        public UnityEngine.Rendering.ShadowCastingMode shadowCastingMode { get; set; } = UnityEngine.Rendering.ShadowCastingMode.On;

        // The local box the renderer covers (none for the base class).
        internal virtual Bounds LocalBounds
        {
            get { return new Bounds(Vector3.zero, Vector3.zero); }
        }

        // World-space axis-aligned box around what the renderer covers.
        public Bounds bounds
        {
            get
            {
                Bounds local = LocalBounds;
                Vector3 e = local.extents;
                Vector3 lo = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
                Vector3 hi = new Vector3(float.MinValue, float.MinValue, float.MinValue);
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = local.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
                    Vector3 w = transform.TransformPoint(corner);
                    lo = new Vector3(Mathf.Min(lo.x, w.x), Mathf.Min(lo.y, w.y), Mathf.Min(lo.z, w.z));
                    hi = new Vector3(Mathf.Max(hi.x, w.x), Mathf.Max(hi.y, w.y), Mathf.Max(hi.z, w.z));
                }
                return new Bounds((lo + hi) / 2f, hi - lo);
            }
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        private Sprite m_Sprite;
        private Vector2 m_Size = new Vector2(1f, 1f);

        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public SpriteDrawMode drawMode { get; set; }
        public SpriteTileMode tileMode { get; set; }

        // Setting a sprite in simple mode takes over the sprite's size, as Unity does.
        public Sprite sprite
        {
            get { return m_Sprite; }
            set
            {
                m_Sprite = value;
                if (value != null && drawMode == SpriteDrawMode.Simple)
                {
                    m_Size = value.bounds.size;
                }
            }
        }

        public Vector2 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        internal override Bounds LocalBounds
        {
            get
            {
                if (m_Sprite == null)
                {
                    return new Bounds(Vector3.zero, Vector3.zero);
                }
                if (drawMode == SpriteDrawMode.Simple)
                {
                    return m_Sprite.bounds;
                }
                return new Bounds(m_Sprite.bounds.center, new Vector3(m_Size.x, m_Size.y, 0f));
            }
        }
    }

    public sealed class LineRenderer : Renderer
    {
        private Vector3[] m_Positions = new Vector3[] { Vector3.zero, Vector3.forward };

        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public bool useWorldSpace { get; set; } = true;
        public int numCornerVertices { get; set; }

        public int positionCount
        {
            get { return m_Positions.Length; }
            set { System.Array.Resize(ref m_Positions, value < 0 ? 0 : value); }
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Length)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
                return;
            }
            m_Positions[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            if (index < 0 || index >= m_Positions.Length)
            {
                Debug.LogError("LineRenderer.GetPosition index out of bounds!");
                return Vector3.zero;
            }
            return m_Positions[index];
        }
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
        public int fontSize { get; set; }
        public float characterSize { get; set; } = 1f;
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }

        public static void ResetStub()
        {
            color = Color.white;
        }
    }
}
