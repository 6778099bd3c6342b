// Stand-in for the Unity engine (UnityEngine): the immediate-mode GUI as plain holders; nothing is drawn and no
// button is ever pressed.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIContent
    {
        public GUIContent(string text)
        {
            this.text = text;
        }

        public string text { get; set; }
    }

    public class GUIStyle
    {
        /// <summary>A rough size: no fonts are measured here (8 by 16 pixels a character, one line per newline).</summary>
        public Vector2 CalcSize(GUIContent content)
        {
            string text = content == null || content.text == null ? "" : content.text;
            int longest = 0;
            string[] lines = text.Split('\n');
            foreach (string line in lines)
            {
                longest = Math.Max(longest, line.Length);
            }
            return new Vector2(longest * 8f, lines.Length * 16f);
        }
    }

    /// <summary>Styles by name.</summary>
    public class GUISkin : ScriptableObject
    {
        private readonly Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>(StringComparer.OrdinalIgnoreCase);

        public GUIStyle box
        {
            get { return this.GetStyle("box"); }
        }

        public GUIStyle GetStyle(string styleName)
        {
            GUIStyle style;
            if (!this.styles.TryGetValue(styleName, out style))
            {
                style = new GUIStyle();
                this.styles[styleName] = style;
            }
            return style;
        }
    }

    public sealed class GUILayoutOption
    {
    }

    public static class GUI
    {
        private static GUISkin current;
        private static GUISkin builtIn;

        /// <summary>The skin in use; setting null goes back to the built-in one.</summary>
        public static GUISkin skin
        {
            get
            {
                if (current != null)
                {
                    return current;
                }
                if (builtIn == null)
                {
                    builtIn = ScriptableObject.CreateInstance<GUISkin>();
                }
                return builtIn;
            }

            set
            {
                current = value;
            }
        }

        public static void Box(Rect position, GUIContent content)
        {
        }

        public static bool Button(Rect position, string text)
        {
            return false;
        }
    }

    public static class GUILayout
    {
        public static GUILayoutOption Height(float height)
        {
            // The height argument is dropped and the option carries nothing, while Unity's option
            // holds the fixed height for the layout.
            return new GUILayoutOption();
        }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            return false;
        }

        public static void Label(string text, params GUILayoutOption[] options)
        {
        }

        public static void Space(float pixels)
        {
        }

        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
        {
            // The value comes back exactly as passed, since no slider is dragged here, while Unity
            // returns the value the user set.
            return value;
        }

        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
        }

        public static void EndHorizontal()
        {
        }

        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options)
        {
        }

        public static void EndVertical()
        {
        }
    }
}
