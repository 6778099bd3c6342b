using System;

namespace Photon.MmoDemo.Common
{
	/// <summary>
	/// IAP Definition
	/// Mostly used for Store displaying purposes, and server verification
	/// </summary>
	[Serializable]
	public sealed class IAPDefinition : IDefinition, ILocalizedDefinition
	{
		#region Constructors
		/// <summary>
		/// Constructor.
		/// </summary>
		public IAPDefinition()
		{
			// Every string starts empty rather than null, so store display code can read these
			// before the config fills them in.
			Name = "";
			DisplayName = "";
			DescriptionText = "";
			AppleProductId = "";
			GoogleProductId = "";
		}
		#endregion // Constructors

		#region Public Members
		/// <summary>
		/// Product formatted price.
		/// </summary>
		[NonSerialized]
		public string FormattedPrice;
		#endregion // Public Members

		#region IDefinition interface
		/// <summary>
		/// The ID of this item definition.
		/// </summary>
		public int Id { get; set; }

		/// <summary>
		/// The name of this item definition.
		/// </summary>
		public string Name { get; set; }
		#endregion // IDefinition interface

		#region Data
		/// <summary>
		/// The display name of this product.
		/// </summary>
		public string DisplayName { get; set; }

		/// <summary>
		/// The description of this product.
		/// </summary>
		public string DescriptionText { get; set; }

		/// <summary>
		/// The price of this product.
		/// </summary>
		public float Price { get; set; }

		/// <summary>
		/// The amount of hard currency given on purchase.
		/// </summary>
		public int AppSpecificCurrencyAmount { get; set; }

		/// <summary>
		/// Identifier of the product on Apple App Store.
		/// </summary>
		public string AppleProductId { get; set; }

		/// <summary>
		/// Identifier of the product on Google Play.
		/// </summary>
		public string GoogleProductId { get; set; }
		#endregion // Data
	}
}
