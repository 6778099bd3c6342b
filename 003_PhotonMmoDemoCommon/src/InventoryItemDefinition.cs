using System;
using System.Collections.Generic;
using ExitGames.Common.Util;


namespace Photon.MmoDemo.Common
{
	/// <summary>
	/// Inventory Item Definition, contains purely static data
	/// </summary>
	[Serializable]
	public sealed class InventoryItemDefinition : IDefinition, ILocalizedDefinition, ITaggable
	{
		#region Static Members

		/// <summary>
		/// Fallback model used when the config sets no ModelGuid. It is not readonly, so it could
		/// be reassigned at runtime.
		/// </summary>
		private static int DefaultModelGuid = 1312690733;

		#endregion

		#region Constructors

		/// <summary>
		/// Constructor.
		/// </summary>
		public InventoryItemDefinition()
		{
			// These defaults give an unconfigured item a visible placeholder name and a zero cap.
			// ConsumeOnAcquire is not set and stays false.
			Type = InventoryItemType.Consumable;
			Name = "UNNAMED ITEM";
			DisplayName = "";
			DisplayNamePlural = "";
			ModelGuid = DefaultModelGuid;
			ItemCap = 0;
			// Each instance gets its own Tags list, so adding a tag never affects another
			// definition.
			Tags = new List<string>();
			storeIconGUID = 0;
			// AffinityType and Quality always have a value, even on items that are not summoning
			// crystals.
			AffinityType = Affinity.Fire;
			Quality = CrystalSummonQuality.Dull;
		}

		#endregion

		#region IDefinition interface

		/// <summary>
		/// The name of this item definition.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// The ID of this item definition.
		/// </summary>
		public int Id { get; set; }

		#endregion

		#region ILocalizedDefinition interface

		/// <summary>
		/// The name of this inventory item definiton as it appears when it is singular in number.
		/// </summary>
		public string DisplayName { get; set; }

		/// <summary>
		/// The name of this inventory item definition as it appears when it is plural in number.
		/// </summary>
		public string DisplayNamePlural { get; set; }

		#endregion

		#region DATA

		/// <summary>
		/// The type of this inventory item definition.
		/// </summary>
		public InventoryItemType Type { get; set; }

		/// <summary>
		/// Indicates if this inventory item will consume itself without being delivered on
		/// player acquisition.
		/// </summary>
		public bool ConsumeOnAcquire { get; set; }

		/// <summary>
		/// How many of the corresponding inventory items per each instance of
		/// this inventory item is delivered on player use.
		/// </summary>
		public int ItemCap { get; set; }

		/// <summary>
		/// HACK: Texture ID of where we can find the model to be displayed for this thing.
		/// If the item is a Hero, then this ModelGuid is the ModelVariant for their HeroArchetypeDefinition
		/// If the item is a Consumable Item Pack, then it represents the ModelDefintion ID for an International Resource Name item
		/// This value is temporary, until we have a mechanism to express when UI requires more complex models, for example have
		/// an EquipmentDefinition that links equipment type to models for a hero using their model variant or something instead of using
		/// this value directly
		/// </summary>
		public int ModelGuid { get; set; }

		/// <summary>
		/// The GUID of the Location for this Item in the Store
		/// </summary>
		public int storeIconGUID { get; set; }

		/// <summary>
		/// HACK: Tags that can be on inventory items to indicate abilities they have at various places,
		/// such as for the drop database to store categories, or for an actual inventory item to
		/// indicate that it can be equipped to somewhere
		/// </summary>
		public List<string> Tags { get; set; }

		/// <summary>
		/// Used for summoning hero crystals
		/// </summary>
		public Affinity AffinityType { get; set; }

		/// <summary>
		/// Used for summoning hero crystals
		///</summary>
		public CrystalSummonQuality Quality { get; set; }

		#endregion

		/// <summary>
		/// Overriden function to return basic data as a string
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// Example: Id 5, DisplayName "Potion", Name "potion_s", ItemCap 3 gives
			// "InventoryItem: ID: 5, Name: Potion (potion_s), Type: Consumable, Item Cap: 3". A
			// null DisplayName prints as nothing.
			string ReturnString = "InventoryItem: ID: " + Id.ToString() + ", Name: " + DisplayName + " (" + Name + "), Type: " + Type.ToString() + ", Item Cap: " + ItemCap;
			return ReturnString;
		}
	}
}
