/*
 * Maps each Affinity value to a display color held in public static fields, so reassigning a field
 * changes what later lookups return.
 */
using UnityEngine;
using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;

public class AffinityInfo
{
	public class AffinityIconData
	{
		public string spriteName;
		public Color color;
	}
	
	/// <summary>
	/// Channels are written as 0–255 and divided by 255f, e.g. 170/255f ≈ 0.667; alpha is left at
	/// 1.
	/// </summary>
	public static Color AffinityColorWater = new Color(170 / 255f, 230 / 255f, 230 / 255f);
	public static Color AffinityColorDark = new Color(180 / 255f, 150 / 255f, 210 / 255f);
	public static Color AffinityColorFire = new Color(202 / 255f, 0, 0);
	public static Color AffinityColorNature = new Color(29 / 255f, 173 / 255f, 14 / 255f);
	public static Color AffinityColorLight = new Color(230 / 255f, 240 / 255f, 80 / 255f);
	
	public static Color GetColorForAffinity(Affinity affinity)
	{
		switch (affinity) 
		{
		case Affinity.Dark:
			return AffinityColorDark;
		case Affinity.Nature:
			return AffinityColorNature;
		case Affinity.Fire:
			return AffinityColorFire;
		case Affinity.Light:
			return AffinityColorLight;
		case Affinity.Water:
			return AffinityColorWater;
		// Any value without a case, such as Affinity.None, logs a warning and falls back to white.
		default:
			Debug.LogWarning("GetColorForAffinity with unknown affinity " + affinity);
			return Color.white;
		}
	}
}
