// Stand-in for Unity's Behaviour (UnityEngine): a component that can be enabled or disabled.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool enabledField = true;
        internal bool enableNotified;

        public bool enabled
        {
            get { return enabledField; }
            set
            {
                if (enabledField == value)
                {
                    return;
                }
                enabledField = value;
                PlayerLoop.SyncBehaviour(this);
            }
        }

        public bool isActiveAndEnabled
        {
            get { return enabledField && gameObject != null && gameObject.IsLive; }
        }
    }
}
