// Stand-in for Unity's 2D joints (UnityEngine): they keep their values; no joint is solved.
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
        /// <summary>
        /// Only a stored flag here: unlike Unity, which works out connectedAnchor from the bodies
        /// while this is true, nothing is computed from it.
        /// </summary>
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
    }
}
