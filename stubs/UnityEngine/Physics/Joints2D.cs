// Stand-in for Unity's 2D joints (UnityEngine): they keep their values; only the distance joint is solved
// (it holds its anchors at its distance, or within it when maxDistanceOnly), by moving its dynamic bodies.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct JointMotor2D
    {
        public float motorSpeed { get; set; }
    }

    public class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody { get; set; }
    }

    public class AnchoredJoint2D : Joint2D
    {
        public Vector2 anchor { get; set; }
        public Vector2 connectedAnchor { get; set; }
        public bool autoConfigureConnectedAnchor { get; set; } = true;
    }

    public sealed class HingeJoint2D : AnchoredJoint2D
    {
        public JointMotor2D motor { get; set; }
        public bool useMotor { get; set; }
    }

    public sealed class DistanceJoint2D : AnchoredJoint2D
    {
        public float distance { get; set; } = 1f;
        public bool maxDistanceOnly { get; set; }
        public bool autoConfigureDistance { get; set; } = true;

        // Called by the engine after each fixed step's integration: each body, if dynamic, takes its share
        // (by inverse mass) of the stretch and loses its velocity along the joint. No body: the world.
        internal static void SolveAll()
        {
            List<DistanceJoint2D> joints = new List<DistanceJoint2D>();
            foreach (DistanceJoint2D j in Object.FindObjectsOfType<DistanceJoint2D>())
            {
                if (j != null && j.enabled && j.gameObject.activeInHierarchy)
                {
                    joints.Add(j);
                }
            }
            foreach (DistanceJoint2D j in joints)
            {
                Rigidbody2D a = j.GetComponent<Rigidbody2D>(), b = j.connectedBody;
                Vector2 pa = j.transform.TransformPoint(j.anchor);
                Vector2 pb = b != null ? (Vector2)b.transform.TransformPoint(j.connectedAnchor) : j.connectedAnchor;
                Vector2 d = pb - pa;
                float length = d.magnitude;
                float wa = Weight(a), wb = Weight(b);
                if (length < 0.0001f || wa + wb == 0f || (j.maxDistanceOnly && length <= j.distance))
                {
                    continue;
                }
                Vector2 n = d / length;
                Vector2 va = a != null ? a.velocity : Vector2.zero, vb = b != null ? b.velocity : Vector2.zero;
                float stretch = length - j.distance, closing = Vector2.Dot(vb - va, n);
                if (j.maxDistanceOnly && closing < 0f)
                {
                    closing = 0f;
                }
                if (wa > 0f)
                {
                    a.position += n * (stretch * wa / (wa + wb));
                    a.velocity += n * (closing * wa / (wa + wb));
                }
                if (wb > 0f)
                {
                    b.position -= n * (stretch * wb / (wa + wb));
                    b.velocity -= n * (closing * wb / (wa + wb));
                }
            }
        }

        private static float Weight(Rigidbody2D body)
        {
            return body != null && body.simulated && body.bodyType == RigidbodyType2D.Dynamic && body.gameObject.activeInHierarchy ? 1f / body.mass : 0f;
        }
    }
}
