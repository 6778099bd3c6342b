/*
 * Converts hero rarities to short codes and parses rarity names back into the enum.
 */
using System;

namespace Photon.MmoDemo.Common
{
    public static class HeroRarityHelper
	{
	    /// <summary>
	    /// Each rarity maps to a one- or two-letter code, for example SuperRare gives "SR"; an enum
	    /// value not listed here throws instead of falling back.
	    /// </summary>
	    public static string ToShortString(this HeroRarity rarity)
	    {
            switch (rarity)
            {
                case HeroRarity.Common:
                    return "C";
                case HeroRarity.Uncommon:
                    return "U";
                case HeroRarity.Rare:
                    return "R";
                case HeroRarity.SuperRare:
                    return "SR";
                case HeroRarity.UltraRare:
                    return "UR";
                default:
                    throw new NotImplementedException("no short string for rarity " + rarity);
            }
        }

	    /// <summary>
	    /// Matches full enum names such as "Rare", not the short codes above, so "SR" returns
	    /// false; the comparison is case-sensitive.
	    /// </summary>
	    public static bool TryGetHeroRarityForString(string str, out HeroRarity outHeroRarity)
	    {
	        var heroRarityTypes = Enum.GetValues(typeof (HeroRarity));
            foreach (HeroRarity heroRarity in heroRarityTypes)
	        {
	            if (heroRarity.ToString().Equals(str))
	            {
	                outHeroRarity = heroRarity;
	                return true;
	            }
	        }

	        // On no match, including a null string, the out value is set to Common and false is
	        // returned.
	        outHeroRarity = HeroRarity.Common;
	        return false;
	    }
	}
}
