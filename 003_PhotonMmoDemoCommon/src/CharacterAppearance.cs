/*
 * Stores a character's look as five integer ids that round-trip through an object-keyed
 * dictionary. Serialize writes each id under its string key, Deserialize reads them back, and the
 * dictionary constructor simply runs Deserialize.
 */
using System;
using System.Collections.Generic;

namespace Photon.MmoDemo.Common
{
    [Serializable]
	public class CharacterAppearance
	{
        public CharacterAppearance() { }
        public CharacterAppearance(Dictionary<object, object> serializedCharacterAppearance)
        {
            Deserialize(serializedCharacterAppearance);
        }

		public int ModelId { get; set; }
		public int HeadId { get; set; }
		public int HairId { get; set; }
		public int HairColorId { get; set; }
        public int SkinColorId { get; set; }
		
		/// <summary>
		/// Key names shared by Serialize and Deserialize. Renaming one stops dictionaries written
		/// under the old name from being read.
		/// </summary>
		public sealed class SerializationKeys
		{
			public const string ModelId = "ModelId";
			public const string HeadId = "HeadId";
			public const string HairId = "HairId";
			public const string HairColorId = "HairColorId";
			public const string SkinColorId = "SkinColorId";
		}

		public Dictionary<object, object> Serialize()
		{
			return new Dictionary<object, object>
			{
				{ SerializationKeys.ModelId, this.ModelId},
				{ SerializationKeys.HeadId, this.HeadId},
				{ SerializationKeys.HairId, this.HairId},
				{ SerializationKeys.HairColorId, this.HairColorId },
                { SerializationKeys.SkinColorId, this.SkinColorId }
			};
		}

		/// <summary>
		/// Every key must be present, or the indexer throws KeyNotFoundException. Each value must
		/// be a boxed int, because unboxing a long or short throws InvalidCastException even when
		/// the number fits.
		/// </summary>
		public void Deserialize(Dictionary<object, object> serializedCharacter)
		{
			this.ModelId = (int)serializedCharacter[SerializationKeys.ModelId];
			this.HeadId = (int)serializedCharacter[SerializationKeys.HeadId];
			this.HairId = (int)serializedCharacter[SerializationKeys.HairId];
			this.HairColorId = (int)serializedCharacter[SerializationKeys.HairColorId];
			this.SkinColorId = (int)serializedCharacter[SerializationKeys.SkinColorId];
		}
	}
}
