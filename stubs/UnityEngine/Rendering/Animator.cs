// Stand-in for Unity's Animator (UnityEngine): keeps its parameters; no state machine runs.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Animator : Behaviour
    {
        private Dictionary<string, object> m_Parameters = new Dictionary<string, object>();

        public void SetFloat(string name, float value)
        {
            m_Parameters[name] = value;
        }

        public void SetInteger(string name, int value)
        {
            m_Parameters[name] = value;
        }

        public void SetBool(string name, bool value)
        {
            m_Parameters[name] = value;
        }

        // Stays set: no transition consumes it.
        public void SetTrigger(string name)
        {
            m_Parameters[name] = true;
        }
    }
}
