/*
 * Links crystal item definitions to the premium pack that sells them, and builds display strings
 * for crystals. The first pack or cost lookup builds a static dictionary from each temporary
 * inventory item definition to the first premium pack listing it, storing that pack's id and soft
 * and premium costs; later lookups only read that dictionary. The description key and summon-time
 * helpers do not use it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Photon.MmoDemo.Common;
using UnityEngine;

public static class CrystalInfoHelper
{
	private class CrystalInfo
	{
		public int packDefId;

		public int softCost;

		public int premiumCost;
	}

	private static Dictionary<int, CrystalInfoHelper.CrystalInfo> CrystalData
	{
		get;
		set;
	}

	private static bool dataDictionaryBuilt;

	private static void BuildDataDictionary()
	{
		if (CrystalInfoHelper.dataDictionaryBuilt)
		{
			return;
		}
		CrystalInfoHelper.CrystalData = new Dictionary<int, CrystalInfoHelper.CrystalInfo>();
		// Crystals are the TemporaryInventoryItem definitions; one that no pack contains gets no
		// entry.
		List<InventoryItemDefinition> list = (from x in InventoryItemDefinitionController.Instance.Definitions
		where x.Type == InventoryItemType.TemporaryInventoryItem
		select x).ToList<InventoryItemDefinition>();
		IEnumerable<PremiumPackDefinition> definitions = PremiumPackDefinitionController.Instance.Definitions;
		using (List<InventoryItemDefinition>.Enumerator enumerator = list.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				InventoryItemDefinition crystalDef = enumerator.Current;
				IEnumerable<PremiumPackDefinition> source = from x in definitions
				where x.Items.Any((PremiumItem y) => y.ItemId == crystalDef.Id)
				select x;
				// A crystal found in several packs only logs a warning; the first pack found is
				// used.
				if (source.Count<PremiumPackDefinition>() > 1)
				{
					Debug.LogWarning("Found more than one pack definition containing crystal def id: " + crystalDef.Id);
				}
				PremiumPackDefinition premiumPackDefinition = source.FirstOrDefault<PremiumPackDefinition>();
				if (premiumPackDefinition != null)
				{
					CrystalInfoHelper.CrystalInfo item = new CrystalInfoHelper.CrystalInfo
					{
						packDefId = premiumPackDefinition.Id,
						premiumCost = premiumPackDefinition.PremiumCurrencyCost,
						softCost = premiumPackDefinition.SoftCurrencyCost
					};
					CrystalInfoHelper.CrystalData.Add(crystalDef.Id, item);
				}
			}
		}
		// Set after the loop, so the dictionary is built once and not rebuilt later.
		CrystalInfoHelper.dataDictionaryBuilt = true;
	}

	public static int GetPackDefIdForCrystalId(int crystalId)
	{
		if (!CrystalInfoHelper.dataDictionaryBuilt)
		{
			CrystalInfoHelper.BuildDataDictionary();
		}
		CrystalInfoHelper.CrystalInfo crystalInfo;
		// An unknown id returns 0 without logging.
		CrystalInfoHelper.CrystalData.TryGetValue(crystalId, out crystalInfo);
		if (crystalInfo != null)
		{
			return crystalInfo.packDefId;
		}
		return 0;
	}

	/// <summary>
	/// Key is the prefix plus a quality part and an affinity part, e.g. Rare Fire gives
	/// "UI_CRYSTALINFO_SHINYFIRE"; Common and FirstTime map to NORMAL, Normal and any other quality
	/// to DULL, and an affinity outside the five cases adds nothing.
	/// </summary>
	public static string BuildDescriptionStringKey(InventoryItemDefinition crystalDef)
	{
		string text = "UI_CRYSTALINFO_";
		switch (crystalDef.Quality)
		{
		case CrystalSummonQuality.Common:
		case CrystalSummonQuality.FirstTime:
			text += "NORMAL";
			break;
		case CrystalSummonQuality.Rare:
			text += "SHINY";
			break;
		case CrystalSummonQuality.Normal:
		default:
			text += "DULL";
			break;
		}
		switch (crystalDef.AffinityType)
		{
		case Affinity.Fire:
			text += "FIRE";
			break;
		case Affinity.Water:
			text += "WATER";
			break;
		case Affinity.Earth:
			text += "EARTH";
			break;
		case Affinity.Dark:
			text += "DARK";
			break;
		case Affinity.Light:
			text += "LIGHT";
			break;
		}
		return text;
	}

	public static int GetCost(int crystalId, bool usingSoftCurrency)
	{
		if (!CrystalInfoHelper.dataDictionaryBuilt)
		{
			CrystalInfoHelper.BuildDataDictionary();
		}
		CrystalInfoHelper.CrystalInfo crystalInfo;
		CrystalInfoHelper.CrystalData.TryGetValue(crystalId, out crystalInfo);
		if (crystalInfo != null)
		{
			return usingSoftCurrency ? crystalInfo.softCost : crystalInfo.premiumCost;
		}
		// Unlike the pack lookup, a missing id logs an error here before returning 0.
		Debug.LogError("Couldn't find cost information for crystal with id: " + crystalId);
		return 0;
	}

	/// <summary>
	/// Splits minutes into whole hours and a remainder, each shown only when positive and singular
	/// only for 1: 125 gives plural hours for 2, a space, then plural minutes for 5; 60 gives the
	/// hour part only; zero or negative gives an empty string.
	/// </summary>
	public static string GetSummonTimeString(int summonTimeMinutes)
	{
		int hours = summonTimeMinutes / 60;
		int minutes = summonTimeMinutes % 60;
		string text = string.Empty;
		if (hours > 0)
		{
			text = PriroRex.String((hours <= 1) ? "UI_HOUR_SINGULAR" : "UI_HOUR_PLURAL", new string[]
			{
				PriroRex.Number(hours)
			});
		}
		if (minutes > 0)
		{
			if (text.Length > 0)
			{
				text += " ";
			}
			text += PriroRex.String((minutes <= 1) ? "UI_MINUTE_SINGULAR" : "UI_MINUTE_PLURAL", new string[]
			{
				PriroRex.Number(minutes)
			});
		}
		return text;
	}
}
