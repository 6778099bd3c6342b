using System;
using Photon.MmoDemo.Common;

// Public, because these variables are exposed to the inspector
[Serializable]
public sealed class GachaSummonEffectSetting
{  
	/// <summary>
	/// Summon-effect tier, picked per setting in the inspector.
	/// </summary>
	public enum SpellTier
	{
		Low,
		Med,
		High,
	};
	
	public HeroRarity rarity;
	public SpellTier tier = SpellTier.Low;
	
	/// <summary>
	/// Charge time for this effect setting.
	/// </summary>
	public float chargeTime = 1.0f;
}
