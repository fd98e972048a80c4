// Stand-in for Unity's AudioSource and AudioClip (UnityEngine): play state on real time; nothing is heard.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        internal AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        // Seconds.
        internal float length { get; private set; }
    }

    public sealed class AudioSource : Behaviour
    {
        private bool m_Playing;
        private float m_StartTime;
        private float m_Played;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }

        // Seconds of the clip played (audio runs on real time, whatever the time scale).
        private float Played
        {
            get { return m_Playing ? m_Played + (Time.unscaledTime - m_StartTime) : m_Played; }
        }

        // Playing until Stop or Pause, or until the clip has ended when it does not loop.
        public bool isPlaying
        {
            get { return m_Playing && clip != null && (loop || Played < clip.length); }
        }

        // Plays the clip from its start.
        public void Play()
        {
            m_Playing = true;
            m_Played = 0f;
            m_StartTime = Time.unscaledTime;
        }

        public void Stop()
        {
            m_Playing = false;
            m_Played = 0f;
        }

        public void Pause()
        {
            if (m_Playing)
            {
                m_Played = Played;
                m_Playing = false;
            }
        }
    }
}
