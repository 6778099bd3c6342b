/*
 * Dictionary from hero rarity to count that reads its XML keys as rarity names rather than through
 * the key serializer.
 */
using System;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;

namespace Photon.MmoDemo.Common
{
	[Serializable]
	public sealed class HeroRaritySerializableDictionary : SerializableDictionary<HeroRarity, int>
	{
		public HeroRaritySerializableDictionary()
		{
		}

		public HeroRaritySerializableDictionary(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		/// <summary>
		/// Reads a HeroRarity element and parses its text by enum name; the end element is consumed
		/// even when parsing fails, so the reader moves past the key.
		/// </summary>
		protected override bool TryReadKey(XmlReader reader, XmlSerializer keySerializer, out HeroRarity key)
		{
			reader.ReadStartElement("HeroRarity");
			string enumString = reader.ReadString();

			var result = HeroRarityHelper.TryGetHeroRarityForString(enumString, out key);

			reader.ReadEndElement();
			
			return result;
		}
	}
}
