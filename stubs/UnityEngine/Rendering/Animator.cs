// Stand-in for Unity's Animator (UnityEngine): keeps its parameters; no state machine runs.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Animator : Behaviour
    {
        private Dictionary<string, object> m_Parameters = new Dictionary<string, object>();

        // Told of each parameter set (name, value): the host does there what the controller's animations do.
        public Action<string, object> parameterSet;

        public void SetFloat(string name, float value)
        {
            Set(name, value);
        }

        public void SetInteger(string name, int value)
        {
            Set(name, value);
        }

        public void SetBool(string name, bool value)
        {
            Set(name, value);
        }

        // Stays set: no transition consumes it.
        public void SetTrigger(string name)
        {
            Set(name, true);
        }

        private void Set(string name, object value)
        {
            m_Parameters[name] = value;
            if (parameterSet != null)
            {
                parameterSet(name, value);
            }
        }
    }
}
