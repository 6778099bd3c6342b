// Stand-in for the Unity engine (UnityEngine): Input (no device: nothing is pressed or touched), Touch, KeyCode,
// Screen and the on-screen keyboard.

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0, Ended = 3, Canceled = 4
    }

    public struct Touch
    {
        public int fingerId { get; }
        public Vector2 position { get; }
        public TouchPhase phase { get; }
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

    /// <summary>No keyboard, mouse, controller or touch screen is attached here: nothing is ever pressed or touched
    /// and no axis moves.</summary>
    public static class Input
    {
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
            get { return 0; }
        }

        public static Touch GetTouch(int index)
        {
            return new Touch();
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

    /// <summary>The on-screen keyboard: Open returns one holding the text; nothing is typed on it here.</summary>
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
