/*
 * Holds shared client constants, including PlayerPrefs keys with their defaults, version numbers
 * and font sizes. It also maps game enums such as affinity, rarity, weapon type and event block
 * type to sprite names, icon ids or localization keys. Most mappers log a warning for values they
 * don't list and return a fallback, and each fallback differs from mapper to mapper.
 */
using System;
using UnityEngine;
using Core;
using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;

public static class ClientConstants
{
	/// <summary>
	/// Stored as a fraction from 0 to 1, not as a number from 0 to 100.
	/// </summary>
	public const float LowHealthPercent = 0.25f;
		
	#region PlayerPrefs

	/// <summary>
	/// The int defaults further down match these keys by name, and DisplayShadows is the only one
	/// that defaults to 0.
	/// </summary>
	public const string ToggleMusicPrefsKey = "musicToggle";
	public const string ToggleSoundPrefsKey = "soundToggle";

	public const string DamageNumbersPrefsKey = "damageNumbers";

	public const string EventNotificationsPrefsKey = "eventNotifications";
	public const string DailyBonusNotificationPrefsKey = "dailyBonusNotifications";
	public const string FreeSummonNotificationPrefsKey = "freeSummonNotifications";
	public const string DisplayShadows = "displayShadows";

	public const string DailyBonusTimeStampPrefsKey = "dailyBonusTimeStamp";

	public const string EveryplayRecordVideoPrefsKey = "everyplayRecordVideo";
	public const string EveryplayFaceCamPrefKey = "everyplayFaceCam";

	public const int ToggleMusicPrefsDefault = 1;
	public const int ToggleSoundPrefsDefault = 1;
	public const int DamageNumbersPrefsDefault = 1;

	public const int EventNotificationsPrefsDefault = 1;
	public const int DailyBonusNotificationsDefault = 1;
	public const int FreeSummonNotificationsDefault = 1;
	public const int DisplayShadowsDefault = 0;

	public const int EveryplayRecordVideoDefault = 1;
	public const int EveryplayFaceCamDefault = 1;

	public const string ClientDebugLogLevelKey = "ClientDebugLogLevel";

	public const string ClientSecretPrefsKey = "ClientSecret";
	public const string ClientSortPrefsKey = "ClientSortPreferenceKey";

	#endregion

	/// <summary>
	/// These are static readonly rather than const, so other assemblies read the value at run time
	/// instead of copying it in at compile time.
	/// </summary>
	public static readonly int ClientApiVersion = 70;
	public static readonly int ClientTutorialDungeonVersion = 1;

	public const string GoogleIABPublicKey = "YOUR_GOOGLE_IAB_PUBLIC_KEY";

	public const string AdColonyZoneId = "YOUR_ADCOLONY_ZONE_ID";
	public const string AdColonyAppVersion  = "version:1.0.0.0,store:google";
	public const string AdColonyAppId  = "YOUR_ADCOLONY_APP_ID";
	
	public const string iOSUpdateURL = "https://itunes.apple.com/app/idYOUR_APP_ID?mt=8";
	public const string androidUpdateURL = "https://play.google.com/store/apps/details?id=YOUR_PACKAGE_ID";
	
	public const int MaxLabelNumber = 99;
	public const int DefaultIntValue = 0;
	public const int SmallFontSize = 18;
	public const int MediumFontSize = 24;
	public const int LargeFontSize = 36;
	
	/// <summary>
	/// Returns an icon id for each affinity. Any affinity outside the five listed gives 0 with no
	/// warning, unlike the sprite-name helpers, which log and fall back.
	/// </summary>
	public static int GetIconIdForAffinity( Affinity affinity )
	{
		switch( affinity )
		{
			case Affinity.Earth:
				return 1035896288;
			case Affinity.Fire:
				return 1068852565;
			case Affinity.Dark:
				return -462028451;
			case Affinity.Water:
				return -1981004888;
			case Affinity.Light:
				return -1070311696;
		}
		
		return 0;
	}
	
