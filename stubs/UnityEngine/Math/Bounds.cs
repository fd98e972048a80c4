// Stand-in for Unity's Bounds (UnityEngine).
namespace UnityEngine
{
    public struct Bounds
    {
        private Vector3 m_Center;
        private Vector3 m_Extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            m_Center = center;
            m_Extents = size * 0.5f;
        }

        public Vector3 size { get { return m_Extents * 2f; } }
        /// <summary>
        /// These are internal here, while Unity's Bounds exposes center, extents, min and max
        /// publicly, with setters.
        /// </summary>
        internal Vector3 center { get { return m_Center; } }
        internal Vector3 extents { get { return m_Extents; } }
        internal Vector3 min { get { return m_Center - m_Extents; } }
        internal Vector3 max { get { return m_Center + m_Extents; } }

        public override string ToString()
        {
            return string.Format("Center: {0}, Extents: {1}", m_Center, m_Extents);
        }
    }
}
