/*
 * Fills one row with an icon, a name label and a quantity label. In the default layout the name is
 * set here and the base class fills the icon and quantity. In number-first layout the count is
 * folded into the name label and the quantity label is blanked. The private sprite setter hides
 * the icon for a null or empty name, so passing string.Empty gives a text-only row.
 */
using UnityEngine;
using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;

/// <summary>
/// Icon and Quantity pair with an adjoining Name label.
/// </summary>
public class IconNameQuantity : IconAndQuantity {
	[SerializeField] public UILabel itemName;

    public IconNameQuantity()
        : base()
    {

    }
    
    private string spriteName {
        get {
            return itemIcon.spriteName;
        }
        set {
            // A null or empty name disables the icon rather than assigning a missing sprite, and
            // the previous sprite name is left unchanged.
            itemIcon.enabled = !string.IsNullOrEmpty(value);
            if (itemIcon.enabled) {
                itemIcon.spriteName = value;
            }
        }
    }

    public void Populate(string iconName, string text, int quantity, bool useTimesSymbol = false, bool numberFirst = false) {
        if (numberFirst) {
            spriteName = iconName;
            // For example, quantity 3 and text "Gold" give "3 Gold", with the count formatted by
            // PriroRex.Number. useTimesSymbol has no effect on this path.
            string quantString = PriroRex.Number(quantity) + " " + text;
            itemName.text = quantString;
            itemQuantity.text = string.Empty;
        } else {
            itemName.text = text;
            Populate(iconName, quantity, useTimesSymbol);
        }
    }

    public void Populate(string iconName, string text) {
        spriteName = iconName;
        itemName.text = text;
        itemQuantity.text = string.Empty;
    }


	public void PopulateWithInventoryItem(InventoryItemDefinition itemDef, int quantity, bool useTimesSymbol = false, bool numberFirst = false) {
        if (numberFirst) {
            spriteName = Util.GetSpriteNameForItemDef(itemDef);
            string quantString = PriroRex.Number(quantity) + " ";
            // The plural name is used whenever quantity is not 1 and a plural exists, so quantity
            // 0 also takes the plural.
            if (quantity != 1 && !string.IsNullOrEmpty(itemDef.DisplayNamePlural)) {
                quantString += PriroRex.String(itemDef.DisplayNamePlural);
            } else {
                quantString += PriroRex.String(itemDef.DisplayName);
            }
            itemName.text = quantString;
            itemQuantity.text = string.Empty;
        } else {
            itemName.text = PriroRex.String(itemDef.DisplayName);
            // Only the name label is set here; the icon, the quantity and any times symbol come
            // from the base class.
            base.PopulateWithInventoryItem(itemDef, quantity, useTimesSymbol);
        }
    }
}
