using System.Collections.Generic;

namespace Photon.MmoDemo.Common
{
	public class ItemPayload : IPayload
	{
		/// <summary>
		/// The full type name is written under "Type" by Serialize. Renaming or moving the class
		/// changes the value sent.
		/// </summary>
		public static readonly string classTypeToString = typeof( ItemPayload ).ToString( );


		/// <summary>
		/// Express an gain of an item with a specific item id, and the number of that item the player would now have
		/// </summary>
		public ItemPayload( int newId, int newCount )
		{
			// Count is the player's resulting total, not the amount gained.
			ItemId = newId;
			Count = newCount;
		}

		/// <summary>
		/// Take an item payload dictionary, and generate a specific instance of this payload
		/// </summary>
		public ItemPayload( Dictionary<object, object> data )
		{
			// A missing key falls back to 0. A present value must be a boxed int, or the cast
			// throws InvalidCastException.
			ItemId = data.ContainsKey( "ItemId" ) ? ( int )data[ "ItemId" ] : 0;
			Count = data.ContainsKey( "Count" ) ? ( int )data[ "Count" ] : 0;
		}


		public int ItemId
		{
			get;
			// Private setters keep a payload unchanged after construction.
			private set;
		}

		public int Count
		{
			get;
			private set;
		}


		/// <summary>
		/// Serialize into a dictionary for olo transmission
		/// </summary>
		/// <returns></returns>
		public Dictionary<object, object> Serialize( )
		{
			// The capacity of 3 matches the three keys written below.
			Dictionary<object, object> returnData = new Dictionary<object, object>( 3 );

			returnData[ "Type" ] = classTypeToString;
			returnData[ "ItemId" ] = ItemId;
			returnData[ "Count" ] = Count;

			return returnData;
		}
	}
}
