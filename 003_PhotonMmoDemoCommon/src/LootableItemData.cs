namespace Photon.MmoDemo.Common
{
	/// <summary>
	/// Describes a looting source and its characteristics.
	/// </summary>
	public class LootableItemData : EntityData
	{
		public LootableItemData()
		{
			// 0 means no model, loot table or range has been set. Enabled defaults to true, so the
			// object can be interacted with once loaded unless the data says otherwise.
			ModelGuid = 0;
			UsedModelGuid = 0;
			LootTableId = 0;
			InteractionRange = 0.0f;
			Enabled = true;
		}


		/// <summary>
		/// The model guid for the loot when it's not used.
		/// </summary>
		public int ModelGuid { get; set; }

		/// <summary>
		/// The model guid for the loot when it's used.
		/// </summary>
		public int UsedModelGuid { get; set; }
	
		/// <summary>
		/// The id of the loot table to use when interacting with this.
		/// </summary>
		public int LootTableId { get; set; }
	
		/// <summary>
		/// The range from which this object can be interacted with.
		/// </summary>
		public float InteractionRange { get; set; }
	
		/// <summary>
		/// If true, this will be interactable after being loaded.
		/// </summary>
		public bool Enabled { get; set; }
	}
}
