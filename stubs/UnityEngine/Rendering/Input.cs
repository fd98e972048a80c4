// Stand-in for Unity's Input, Touch, TouchPhase, Gyroscope and KeyCode (UnityEngine): reads UnityStub.InputState.
using UnityStub;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public struct Touch
    {
        /// <summary>
        /// Internal here, so game code cannot read it, while Unity's Touch exposes fingerId
        /// publicly.
        /// </summary>
        internal int fingerId { get; set; }
        public Vector2 position { get; internal set; }
        public Vector2 deltaPosition { get; internal set; }
        public TouchPhase phase { get; internal set; }
    }

    public class Gyroscope
    {
        internal Gyroscope()
        {
        }

        public Vector3 rotationRate { get { return InputState.gyroRotationRate; } }
    }

    public static class Input
    {
        private static readonly Gyroscope s_Gyro = new Gyroscope();

        public static bool GetKey(KeyCode key) { return InputState.IsHeld(key); }
        public static bool GetKeyDown(KeyCode key) { return InputState.WentDown(key); }
        public static bool GetKeyUp(KeyCode key) { return InputState.WentUp(key); }

        public static bool GetMouseButton(int button) { return InputState.IsHeld(KeyCode.Mouse0 + button); }

        public static Vector3 mousePosition { get { return InputState.mousePosition; } }
        public static Vector3 acceleration { get { return InputState.acceleration; } }
        public static Gyroscope gyro { get { return s_Gyro; } }

        public static int touchCount { get { return InputState.Touches.Length; } }

        public static Touch GetTouch(int index)
        {
            return InputState.Touches[index];
        }
    }

    /// <summary>
    /// Only a subset of Unity's key codes, with the same numbers as Unity's; a key not listed here
    /// cannot be named.
    /// </summary>
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325
    }
}
