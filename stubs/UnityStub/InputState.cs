// Host-facing driver (UnityStub): the keys, mouse, touches and sensors that UnityEngine.Input reports.
using System.Collections.Generic;
using UnityEngine;

namespace UnityStub
{
    public static class InputState
    {
        private static HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        private static HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        private static HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
        private static List<Touch> s_Touches = new List<Touch>();
        private static Touch[] s_TouchArray = new Touch[0];

        public static Vector3 mousePosition;
        public static Vector3 acceleration;
        public static Vector3 gyroRotationRate;

        // A key (or mouse button, KeyCode.Mouse0 + n) goes down or up; GetKeyDown / GetKeyUp see it
        // until EndFrame.
        public static void SetKey(KeyCode key, bool down)
        {
            if (down && s_Held.Add(key))
            {
                s_Down.Add(key);
            }
            else if (!down && s_Held.Remove(key))
            {
                s_Up.Add(key);
            }
        }

        public static void SetMouseButton(int button, bool down)
        {
            SetKey(KeyCode.Mouse0 + button, down);
        }

        // A finger touches the screen (phase Began until EndFrame).
        public static void BeginTouch(int fingerId, Vector2 position)
        {
            Touch t = new Touch();
            t.fingerId = fingerId;
            t.position = position;
            t.phase = TouchPhase.Began;
            Put(t);
        }

        // A finger moves (phase Moved until EndFrame).
        public static void MoveTouch(int fingerId, Vector2 position)
        {
            int i = Find(fingerId);
            if (i < 0)
            {
                return;
            }
            Touch t = s_Touches[i];
            t.deltaPosition += position - t.position;
            t.position = position;
            if (t.phase != TouchPhase.Began)
            {
                t.phase = TouchPhase.Moved;
            }
            Put(t);
        }

        // A finger lifts (phase Ended for one frame, then it is gone).
        public static void EndTouch(int fingerId)
        {
            int i = Find(fingerId);
            if (i < 0)
            {
                return;
            }
            Touch t = s_Touches[i];
            t.phase = TouchPhase.Ended;
            Put(t);
        }

        // Called after each frame: the frame's key edges are spent, ended touches go, the rest
        // stand still until moved.
        public static void EndFrame()
        {
            s_Down.Clear();
            s_Up.Clear();
            s_Touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < s_Touches.Count; i++)
            {
                Touch t = s_Touches[i];
                t.phase = TouchPhase.Stationary;
                t.deltaPosition = Vector2.zero;
                s_Touches[i] = t;
            }
            s_TouchArray = s_Touches.ToArray();
        }

        public static void ResetStub()
        {
            s_Held.Clear();
            s_Down.Clear();
            s_Up.Clear();
            s_Touches.Clear();
            s_TouchArray = new Touch[0];
            mousePosition = Vector3.zero;
            acceleration = Vector3.zero;
            gyroRotationRate = Vector3.zero;
        }

        internal static bool IsHeld(KeyCode key) { return s_Held.Contains(key); }
        internal static bool WentDown(KeyCode key) { return s_Down.Contains(key); }
        internal static bool WentUp(KeyCode key) { return s_Up.Contains(key); }
        internal static Touch[] Touches { get { return s_TouchArray; } }

        private static int Find(int fingerId)
        {
            return s_Touches.FindIndex(t => t.fingerId == fingerId);
        }

        private static void Put(Touch t)
        {
            int i = Find(t.fingerId);
            if (i < 0)
            {
                s_Touches.Add(t);
            }
            else
            {
                s_Touches[i] = t;
            }
            s_TouchArray = s_Touches.ToArray();
        }
    }
}
