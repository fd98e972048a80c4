// Stand-in for Unity's Collider2D and BoxCollider2D (UnityEngine).
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }

        // The body this collider moves with: on its own object or the nearest parent.
        internal Rigidbody2D attachedRigidbody
        {
            get { return GetComponentInParent<Rigidbody2D>(); }
        }

        // The shape's local size (a point for the base class).
        internal virtual Vector2 LocalSize
        {
            get { return Vector2.zero; }
        }

        // World-space axis-aligned box around the collider.
        internal Bounds bounds
        {
            get
            {
                Vector3 center = transform.TransformPoint(offset);
                Vector3 s = transform.lossyScale;
                Vector2 size = LocalSize;
                Vector3 half = new Vector3(Mathf.Abs(size.x * s.x) / 2f, Mathf.Abs(size.y * s.y) / 2f, 0f);
                Vector3 right = transform.rotation * new Vector3(half.x, 0f, 0f);
                Vector3 up = transform.rotation * new Vector3(0f, half.y, 0f);
                Vector3 extents = new Vector3(Mathf.Abs(right.x) + Mathf.Abs(up.x), Mathf.Abs(right.y) + Mathf.Abs(up.y), 0f);
                return new Bounds(new Vector3(center.x, center.y, transform.position.z), extents * 2f);
            }
        }

        internal bool OverlapPoint(Vector2 point)
        {
            Bounds b = bounds;
            return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1f, 1f);

        internal override Vector2 LocalSize
        {
            get { return size; }
        }
    }
}