	/// <summary>
	/// Affinities not listed log a warning and fall back to the fire sprite, so callers always get
	/// a non-empty name.
	/// </summary>
	public static string GetSpriteNameForAffinity( Affinity affinity )
	{
		switch( affinity )
		{
			case Affinity.Earth:
				return "icon_affinity_earth";
			case Affinity.Fire:
				return "icon_affinity_fire";
			case Affinity.Dark:
				return "icon_affinity_dark";
			case Affinity.Water:
				return "icon_affinity_water";
			case Affinity.Light:
				return "icon_affinity_light";
		}
		
		Debug.LogWarning( "unhandled icon name for affinity " + affinity );
		return "icon_affinity_fire";
	}

	/// <summary>
	/// Evolution 0 picks the base sprite, and any other value, including a negative one, picks the
	/// _plus variant. For example, Rare with evolution 2 gives rare_plus. Rarities not listed log a
	/// warning and use the ultra rare pair.
	/// </summary>
	public static string GetSpriteNameForRarityAndEvolution(HeroRarity rarity, int evolution)
	{
		switch (rarity)
		{
			case HeroRarity.Common:
				if (evolution == 0)
				{
					return "common";
				}
                return "common_plus";

			case HeroRarity.Uncommon:
				if (evolution == 0)
				{
					return "uncommon";
				}
                return "uncommon_plus";

			case HeroRarity.Rare:
				if (evolution == 0)
				{
					return "rare";
				}
                return "rare_plus";

			case HeroRarity.SuperRare:
				if (evolution == 0)
				{
					return "super_rare";
				}
                return "super_rare_plus";

			case HeroRarity.UltraRare:
				if (evolution == 0)
				{
					return "ultra_rare";
				}
                return "ultra_rare_plus";
		}

		Debug.LogWarning("unhandled icon name for rarity " + rarity);
        if (evolution == 0)
        {
            return "ultra_rare";
        }
        return "ultra_rare_plus";
	}

    /// <summary>
    /// Each rarity gets a short suffix. Values not listed log a warning and use the ultra rare
    /// sprite.
    /// </summary>
    public static string GetSpriteNameForRarityLong(HeroRarity rarity)
    {
        switch (rarity)
        {
            case HeroRarity.Common:
                return "rarity_long_c";

            case HeroRarity.Uncommon:
                return "rarity_long_u";

            case HeroRarity.Rare:
                return "rarity_long_r";

            case HeroRarity.SuperRare:
                return "rarity_long_sr";

            case HeroRarity.UltraRare:
                return "rarity_long_ur";
        }

        Debug.LogWarning("unhandled icon name for rarity " + rarity);
        return "rarity_long_ur";
    }
	
	/// <summary>
	/// Some sprite names differ from the enum names: Sword maps to shield and TwoHand maps to axe.
	/// Unknown types log a warning and reuse shield.
	/// </summary>
	public static string GetSpriteNameForClass( Weapon.AnimType animType )
	{
		switch( animType )
		{
		case Weapon.AnimType.Bow:
			return "bow";
		case Weapon.AnimType.DualWield:
			return "daggers";
		case Weapon.AnimType.Staff:
			return "staff";
		case Weapon.AnimType.Sword:
			return "shield";
		case Weapon.AnimType.TwoHand:
			return "axe";
		case Weapon.AnimType.Wand:
			return "wand";
		}
		
		Debug.LogWarning( "Unable to get sprite for anim (player class) type " + animType );
		return "shield";
	}
	
