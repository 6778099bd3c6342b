/*
 * Carries a guild donation request's user name, message, request id and collected and requested
 * item counts, and maps them to and from a dictionary keyed by the same names as the fields.
 */
using System.Collections.Generic;

namespace Photon.MmoDemo.Common
{
	public class SerializableGuildDonationRequest
	{
		public string userName = string.Empty;
		public string userMessage = string.Empty;
		public string requestId = string.Empty;
		public int numItemsCollected = 0;
		public int numItemsRequested = 0;

		public SerializableGuildDonationRequest()
		{
		}

		/// <summary>
		/// Keys absent from the dictionary keep the field defaults of empty strings and zero, while
		/// a present value of the wrong type makes its cast throw.
		/// </summary>
		public SerializableGuildDonationRequest(Dictionary<object, object> properties)
		{
			object tempValue;

			if (properties.TryGetValue ("userName", out tempValue))
				userName = (string)tempValue;

			if (properties.TryGetValue ("userMessage", out tempValue))
				userMessage = (string)tempValue;

			if (properties.TryGetValue ("requestId", out tempValue))
				requestId = (string)tempValue;

			if (properties.TryGetValue ("numItemsCollected", out tempValue))
				numItemsCollected = (int)tempValue;

			if (properties.TryGetValue ("numItemsRequested", out tempValue))
				numItemsRequested = (int)tempValue;
		}

		public Dictionary<object, object> Serialize()
		{
			var dict = new Dictionary<object, object>(5)
			{
				{"userName", userName},
				{"userMessage", userMessage},
				{"requestId", requestId},
				{"numItemsCollected", numItemsCollected},
				{"numItemsRequested", numItemsRequested}
			};

			return dict;
		}
	}
}
