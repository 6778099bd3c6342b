/*
 * Converts an event tier's point threshold and reward items to and from a string-keyed dictionary,
 * with each reward nested as its own dictionary inside an array; the dictionary constructor simply
 * routes through Deserialize.
 */
using System.Collections.Generic;
using System.Linq;

namespace Photon.MmoDemo.Common
{
	public class SerializableEventRewardBundle
	{
		private int _pointThreshold;
		private List<SerializableEventReward> _rewards;

		public SerializableEventRewardBundle(EventTierRewardBundle bundle)
		{
			PointThreshold = bundle.EventPointThreshold;
			Rewards = bundle.RewardItems.Select(x => new SerializableEventReward(x.ItemId, x.Quantity)).ToList();
		}

		public SerializableEventRewardBundle(Dictionary<object, object> properties)
		{
			Deserialize(properties);
		}

		public int PointThreshold { get { return _pointThreshold; } set { _pointThreshold = value; } }
		public List<SerializableEventReward> Rewards { get { return _rewards; } set { _rewards = value; } }

		public Dictionary<object, object> Serialize()
		{
			var properties = new Dictionary<object, object>(2)
			{
				{ "pointThreshold", PointThreshold },
				{ "rewards", Rewards.Select(x => x.Serialize()).ToArray() }
			};

			return properties;
		}

		/// <summary>
		/// Only keys that are present are applied, so a dictionary without "rewards" leaves Rewards
		/// null, and a present pointThreshold must be a boxed int or the cast throws.
		/// </summary>
		public void Deserialize(Dictionary<object, object> properties)
		{
			object tempValue;

			if (properties.TryGetValue("pointThreshold", out tempValue))
				PointThreshold = (int)tempValue;

			if (properties.TryGetValue("rewards", out tempValue))
				Rewards = DeserializeRewards(tempValue as Dictionary<object, object>[]);
		}

		private List<SerializableEventReward> DeserializeRewards(Dictionary<object, object>[] dataArray)
		{
			// Reached when the stored rewards value is null or is not a Dictionary<object,
			// object>[], since the as cast then yields null; the result is an empty list.
			if (dataArray == null)
				return new List<SerializableEventReward>();

			return dataArray.Select(x => new SerializableEventReward(x)).ToList();
		}
	}
}
