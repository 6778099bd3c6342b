using System;
using System.Collections.Generic;
using ExitGames.Common.Util;
using System.Linq;


namespace Photon.MmoDemo.Common
{
	/// <summary>
	/// The loot table defines random drops and drates for those drops  
	/// </summary>
	public class LootTable : IDefinition, ITaggable
	{
		/// <summary>
		/// Constructs the table
		/// </summary>
		public LootTable()
		{
			// All lists start empty, not null. Item counts, currency amounts and drop chance start
			// at 0, so a fresh table drops nothing at random.
			Name = "Unnamed Loot Table";
			DisallowedRandomDropItemTypes = new List<InventoryItemType>();
			Tags = new List<string>();
			ExplicitDropSets = new List<ExplicitDropSet>();
		}

		#region IDefinition
		/// <summary>
		/// ID from the DefinitionManager database.
		/// </summary>
		public int Id { get; set; }

		/// <summary>
		/// Name of the definition.
		/// </summary>
		public string Name { get; set; }
		#endregion // IDefinition

		#region Data
		/// <summary>
		/// Minimum number of random items to drop from this table
		/// </summary>
		public int MinNumItemsDropped { get; set; }

		/// <summary>
		/// Maximum number of random items to drop from this table
		/// </summary>
		public int MaxNumItemsDropped { get; set; }

		/// <summary>
		/// Item types to exclude from random item drops.
		/// </summary>
		public List<InventoryItemType> DisallowedRandomDropItemTypes { get; set; }

		/// <summary>
		/// Minimum amount of soft currency to drop
		/// </summary>
		public int MinRandomSoftCurrency { get; set; }

		/// <summary>
		/// Maximum amount of soft currency to drop
		/// </summary>
		public int MaxRandomSoftCurrency { get; set; }

		/// <summary>
		/// Drop chance of items, [0f, 1f]
		/// </summary>
		private float itemDropPercentage;
		public float ItemDropPercentage
		{
			get {
				return this.itemDropPercentage;
			}
			set {
				// Values outside the range are clamped on assignment. For example, 1.5 is stored
				// as 1 and -0.2 as 0.
				this.itemDropPercentage = LootTable.Clamp01(value);
			}
		}

		/// <summary>
		/// Explicit Drop Sets to drop from this table
		/// </summary>
		public List<ExplicitDropSet> ExplicitDropSets { get; set; }

		/// <summary>
		/// List of tags on this loot table
		/// </summary>
		public List<string> Tags { get; set; }
		#endregion // Data

		/// <summary>
		/// Returns a value clamped between 0f and 1f
		/// </summary>
		/// <param name="value">Value to clamp</param>
		/// <returns>A float in the range [0f, 1f]</returns>
		private static float Clamp01(float value)
		{
			// Math.Min and Math.Max return NaN when given NaN, so a NaN input is stored unchanged.
			return Math.Max(Math.Min(value, 1f), 0f);
		}
	}
}
