/*
 * Models an inbox message and maps it to and from a dictionary, translating some field names to
 * different keys (id to "_id", senderUserId to "senderId", iconURI to "iconUri") and storing the
 * type enum as an int. Attached payloads are stored as an array of dictionaries; on reading, each
 * entry's "Type" string picks which payload class rebuilds it, and entries matching none are
 * dropped. Deserialize is public, so it can also overwrite an existing instance.
 */
using System.Linq;
using System.Collections.Generic;

namespace Photon.MmoDemo.Common
{
	public class SerializableInboxMessage
	{
		public string id = string.Empty;
		public string userId = string.Empty;
		public string senderUserId = string.Empty;
		public InboxMessageTypeEnum type = InboxMessageTypeEnum.Invalid;
		public string header = string.Empty;
		public string body = string.Empty;
		public bool localizeBody = false;
		public bool hasBeenSeen = false;
		public string iconURI = string.Empty;
		public List<IPayload> payload = new List<IPayload> ();

		public SerializableInboxMessage()
		{
		}

		public SerializableInboxMessage(Dictionary<object, object> properties)
		{
			Deserialize(properties);
		}

		public Dictionary<object, object> Serialize()
		{
			var dict = new Dictionary<object, object>(10)
			{
				{ "_id", id },
				{ "userId", userId },
				{ "senderId", senderUserId },
				{ "type", (int)type },
				{ "header", header },
				{ "body", body },
				{ "localizeBody", localizeBody },
				{ "hasBeenSeen", hasBeenSeen },
				{ "iconUri", iconURI },
				{ "payload", SerializePayload() },
			};

			return dict;
		}

		/// <summary>
		/// Missing keys leave the current values untouched; string fields read with as become null
		/// instead of throwing when the stored value is not a string, whereas the enum and bool
		/// casts throw on a mismatched type.
		/// </summary>
		public void Deserialize(Dictionary<object, object> properties)
		{
			object tempValue;

			if (properties.TryGetValue("_id", out tempValue))
				id = tempValue as string;

			if (properties.TryGetValue("userId", out tempValue))
				userId = tempValue as string;

			if (properties.TryGetValue("senderId", out tempValue))
				senderUserId = tempValue as string;

			if (properties.TryGetValue("type", out tempValue))
				type = (InboxMessageTypeEnum)tempValue;

			if (properties.TryGetValue("header", out tempValue))
				header = tempValue as string;

			if (properties.TryGetValue("body", out tempValue))
				body = tempValue as string;

			if (properties.TryGetValue("localizeBody", out tempValue))
				localizeBody = (bool)tempValue;

			if (properties.TryGetValue("hasBeenSeen", out tempValue))
				hasBeenSeen = (bool)tempValue;

			if (properties.TryGetValue("iconUri", out tempValue))
				iconURI = tempValue as string;

			if (properties.TryGetValue("payload", out tempValue))
				payload = DeserializePayload(tempValue as Dictionary<object, object>[]);
		}

		/// <summary>
		/// Null entries in the payload list are skipped, so the array can be shorter than the list,
		/// and a null list serializes as an empty array.
		/// </summary>
		private Dictionary<object, object>[] SerializePayload()
		{
			if (payload == null)
				return new Dictionary<object, object>[0];

			List<Dictionary<object, object>> payloadData = new List<Dictionary<object, object>>(payload.Count);

			for (int payloadIndex = 0; payloadIndex < payload.Count; payloadIndex++)
			{
				if (payload[payloadIndex] != null)
					payloadData.Add(payload[payloadIndex].Serialize());
			}

			return payloadData.ToArray();
		}

		private List<IPayload> DeserializePayload(Dictionary<object, object>[] dataArray)
		{
			if (dataArray == null)
				return new List<IPayload>();

			List<IPayload> payloadItems = new List<IPayload>(dataArray.Length);

			for (int payloadIndex = 0; payloadIndex < dataArray.Length; payloadIndex++)
			{
				IPayload payloadItem = DeserializePayloadItem(dataArray[payloadIndex]);

				if (payloadItem != null)
				{
					payloadItems.Add(payloadItem);
				}
			}

			return payloadItems;
		}

		private IPayload DeserializePayloadItem(Dictionary<object, object> data)
		{
			// Entries that are null, lack a "Type" key or carry an unrecognised type yield null,
			// which DeserializePayload then leaves out; the type is checked against item, hero and
			// string payloads in that order.
			if (data != null && data.ContainsKey("Type"))
			{
				string payloadType = data["Type"] as string;

				if (string.Equals(payloadType, ItemPayload.classTypeToString))
				{
					return new ItemPayload(data);
				}

				if (string.Equals(payloadType, HeroPayload.classTypeToString))
				{
					return new HeroPayload(data);
				}

				if (string.Equals(payloadType, StringPayload.classTypeToString))
				{
					return new StringPayload(data);
				}
			}

			return null;
		}
	}
}
