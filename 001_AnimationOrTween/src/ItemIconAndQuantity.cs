using UnityEngine;

/// <summary>
/// An item icon of a given square size with its quantity shown as "xN".
/// </summary>
public class ItemIconAndQuantity : IconAndQuantity
{
    public void Init(string spriteName, int quantity, int iconSize)
    {
        Populate(spriteName, quantity, true);
        itemIcon.width = iconSize;
        itemIcon.height = iconSize;
    }
}
