using System.Collections.Generic;

namespace Photon.MmoDemo.Common
{
	/// <summary>
	/// Defintion of the hero drop rates
	/// Container class for HeroDropGroup
	/// </summary>
	public class HeroDropRateDefinition : IDefinition
	{
		/// <summary>
		/// Id and Name start as 0 and an empty string. Nothing here checks that the name is unique.
		/// </summary>
		int definitionId;
		string definitionName;
		List<HeroDropGroup> heroDropGroups;

		/// <summary>
		/// Constructs the container with an empty list of drop groups
		/// </summary>
		public HeroDropRateDefinition()
		{
			Id = 0;
			Name = "";

			int NumRarity = System.Enum.GetNames(typeof(HeroRarity)).Length;

			//Builds the containers for drop rates.
			//It's up to the config to fill it in
			HeroDropGroups = new List<HeroDropGroup>();
		}

		/// <summary>
		/// ID of this drop rate definition
		/// </summary>
		public int Id
		{
			get { return definitionId; }
			set { definitionId = value; }
		}

		/// <summary>
		/// Unique name of this drop rate definition
		/// </summary>
		public string Name
		{
			get { return definitionName; }
			set { definitionName = value; }
		}

		/// <summary>
		/// The hero DropGroup/rarity rates 
		/// </summary>
		public List<HeroDropGroup> HeroDropGroups
		{
			get { return heroDropGroups; }
			// The setter replaces the whole list, so null can be stored here.
			set { heroDropGroups = value; }
		}
	}
}
