// Stand-in for the Unity engine (UnityEngine): Input (no device: nothing is pressed; touches are those a test
// adds for one frame), Touch, KeyCode, Screen and the on-screen keyboard.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0, Moved = 1, Ended = 3, Canceled = 4
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; }
    }

    public enum KeyCode
    {
        Escape = 27,
        Alpha1 = 49, Alpha2, Alpha3, Alpha4,
        O = 111, X = 120, Z = 122,
        LeftControl = 306,
        JoystickButton4 = 334, JoystickButton5, JoystickButton6, JoystickButton7, JoystickButton9 = 339,
        JoystickButton11 = 341, JoystickButton12, JoystickButton13, JoystickButton14, JoystickButton15
    }

    /// <summary>No keyboard, mouse or controller is attached here: nothing is ever pressed and no axis moves. The
    /// touches are those a test adds; they last until the end of the frame.</summary>
    public static class Input
    {
        public static readonly List<Touch> Touches = new List<Touch>();

        public static Vector3 mousePosition
        {
            get { return Vector3.zero; }
        }

        public static bool GetKey(KeyCode key)
        {
            return false;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return false;
        }

        /// <summary>Key by name, e.g. "escape" or "a".</summary>
        public static bool GetKeyDown(string name)
        {
            return false;
        }

        public static bool GetMouseButton(int button)
        {
            return false;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return false;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return false;
        }

        public static float GetAxis(string axisName)
        {
            return 0f;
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
    }

    /// <summary>A phone-sized screen.</summary>
    public static class Screen
    {
        public static int width { get; } = 1280;
        public static int height { get; } = 720;
    }

    /// <summary>The on-screen keyboard: Open returns a keyboard whose state tests may set.</summary>
    public class TouchScreenKeyboard
    {
        public string text { get; set; }
        public bool active { get; set; }
        public bool done { get; }
        public bool wasCanceled { get; }

        public static TouchScreenKeyboard Open(string text)
        {
            return new TouchScreenKeyboard { text = text ?? "", active = true };
        }
    }
}
