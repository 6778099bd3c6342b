/*
 * Static color helpers that build grays, set alpha, and desaturate by blending toward the average
 * of the channels.
 */
using UnityEngine;

public class ColorUtil
{
	public static Color colorGhostSprite = new Color( 0.2f, 0.2f, 0.2f, 0.3f );

	public static Color GetAlteredColor(Color color, float desaturate, float multiply, float lighten)
	{
		// Desaturates first, then scales RGB by multiply with alpha kept, then adds lighten to
		// every channel including alpha.
		return Desaturate(color, desaturate) * GetGray(multiply, 1f) + GetGray(lighten, lighten);
	}
	
	public static Color Desaturate(Color color, float amount)
	{
		float avg = (color.r + color.g + color.b) / 3f;
		return Color.Lerp(color, GetGray(avg, 1f), amount);
	}
	
	public static Color GetFadedColor(Color color, float a = 0f)
	{
		return new Color(color.r, color.g, color.b, a);
	}
	
	public static Color GetGray(float val, float a = 1f)
	{
		return new Color(val, val, val, a);
	}
}
