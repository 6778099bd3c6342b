/*
 * Holds one hero's definition id, experience, evolution and instance id, and converts them to and
 * from a dictionary keyed by the constants in the nested SerializationKeys class, so Serialize and
 * Deserialize always use the same key names.
 */
using System;
using System.Collections.Generic;

namespace Photon.MmoDemo.Common
{
	public class SerializableHero
	{
		#region Private Variables

		private int _HeroDefinitionId;

		private int _HeroExperience;

		private int _HeroEvolution;

		private string _HeroInstanceId;

		#endregion


		#region Constructors

		public SerializableHero()
		{
			HeroDefinitionId = 0;
			HeroExperience = 0;
			HeroEvolution = 0;
			// A default-constructed hero gets a fresh GUID string as its instance id so that
			// separately created heroes can be told apart; deserialized heroes take the stored id
			// instead.
			HeroInstanceId = Guid.NewGuid().ToString();
		}

		public SerializableHero(Dictionary<object, object> serializedHero)
		{
			Deserialize(serializedHero);
		}

		#endregion


		#region Public Properties

		public int HeroDefinitionId
		{
			get { return _HeroDefinitionId; }
			set { _HeroDefinitionId = value; }
		}

		public int HeroExperience
		{
			get { return _HeroExperience; }
			set { _HeroExperience = value; }
		}

		public int HeroEvolution
		{
			get { return _HeroEvolution; }
			set { _HeroEvolution = value; }
		}

		public string HeroInstanceId
		{
			get { return _HeroInstanceId; }
			set { _HeroInstanceId = value; }
		}

		#endregion


		#region Public Methods

		public Dictionary<object, object> Serialize()
		{
			var hero = new Dictionary<object, object>
			{
				{ SerializationKeys.HeroDefinitionId, HeroDefinitionId },
				{ SerializationKeys.HeroExperience, HeroExperience },
				{ SerializationKeys.HeroEvolution, HeroEvolution },
				{ SerializationKeys.HeroInstanceId, HeroInstanceId },
			};

			return hero;
		}

		#endregion


		#region Private Methods

		/// <summary>
		/// Every key is required here: the dictionary indexer throws KeyNotFoundException on a
		/// missing key and each cast throws if the value has another type, so a dictionary produced
		/// by Serialize is the expected input.
		/// </summary>
		private void Deserialize(Dictionary<object, object> serializedHero)
		{
			HeroDefinitionId = (int)serializedHero[SerializationKeys.HeroDefinitionId];
			HeroExperience = (int)serializedHero[SerializationKeys.HeroExperience];
			HeroEvolution = (int)serializedHero[SerializationKeys.HeroEvolution];
			HeroInstanceId = (string)serializedHero[SerializationKeys.HeroInstanceId];
		}

		#endregion


		private static class SerializationKeys
		{
			public const string HeroDefinitionId = "HeroDefinitionId";
			public const string HeroExperience = "HeroExperience";
			public const string HeroEvolution = "HeroEvolution";
			public const string HeroInstanceId = "HeroInstanceId";
		}
	}
}
