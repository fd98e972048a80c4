// Stand-in for Unity's ParticleSystem (UnityEngine): play state on game time, modules holding values; nothing drawn.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        private bool m_Playing;
        private bool m_Paused;
        private float m_StartTime;
        private float m_Elapsed;
        private float m_Duration = 5f;
        private bool m_Loop = true;
        private float m_SimulationSpeed = 1f;
        private int m_CollidesWith = -1;

        // Module handles: a copy still reads and writes the system, as Unity's structs do.
        public struct MainModule
        {
            private readonly ParticleSystem m_System;

            internal MainModule(ParticleSystem system)
            {
                m_System = system;
            }

            public float duration
            {
                get { return m_System.m_Duration; }
                set { m_System.m_Duration = value; }
            }

            public bool loop
            {
                get { return m_System.m_Loop; }
                set { m_System.m_Loop = value; }
            }

            public float simulationSpeed
            {
                get { return m_System.m_SimulationSpeed; }
                set
                {
                    m_System.m_Elapsed = m_System.Elapsed;
                    m_System.m_StartTime = Time.time;
                    m_System.m_SimulationSpeed = value;
                }
            }
        }

        public struct CollisionModule
        {
            private readonly ParticleSystem m_System;

            internal CollisionModule(ParticleSystem system)
            {
                m_System = system;
            }

            public LayerMask collidesWith
            {
                get { return m_System.m_CollidesWith; }
                set { m_System.m_CollidesWith = value; }
            }
        }

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public CollisionModule collision
        {
            get { return new CollisionModule(this); }
        }

        // Seconds of the system's own time since it started.
        private float Elapsed
        {
            get { return m_Playing ? m_Elapsed + (Time.time - m_StartTime) * m_SimulationSpeed : m_Elapsed; }
        }

        // Playing until Stop, or until its duration has passed when it does not loop.
        public bool isPlaying
        {
            get { return m_Playing && (m_Loop || Elapsed < m_Duration); }
        }

        // No particle is simulated.
        public int particleCount
        {
            get { return 0; }
        }

        public void Play()
        {
            Play(true);
        }

        // Starts from the beginning unless it is already playing; children too when asked.
        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                if (!ps.isPlaying)
                {
                    // A paused system goes on; a stopped or finished one starts again.
                    if (!ps.m_Paused)
                    {
                        ps.m_Elapsed = 0f;
                    }
                    ps.m_Paused = false;
                    ps.m_Playing = true;
                    ps.m_StartTime = Time.time;
                }
            }
        }

        // Stops it and its children.
        public void Stop()
        {
            foreach (ParticleSystem ps in Systems(true))
            {
                ps.m_Playing = false;
                ps.m_Paused = false;
                ps.m_Elapsed = 0f;
            }
        }

        // Fast-forwards t seconds from the start and leaves the system paused there.
        public void Simulate(float t)
        {
            foreach (ParticleSystem ps in Systems(true))
            {
                ps.m_Playing = false;
                ps.m_Paused = true;
                ps.m_Elapsed = t;
            }
        }

        private ParticleSystem[] Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>() : new ParticleSystem[] { this };
        }
    }
}
