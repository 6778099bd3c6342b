using System.Collections.Generic;

namespace Photon.MmoDemo.Common
{
	/// <summary>
	/// One item of an event reward bundle, sent as a dictionary under "ItemId" and "Count".
	/// </summary>
	public class SerializableEventReward
	{
		public SerializableEventReward( int itemId, int count )
		{
			ItemId = itemId;
			Count = count;
		}

		/// <summary>
		/// A missing key falls back to 0.
		/// </summary>
		public SerializableEventReward( Dictionary<object, object> data )
		{
			ItemId = data.ContainsKey( "ItemId" ) ? ( int )data[ "ItemId" ] : 0;
			Count = data.ContainsKey( "Count" ) ? ( int )data[ "Count" ] : 0;
		}

		public int ItemId { get; private set; }

		public int Count { get; private set; }

		public Dictionary<object, object> Serialize( )
		{
			return new Dictionary<object, object>( 2 )
			{
				{ "ItemId", ItemId },
				{ "Count", Count }
			};
		}
	}
}
