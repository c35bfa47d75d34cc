// Stand-in for Unity's Input: key, touch, button and axis state that the host or a test sets through StandIn.
// Leaves out the mouse, IME, acceleration and real devices.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Key, text and touch state are read from static tables that StandIn fills, and a key counts
    /// as down or up only in the frame whose number was recorded for it.
    /// </summary>
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();
        internal static readonly Dictionary<KeyCode, int> DownFrame = new Dictionary<KeyCode, int>();
        internal static readonly Dictionary<KeyCode, int> UpFrame = new Dictionary<KeyCode, int>();
        internal static readonly Dictionary<string, bool> Buttons = new Dictionary<string, bool>();
        internal static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();
        internal static readonly List<string> Joysticks = new List<string>();
        internal static string TypedText = "";
        internal static int TypedFrame = -1;
        internal static Touch[] CurrentTouches = new Touch[0];

        public static bool anyKey => Held.Count > 0;

        public static bool anyKeyDown
        {
            get
            {
                foreach (var frame in DownFrame.Values)
                {
                    if (frame == Time.frameCount)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public static string inputString => TypedFrame == Time.frameCount ? TypedText : "";

        public static Touch[] touches => (Touch[])CurrentTouches.Clone();

        public static int touchCount => CurrentTouches.Length;

        public static Touch GetTouch(int index) => CurrentTouches[index];

        public static bool GetKey(KeyCode key) => Held.Contains(key);

        public static bool GetKeyDown(KeyCode key) => DownFrame.TryGetValue(key, out var frame) && frame == Time.frameCount;

        public static bool GetKeyUp(KeyCode key) => UpFrame.TryGetValue(key, out var frame) && frame == Time.frameCount;

        /// <summary>
        /// A button or axis name that was never set gives false or 0 here, where Unity throws an
        /// ArgumentException for a name not set up in its Input Manager.
        /// </summary>
        public static bool GetButton(string buttonName) => Buttons.TryGetValue(buttonName, out var down) && down;

        public static float GetAxisRaw(string axisName) => Axes.TryGetValue(axisName, out var value) ? value : 0f;

        public static string[] GetJoystickNames() => Joysticks.ToArray();

        internal static void Clear()
        {
            Held.Clear();
            DownFrame.Clear();
            UpFrame.Clear();
            Buttons.Clear();
            Axes.Clear();
            Joysticks.Clear();
            TypedText = "";
            TypedFrame = -1;
            CurrentTouches = new Touch[0];
        }
    }
}
