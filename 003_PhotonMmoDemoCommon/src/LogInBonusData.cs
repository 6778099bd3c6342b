/*
 * Login bonus state that is turned into a dictionary of arrays for sending and rebuilt from one,
 * with daily and milestone counts, bonus entries and awarded item id and quantity lists.
 */
using System.Collections.Generic;

namespace Photon.MmoDemo.Common
{
	public sealed class LogInBonusData
	{
		public int dailyCount;
		public int milestoneCount;
		public List<Dictionary<object, object>> dailyBonuses;
		public List<Dictionary<object, object>> milestoneBonuses;
		public List<int> awardedItemIds;
		public List<int> awardedItemQuantities;

		public LogInBonusData()
		{
			dailyCount = 0;
			milestoneCount = 0;
			dailyBonuses = new List<Dictionary<object, object>>();
			milestoneBonuses = new List<Dictionary<object, object>>();
			awardedItemIds = new List<int>();
			awardedItemQuantities = new List<int>();
		}

		/// <summary>
		/// Fills every field through Deserialize, so the given dictionary must hold all required
		/// keys.
		/// </summary>
		public LogInBonusData(Dictionary<object, object> serializedData)
		{
			Deserialize(serializedData);
        }

		/// <summary>
		/// Lists are written as new arrays. MilestoneBonuses is not written, so a dictionary made
		/// here and read back by Deserialize gives an empty milestone list.
		/// </summary>
		public Dictionary<object, object> Serialize()
		{
			return new Dictionary<object, object>
			{
				{SerializationKeys.DailyCount, dailyCount},
				{SerializationKeys.MilestoneCount, milestoneCount},
				{SerializationKeys.DailyBonuses, dailyBonuses.ToArray()},
				{SerializationKeys.AwardedItemIds, awardedItemIds.ToArray()},
				{SerializationKeys.AwardedItemQuantities, awardedItemQuantities.ToArray()},
			};
		}

		/// <summary>
		/// Required keys are read with direct casts: a missing key throws KeyNotFoundException, and
		/// a value of another type, such as a boxed long for a count, throws InvalidCastException.
		/// Each array is copied into a new list, so later changes to the lists do not touch the
		/// source arrays.
		/// </summary>
		public void Deserialize(Dictionary<object, object> serializedDefinition)
		{
			dailyCount = (int)serializedDefinition[SerializationKeys.DailyCount];
			milestoneCount = (int)serializedDefinition[SerializationKeys.MilestoneCount];
			dailyBonuses = new List<Dictionary<object, object>>((Dictionary<object, object>[])serializedDefinition[SerializationKeys.DailyBonuses]);
		    // MilestoneBonuses is the only optional key; without it the milestone list is empty
		    // rather than null.
		    if (serializedDefinition.ContainsKey(SerializationKeys.MilestoneBonuses))
		    {
		        milestoneBonuses = new List<Dictionary<object, object>>(
		            (Dictionary<object, object>[]) serializedDefinition[SerializationKeys.MilestoneBonuses]);
		    }
		    else
		    {
                milestoneBonuses = new List<Dictionary<object, object>>();
		    }
			awardedItemIds = new List<int>((int[])serializedDefinition[SerializationKeys.AwardedItemIds]);
			awardedItemQuantities = new List<int>((int[])serializedDefinition[SerializationKeys.AwardedItemQuantities]);
        }

		/// <summary>
		/// String keys shared by Serialize and Deserialize; renaming one changes the format on both
		/// sides.
		/// </summary>
		private class SerializationKeys
		{
            public const string DailyCount = "DailyCount";
			public const string MilestoneCount = "MilestoneCount";
			public const string DailyBonuses = "DailyBonuses";
			public const string MilestoneBonuses = "MilestoneBonuses";
			public const string AwardedItemIds = "AwardedItemIds";
			public const string AwardedItemQuantities = "AwardedItemQuantities";
		}
	}
}
