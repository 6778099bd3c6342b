/*
 * Converts a Color's red, green and blue channels into a bracketed six-digit uppercase hex tag
 * such as [FF8000], dropping alpha.
 */
using UnityEngine;

public static class HexHelper
{
    public static string ToGUIHexString(this Color color)
    {
        var red = (byte)Mathf.RoundToInt(color.r * 255f);
        var green = (byte)Mathf.RoundToInt(color.g * 255f);
        var blue = (byte)Mathf.RoundToInt(color.b * 255f);
        return "[" + ToHex(red) + ToHex(green) + ToHex(blue) + "]";
    }

    private static string ToHex(byte component)
    {
        var digits = "0123456789ABCDEF";
        // Emits the high digit and then the low digit: 200 gives 200/16=12 ('C') and 200%16=8, so
        // "C8".
        return digits[component / 16].ToString() + digits[component % 16].ToString();
    }
}
