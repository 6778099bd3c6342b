using System;
using System.Collections.Generic;


namespace Photon.MmoDemo.Common
{
	/// <summary>
	/// This serializable definition holds the information about the rewards a given user
	/// will get for "X" number of total Log Ins.
	/// </summary>
	[Serializable]
	public sealed class LogInBonusDefinition : IDefinition
	{
		#region Constructors
		/// <summary>
		/// Constructor.
		/// </summary>
		public LogInBonusDefinition()
		{
			// Requires one log-in by default. The lists start empty, not null.
			Id = 0;
			Name = "Unnamed Log In Bonus";
			DescriptionKey = "";
			RequiredLogIns = 1;
			RewardItems = new List<EventRewardItem>();
			// ItemWeights pairs with RewardItems by index, so both lists must keep the same order
			// and length.
			ItemWeights = new List<int>();
		}

		/// <summary>
		/// Constructor with serialized data.
		/// </summary>
		/// <param name="serializedDefintion">Serialized data.</param>
		public LogInBonusDefinition(Dictionary<object, object> serializedDefintion)
		{
			// Only DescriptionKey, RequiredLogIns and NGIconGuid are set here. Id stays 0, and
			// Name, RewardItems and ItemWeights stay null.
			Deserialize(serializedDefintion);
		}
		#endregion // Constructors

		#region IDefinition
		/// <summary>
		/// Unique definition's Id for fast search or retrieval.
		/// </summary>
		public int Id { get; set; }

		/// <summary>
		/// Definition's name.
		/// </summary>
		public string Name { get; set; }
		#endregion // IDefinition

		#region Data
		/// <summary>
		/// Description key.
		/// </summary>
		public string DescriptionKey { get; set; }

		/// <summary>
		/// The number of Log Ins that must have been registered by the system in order for
		/// this particular package of rewards be chosen at random to be given to any user.
		/// </summary>
		public int RequiredLogIns { get; set; }

		/// <summary>
		/// The icon that may be displayed in UI next to other things related to this definition.
		/// </summary>
		public int NGIconGuid { get; set; }

		/// <summary>
		/// Rewards to be given.
		/// </summary>
		public List<EventRewardItem> RewardItems { get; set; }

		/// <summary>
		/// Item weights. When a new item will be given to a user in the user's login history, we
		/// need to know how many times a user can receive the same item again until that item
		/// runs out as an option. E.g. a user can receive items[0] only 50 times, so itemWeights[0] = 50
		/// </summary>
		public List<int> ItemWeights { get; set; }
		#endregion // Data

		#region Serialization
		/// <summary>
		/// Serializes data.
		/// Serialize() and Deserialize() are used only when we need to save data onto Non-Graph database.
		/// </summary>
		/// <returns>Serialized data dictionary.</returns>
		public Dictionary<object, object> Serialize()
		{
			// Only these three values are written. Id, Name, RewardItems and ItemWeights do not
			// survive a round trip through this dictionary.
			Dictionary<object, object> SerializedLogInBonusDefinition =
				new Dictionary<object, object>
				{
					{ SerializationKeys.Description, DescriptionKey },
					{ SerializationKeys.LogIns, RequiredLogIns },
					{ SerializationKeys.IconId, NGIconGuid }
				};

			return SerializedLogInBonusDefinition;
		}

		/// <summary>
		/// Deserializes data.
		/// </summary>
		/// <param name="serializedDefinition">Serialized data.</param>
		public void Deserialize(Dictionary<object, object> serializedDefinition)
		{
			// A missing key throws KeyNotFoundException. A value of another type, such as a boxed
			// long, throws InvalidCastException.
			this.DescriptionKey = (string)serializedDefinition[SerializationKeys.Description];
			this.RequiredLogIns = (int)serializedDefinition[SerializationKeys.LogIns];
			this.NGIconGuid = (int)serializedDefinition[SerializationKeys.IconId];
		}
		#endregion // Serialization

		#region Serialization Keys
		/// <summary>
		/// Keys used for Serialize() and Deserialize() methods.
		/// </summary>
		private class SerializationKeys
		{
			/// <summary>
			/// These strings are the keys in stored data. Changing one stops older saved entries
			/// from deserializing.
			/// </summary>
			public const string Description = "Description";
			public const string LogIns = "LogIns";
			public const string IconId = "IconId";
		}
		#endregion // Serialization Keys
	}
}
