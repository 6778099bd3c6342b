/*
 * Shows an icon sprite beside a formatted quantity. Each Populate variant sets the quantity first,
 * then takes the sprite name from a given string, from an inventory item definition, or from a
 * fixed attribute mapping.
 */
using Photon.MmoDemo.Common;
using UnityEngine;

/// <summary>
/// This component shows an icon and the quantity, e.g. to show an item in a shop with its gem cost
/// </summary>
public class IconAndQuantity : MonoBehaviour
{
	[SerializeField]
	public UISprite itemIcon;

	[SerializeField]
	public UILabel itemQuantity;

	public void Populate(string iconName, int quantity, bool useTimesSymbol = false)
	{
		SetQuantity(quantity, useTimesSymbol);
		itemIcon.spriteName = iconName;
	}

	public virtual void PopulateWithInventoryItem (InventoryItemDefinition itemDef, int quantity, bool useTimesSymbol = false)
	{
		SetQuantity(quantity, useTimesSymbol);

		itemIcon.spriteName = Util.GetSpriteNameForItemDef(itemDef);
	}

	public void PopulateWithAttribute(Photon.MmoDemo.Common.Attribute attribute, int quantity, bool useTimesSymbol = false)
	{
		SetQuantity(quantity, useTimesSymbol);

		string iconName;
		// Only Health and AttackPower have sprites; any other attribute gets an empty sprite name.
		switch (attribute)
		{
			case Attribute.Health:
				iconName = "stat_hp_01";
				break;
			case Attribute.AttackPower:
				iconName = "stat_damage_01";
				break;
			default:
				iconName = string.Empty;
				break;
		}
		itemIcon.spriteName = iconName;
	}

	/// <summary>
	/// With useTimesSymbol, the formatted number is wrapped in the UI_TimesNum string; otherwise
	/// the number is shown alone.
	/// </summary>
	private void SetQuantity(int quantity, bool useTimesSymbol)
	{
		if(useTimesSymbol)
		{
			itemQuantity.text = PriroRex.String("UI_TimesNum", PriroRex.Number(quantity));
		}
		else
		{
			itemQuantity.text = PriroRex.Number(quantity);
		}
	}
}
