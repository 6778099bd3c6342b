// Stand-in for the Unity engine (UnityEngine): Input (nothing pressed unless a test sets it), Touch, KeyCode,
// Screen and the on-screen keyboard.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, KeypadEnter = 271, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5,
        JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9, JoystickButton10, JoystickButton11,
        JoystickButton12, JoystickButton13, JoystickButton14, JoystickButton15, JoystickButton16,
        JoystickButton17, JoystickButton18, JoystickButton19
    }

    /// <summary>Input state is plain data: tests fill the public sets/lists; the "down"/"up" sets and the touch
    /// list are cleared at the end of each frame.</summary>
    public static class Input
    {
        public static readonly HashSet<KeyCode> HeldKeys = new HashSet<KeyCode>();
        public static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();
        public static readonly HashSet<int> HeldMouseButtons = new HashSet<int>();
        public static readonly HashSet<int> MouseButtonsDown = new HashSet<int>();
        public static readonly HashSet<int> MouseButtonsUp = new HashSet<int>();
        public static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();
        public static readonly List<Touch> Touches = new List<Touch>();

        public static Vector3 mousePosition { get; set; }

        public static bool GetKey(KeyCode key)
        {
            return HeldKeys.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return KeysDown.Contains(key);
        }

        /// <summary>Key by name, e.g. "escape" or "a".</summary>
        public static bool GetKeyDown(string name)
        {
            KeyCode key;
            return System.Enum.TryParse(name, true, out key) && KeysDown.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return HeldMouseButtons.Contains(button);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return MouseButtonsDown.Contains(button);
        }

        public static bool GetMouseButtonUp(int button)
        {
            return MouseButtonsUp.Contains(button);
        }

        public static float GetAxis(string axisName)
        {
            float v;
            return Axes.TryGetValue(axisName, out v) ? v : 0f;
        }

        public static int touchCount
        {
            get { return Touches.Count; }
        }

        public static Touch GetTouch(int index)
        {
            return Touches[index];
        }

        public static string[] GetJoystickNames()
        {
            return new string[0];
        }

        internal static void EndFrame()
        {
            KeysDown.Clear();
            MouseButtonsDown.Clear();
            MouseButtonsUp.Clear();
            Touches.Clear();
        }

        internal static void Reset()
        {
            EndFrame();
            HeldKeys.Clear();
            HeldMouseButtons.Clear();
            Axes.Clear();
            mousePosition = Vector3.zero;
        }
    }

    /// <summary>A phone-sized screen; values settable.</summary>
    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
    }

    /// <summary>The on-screen keyboard: Open returns a keyboard whose state tests may set.</summary>
    public class TouchScreenKeyboard
    {
        public string text { get; set; }
        public bool active { get; set; }
        public bool done { get; set; }
        public bool wasCanceled { get; set; }

        public static TouchScreenKeyboard Open(string text)
        {
            return new TouchScreenKeyboard { text = text ?? "", active = true };
        }
    }
}
