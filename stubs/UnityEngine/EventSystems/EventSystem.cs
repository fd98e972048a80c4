// Stand-in for Unity's EventSystem (UnityEngine.EventSystems): only the current instance.
namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        /// <summary>
        /// The latest enabled instance always becomes current here, and disabling it leaves current
        /// null; Unity keeps the first enabled one current and falls back to another on disable.
        /// </summary>
        protected virtual void OnEnable()
        {
            current = this;
        }

        protected virtual void OnDisable()
        {
            if (current == this)
            {
                current = null;
            }
        }

        public static void ResetStub()
        {
            current = null;
        }
    }
}
