using System;
using Photon.MmoDemo.Common;


namespace Photon.MmoDemo.Common
{
	/// <summary>
	/// On server, definition is only used to figure out if the Icon ID is a valid icon before
	/// the guild creation/profile master changes inside the database ensue.
	/// Then, the TextureGuid corresponds directly to the icon ID in the DB
	/// </summary>
	[Serializable]
	public sealed class IconDefinition : IDefinition
	{
		//=== ID / Name ===
		/// <summary>
		/// Unique ID of this icon definition, matching both the number with which this texture
		/// asset is identified across client and server containing the actual texture, and
		/// the id in the database associated with it.
		/// </summary>
		public int Id { get; set; }

		/// <summary>
		/// Unique name of this icon definition.
		/// </summary>
		public string Name { get; set; }


		//=== Type ===
		/// <summary>
		/// Indicates if this icon is a guild or non-guild icon.
		/// </summary>
		public bool IsGuildIcon { get; set; }


		/// <summary>
		/// Constructor.
		/// </summary>
		public IconDefinition()
		{
			// Only Name is set. Id stays 0 and IsGuildIcon stays false, so a new instance counts
			// as a non-guild icon.
			Name = string.Empty;
		}
	}
}
