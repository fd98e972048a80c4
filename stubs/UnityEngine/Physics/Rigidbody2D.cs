// Stand-in for Unity's Rigidbody2D, ForceMode2D and RigidbodyType2D (UnityEngine).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode2D
    {
        Force = 0,
        Impulse = 1
    }

    public enum RigidbodyType2D
    {
        Dynamic = 0,
        Kinematic = 1,
        Static = 2
    }

    // Plain body: integrates gravity, forces, drag and velocity into its transform each fixed step
    // (Box2D's order); no collision detection and no joint solving.
    public sealed class Rigidbody2D : Component
    {
        private Vector2 m_Velocity;
        private float m_AngularVelocity;
        private float m_Mass = 1f;
        private RigidbodyType2D m_BodyType = RigidbodyType2D.Dynamic;
        private Vector2 m_Force;
        private float m_Torque;

        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public float gravityScale { get; set; } = 1f;
        public bool simulated { get; set; } = true;
        public bool freezeRotation { get; set; }

        public Vector2 velocity
        {
            get { return m_Velocity; }
            set { m_Velocity = m_BodyType == RigidbodyType2D.Static ? Vector2.zero : value; }
        }

        // Degrees per second, as Unity's.
        public float angularVelocity
        {
            get { return m_AngularVelocity; }
            set { m_AngularVelocity = m_BodyType == RigidbodyType2D.Static || freezeRotation ? 0f : value; }
        }

        public float mass
        {
            get { return m_Mass; }
            set { m_Mass = Math.Max(value, 0.0001f); }
        }

        public RigidbodyType2D bodyType
        {
            get { return m_BodyType; }
            set
            {
                m_BodyType = value;
                if (value == RigidbodyType2D.Static)
                {
                    m_Velocity = Vector2.zero;
                    m_AngularVelocity = 0f;
                }
            }
        }

        public bool isKinematic
        {
            get { return m_BodyType == RigidbodyType2D.Kinematic; }
            set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        }

        /// <summary>
        /// Reads and writes the transform directly, so a new position shows at once, while in Unity
        /// the body moves and its Transform follows only after the next physics step.
        /// </summary>
        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        // The angle around Z in degrees.
        public float rotation
        {
            get { return transform.eulerAngles.z; }
            set
            {
                Vector3 e = transform.eulerAngles;
                transform.rotation = Quaternion.Euler(e.x, e.y, value);
            }
        }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (m_BodyType != RigidbodyType2D.Dynamic)
            {
                return;
            }
            if (mode == ForceMode2D.Impulse)
            {
                m_Velocity += force / m_Mass;
            }
            else
            {
                m_Force += force;
            }
        }

        public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force)
        {
            if (m_BodyType != RigidbodyType2D.Dynamic || freezeRotation)
            {
                return;
            }
            if (mode == ForceMode2D.Impulse)
            {
                m_AngularVelocity += torque / Inertia() * Mathf.Rad2Deg;
            }
            else
            {
                m_Torque += torque;
            }
        }

        /// <summary>
        /// The torque arm runs from the transform's position, while Unity measures it from the
        /// body's world centre of mass, so a collider offset changes the spin in Unity but not
        /// here.
        /// </summary>
        public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode = ForceMode2D.Force)
        {
            Vector2 r = position - this.position;
            AddForce(force, mode);
            AddTorque(r.x * force.y - r.y * force.x, mode);
        }

        // Moment of inertia from the first box collider on the body (a unit box when there is none).
        private float Inertia()
        {
            BoxCollider2D box = GetComponent<BoxCollider2D>();
            Vector2 s = box != null ? box.size : new Vector2(1f, 1f);
            float i = m_Mass * (s.x * s.x + s.y * s.y) / 12f;
            return i > 0.0001f ? i : 0.0001f;
        }

        private void Integrate(float dt)
        {
            if (m_BodyType == RigidbodyType2D.Dynamic)
            {
                m_Velocity += dt * (gravityScale * Physics2D.gravity + m_Force / m_Mass);
                m_Velocity *= 1f / (1f + dt * drag);
                if (freezeRotation)
                {
                    m_AngularVelocity = 0f;
                }
                else
                {
                    m_AngularVelocity += dt * m_Torque / Inertia() * Mathf.Rad2Deg;
                    m_AngularVelocity *= 1f / (1f + dt * angularDrag);
                }
            }
            m_Force = Vector2.zero;
            m_Torque = 0f;
        }

        private static int Depth(Transform t)
        {
            int d = 0;
            for (Transform p = t.parent; p != null; p = p.parent)
            {
                d++;
            }
            return d;
        }

        // Called by the engine's frame loop after each FixedUpdate round.
        internal static void StepAll(float dt)
        {
            List<Rigidbody2D> bodies = new List<Rigidbody2D>();
            foreach (Rigidbody2D rb in Object.FindObjectsOfType<Rigidbody2D>())
            {
                if (rb != null && rb.simulated && rb.gameObject.activeInHierarchy && rb.m_BodyType != RigidbodyType2D.Static)
                {
                    bodies.Add(rb);
                }
            }
            // Parents first, so a child body's world pose is written after its parent moved.
            bodies.Sort((a, b) => Depth(a.transform).CompareTo(Depth(b.transform)));
            // Every body moves from its own pose of before the step, as in a world-space solver.
            Vector2[] positions = new Vector2[bodies.Count];
            float[] rotations = new float[bodies.Count];
            for (int i = 0; i < bodies.Count; i++)
            {
                Rigidbody2D rb = bodies[i];
                rb.Integrate(dt);
                positions[i] = rb.position + rb.m_Velocity * dt;
                rotations[i] = rb.rotation + rb.m_AngularVelocity * dt;
            }
            for (int i = 0; i < bodies.Count; i++)
            {
                Rigidbody2D rb = bodies[i];
                if (rb.m_Velocity.x != 0f || rb.m_Velocity.y != 0f || rb.position != positions[i])
                {
                    rb.position = positions[i];
                }
                if (rb.m_AngularVelocity != 0f)
                {
                    rb.rotation = rotations[i];
                }
            }
        }
    }
}
