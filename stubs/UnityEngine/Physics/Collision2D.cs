// Stand-in for Unity's Collision2D and ContactPoint2D (UnityEngine).
namespace UnityEngine
{
    public struct ContactPoint2D
    {
        public Vector2 point { get; internal set; }
        // Points from the other collider towards the one receiving the message.
        public Vector2 normal { get; internal set; }
    }

    // What the receiving object is told about the other side of a contact.
    public class Collision2D
    {
        internal Collider2D collider { get; set; }
        internal Rigidbody2D rigidbody { get; set; }
        public ContactPoint2D[] contacts { get; internal set; }

        public GameObject gameObject
        {
            get { return rigidbody != null ? rigidbody.gameObject : (collider != null ? collider.gameObject : null); }
        }

        public Transform transform
        {
            get { return rigidbody != null ? rigidbody.transform : (collider != null ? collider.transform : null); }
        }
    }
}
