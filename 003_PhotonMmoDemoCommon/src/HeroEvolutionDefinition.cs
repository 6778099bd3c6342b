using System;

namespace Photon.MmoDemo.Common
{
	/// <summary>
	/// Evolutions are used to describe a sequence of overrides to represent
	/// an evolution of a hero. For example, consider the "Rattle-Man" archetype.
	/// While the archetype itself defines the hero's stats, one evolution may
	/// override their mesh with a skeleton model version, while another may
	/// describe a mechanical version of the armor. Evolutions can also update the
	/// model's attack sound to reflect the source material in the mesh.
	/// </summary>
	[Serializable]
	public class HeroEvolutionDefinition : IDefinition
	{

		#region Constructors

		/// <summary>
		/// Nothing is initialised here, so Id starts at 0 and Name at null until the config sets
		/// them.
		/// </summary>
		public HeroEvolutionDefinition() { }

		#endregion

		#region IDefinition

		/// <summary>
		/// With [Serializable], the compiler-generated backing fields of these auto-properties are
		/// what gets serialized.
		/// </summary>
		public int Id { get; set; }
		public string Name { get; set; }

		#endregion

		#region Data
		
		/// <summary>
		/// The attribute modifier set to query for effectors
		/// </summary>
		public int AttributeModifierSetId { get; set; }

		#endregion

	}
}
