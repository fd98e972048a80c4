namespace DebugToolbar
{
    /// <summary>
    /// Events of the debug toolbar, raised through EventManager.
    /// </summary>
    public class Events
    {
        public enum EventPlusMinus
        {
            PLUS,
            MINUS
        }

        public class EventDice
        {
        }
    }
}
