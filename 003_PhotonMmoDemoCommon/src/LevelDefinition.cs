using System;


namespace Photon.MmoDemo.Common
{
	/// <summary>
	/// Describes the number of experience points an agent needs to earn in order to be of this level.
	/// </summary>
	[Serializable]
	public sealed class LevelDefinition : IDefinition
	{
		#region Constructors

		/// <summary>
		/// Nothing here keeps StartExperience, ExperienceSpan and EndExperience consistent. Each is
		/// set independently by the config.
		/// </summary>
		public LevelDefinition() { }

		#endregion

		#region Data

		/// <summary>
		/// The actual level this object is about.
		/// </summary>
		public int Level { get; set; }

		/// <summary>
		/// The total experience span for a single level, from beginning to end.
		/// </summary>
		public int ExperienceSpan { get; set; }

		/// <summary>
		/// The total experience of the level previous to the one this object refers to.
		/// </summary>
		public int StartExperience { get; set; }

		/// <summary>
		/// The final experience total for this level.
		/// </summary>
		public int EndExperience { get; set; }

		#endregion

		public int Id { get; set; }
		public string Name { get; set; }
	}
}
