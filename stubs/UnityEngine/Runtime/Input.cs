// Stand-in for UnityEngine.Input (Unity engine): input state as settable statics, so a test can simulate mouse, touches and keys.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        public static Vector3 mousePosition { get; set; }
        public static Touch[] touches { get; set; } = new Touch[0];
        public static int touchCount { get { return touches.Length; } }
        public static HashSet<int> MouseButtons { get; } = new HashSet<int>();
        public static HashSet<int> MouseButtonsDown { get; } = new HashSet<int>();
        public static HashSet<int> MouseButtonsUp { get; } = new HashSet<int>();
        public static HashSet<KeyCode> KeysDown { get; } = new HashSet<KeyCode>();
        public static Dictionary<string, float> Axes { get; } = new Dictionary<string, float>();

        public static bool GetMouseButton(int button) { return MouseButtons.Contains(button); }
        public static bool GetMouseButtonDown(int button) { return MouseButtonsDown.Contains(button); }
        public static bool GetMouseButtonUp(int button) { return MouseButtonsUp.Contains(button); }
        public static bool GetKeyDown(KeyCode key) { return KeysDown.Contains(key); }
        public static Touch GetTouch(int index) { return touches[index]; }

        public static float GetAxis(string axisName)
        {
            float value;
            return Axes.TryGetValue(axisName, out value) ? value : 0f;
        }
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { Escape = 27 }
}