	/// <summary>
	/// Returns a localization key, not display text. Unknown types give an empty string after the
	/// warning, so callers must handle an empty result.
	/// </summary>
	public static string GetLocalizationStringForHeroClass( Weapon.AnimType animType )
	{
		switch( animType )
		{
			case Weapon.AnimType.Sword:
				return "CLASSNAMEKEY_SWORD";
			case Weapon.AnimType.Bow:
				return "CLASSNAMEKEY_BOW";
			case Weapon.AnimType.Wand:
				return "CLASSNAMEKEY_WAND";
			case Weapon.AnimType.TwoHand:
				return "CLASSNAMEKEY_TWOHAND";
			case Weapon.AnimType.DualWield:
				return "CLASSNAMEKEY_DUALWIELD";
			case Weapon.AnimType.Staff:
				return "CLASSNAMEKEY_STAFF";
		}
		
		Debug.LogWarning( "Unknown Weapon Anim Type" );
		return string.Empty;
	}
	
	/// <summary>
	/// Returns a localization key for the rarity, or an empty string after a warning for values not
	/// listed.
	/// </summary>
	public static string GetLocalizationStringForRarity( HeroRarity rarity )
	{
		switch( rarity )
		{
			case HeroRarity.Common:
				return "RARITY_COMMON";
			case HeroRarity.Uncommon:
				return "RARITY_UNCOMMON";
			case HeroRarity.Rare:
				return "RARITY_RARE";
			case HeroRarity.SuperRare:
				return "RARITY_SUPERRARE";
			case HeroRarity.UltraRare:
				return "RARITY_ULTRARARE";
		}
		
		Debug.LogWarning( "Unknown Rarity" );
		return string.Empty;
	}
	
	/// <summary>
	/// The integer values are used directly as indices into eventNodeIconStates, so they must stay
	/// 0 to 2 and in the same order as that array.
	/// </summary>
	public enum EventNodeState
	{
		Locked = 0,
		Unlocked = 1,
		Completed = 2,
	}

	/// <summary>
	/// Holds one suffix for each EventNodeState, indexed by the enum's integer value.
	/// </summary>
	private static readonly string[] eventNodeIconStates = new string[3]
	{
		"_unexplored",
		"_current",
		"_complete"
	};
	
	/// <summary>
	/// Joins a block-type prefix with the state suffix. For example, Fork with Unlocked gives
	/// portal_current. Auto and any block type not listed share the random prefix. A state cast
	/// outside 0 to 2 throws IndexOutOfRangeException.
	/// </summary>
	public static string GetIconForEventBlockType( EventBlockType blockType, EventNodeState state )
	{
		switch( blockType )
		{
			case EventBlockType.Boss:
				return "boss" + eventNodeIconStates[ (int)state ];
			case EventBlockType.Capture:
				return "spire" + eventNodeIconStates[ (int)state ];
			case EventBlockType.Fork:
				return "portal" + eventNodeIconStates[ (int)state ];
			case EventBlockType.Encounter:
				return "wave" + eventNodeIconStates[ (int)state ];
			case EventBlockType.Auto:
			default:
				return "random" + eventNodeIconStates[ (int)state ];
		}
	}
	
	/// <summary>
	/// Unlike the icon lookup, this returns the result of PriroRex.String for a key. A type not
	/// listed logs an error and returns an empty string with no fallback.
	/// </summary>
	public static string GetLocalizationDescriptionForEventBlockType( EventBlockType type )
	{
		switch( type )
		{
			case EventBlockType.Boss:
				return PriroRex.String( "UI_BATTLE_BOSS_DESCRIPTION" );
			case EventBlockType.Capture:
				return PriroRex.String( "UI_BATTLE_QUOTA_DESCRIPTION" );
			case EventBlockType.Fork:
				return PriroRex.String( "UI_BATTLE_WALKTHROUGH_DESCRIPTION" );
			case EventBlockType.Encounter:
				return PriroRex.String( "UI_BATTLE_WAVES_DESCRIPTION" );
			case EventBlockType.Auto:
				return PriroRex.String( "UI_BATTLE_RANDOM_DESCRIPTION" );
		}
		
		Debug.LogError( "No description found for block type " + type );
		return string.Empty;
	}
}
