// Replaces NGUI: NGUIText, the shared text settings and helpers behind labels. There are no font files here: a glyph is half the font size wide and a line is the font size high.
using System.Text;
using UnityEngine;

public static class NGUIText
{
    public enum Alignment
    {
        Automatic,
        Left,
    }

    /// <summary>The font to measure with (a UnityEngine.Object: the engine stand-in has no Font type).</summary>
    public static Object dynamicFont;
    public static int fontSize = 16;
    public static float fontScale = 1f;
    /// <summary>The width labels wrap their text at.</summary>
    internal static int rectWidth = 1000000;

    static float finalSize = 16f;

    /// <summary>Works out the glyph size from the settings above.</summary>
    public static void Update(bool request)
    {
        finalSize = fontSize * fontScale;
    }

    static float GlyphWidth
    {
        get { return finalSize * 0.5f; }
    }

    /// <summary>Size of the text as printed (symbols take no room).</summary>
    public static Vector2 CalculatePrintedSize(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return Vector2.zero;
        }
        string[] lines = text.Split('\n');
        int longest = 0;
        foreach (string line in lines)
        {
            longest = Mathf.Max(longest, StripSymbols(line).Length);
        }
        return new Vector2(longest * GlyphWidth, lines.Length * finalSize);
    }

    /// <summary>Breaks the text into lines at spaces so that no line is wider than rectWidth.</summary>
    public static string WrapText(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return text;
        }
        int perLine = Mathf.Max(1, Mathf.FloorToInt(rectWidth / Mathf.Max(GlyphWidth, 0.01f)));
        StringBuilder sb = new StringBuilder();
        string[] lines = text.Split('\n');
        for (int i = 0; i < lines.Length; ++i)
        {
            if (i > 0) sb.Append('\n');
            int count = 0;
            bool first = true;
            foreach (string word in lines[i].Split(' '))
            {
                int len = StripSymbols(word).Length;
                if (!first && count + 1 + len > perLine)
                {
                    sb.Append('\n');
                    count = 0;
                }
                else if (!first)
                {
                    sb.Append(' ');
                    ++count;
                }
                sb.Append(word);
                count += len;
                first = false;
            }
        }
        return sb.ToString();
    }

    /// <summary>Removes the markup: [RRGGBB] and [RRGGBBAA] colours, [-], [b], [i], [u], [s], [c], [sub], [sup], [url=..] and their closings.</summary>
    public static string StripSymbols(string text)
    {
        if (text == null)
        {
            return null;
        }
        StringBuilder sb = new StringBuilder(text.Length);
        for (int i = 0; i < text.Length; )
        {
            int len = text[i] == '[' ? SymbolLength(text, i) : 0;
            if (len > 0)
            {
                i += len;
            }
            else
            {
                sb.Append(text[i++]);
            }
        }
        return sb.ToString();
    }

    static int SymbolLength(string text, int index)
    {
        int close = text.IndexOf(']', index);
        if (close < 0)
        {
            return 0;
        }
        string inner = text.Substring(index + 1, close - index - 1);
        switch (inner)
        {
            case "-": case "b": case "i": case "u": case "s": case "c": case "sub": case "sup":
            case "/b": case "/i": case "/u": case "/s": case "/c": case "/sub": case "/sup": case "/url":
                return inner.Length + 2;
        }
        if (inner.StartsWith("url="))
        {
            return inner.Length + 2;
        }
        if (inner.Length == 6 || inner.Length == 8)
        {
            foreach (char ch in inner)
            {
                if (!System.Uri.IsHexDigit(ch))
                {
                    return 0;
                }
            }
            return inner.Length + 2;
        }
        return 0;
    }
}
