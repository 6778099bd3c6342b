/*
 * Displays one currency pack entry in the bank. Populate stores the definition, fills the title,
 * amount and price labels, and loads the pack image asynchronously by the asset named after the
 * definition id. The purchase button hands the stored definition to the parent BankPanel, so
 * Parent must be set before a click.
 */
using Photon.MmoDemo.Common;
using UnityEngine;

public class CurrencyPackPanel : MonoBehaviour
{
	[SerializeField] private UILabel costLabel;
	[SerializeField] private UILabel amountLabel;
	[SerializeField] private UILabel titleLabel;
	[SerializeField] private UITexture packTexture;
	[SerializeField] private UISprite background;

	/// <summary>
	/// local variable to store the currency pack defintion
	/// </summary>
	private IAPDefinition currentDefinition;

	public UISprite Background
	{
		get { return background; }
	}

	#region Properties

	public BankPanel Parent
	{
		get;
		set;
	}

	#endregion

	#region Public

	public void Populate(IAPDefinition def)
	{
		currentDefinition = def;
		titleLabel.text = PriroRex.String(def.DisplayName);
		amountLabel.text = PriroRex.Number(def.AppSpecificCurrencyAmount);
		costLabel.text = PriroRex.Currency(def.Price);
		
		// The asset is looked up by the definition id as text; an id of 3 is looked up as "3".
		int assetId = AssetLoader.Instance.FindAssetIdByName(def.Id.ToString());
		AssetLoader.Instance.LoadAsset(assetId,
			(int loadedAssetId, Object obj) =>
			{
				// The texture is assigned whenever the async load finishes, which can be after the
				// labels are already shown.
				packTexture.mainTexture = (Texture2D)obj;
			},
			LoadingType.Async);
	}

	#endregion

	#region View Event Handlers

	public void OnPurchaseButtonClicked()
	{
		// Before Populate has run, a click does nothing.
		if (currentDefinition == null)
		{
			return;
		}
		Parent.PurchaseCurrencyPack(currentDefinition);
	}

	#endregion
}
