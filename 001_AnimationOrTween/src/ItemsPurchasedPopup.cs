/*
 * Fills a popup grid with one row per purchased item, looking up each item id through the
 * inventory definition controller and skipping unknown ids and quantities below one. The first
 * item that gets a row also sets the title bar sprite. The callback passed to Populate runs once
 * from onOkClicked, after the menu is popped, and is then cleared.
 */
using Photon.MmoDemo.Common;
using System;
using System.Collections.Generic;
using UnityEngine;

public class ItemsPurchasedPopup : NGPanel
{
    [SerializeField]
    private UIGrid itemGrid;
    [SerializeField]
    private GameObject IconNameQuantityPrefab;
    [SerializeField]
    private UISprite titleBarSprite;

    private Action onCloseCallback;

    public void Populate(List<PremiumItem> itemList, Action onCloseCallback)
    {
        bool hasPopulatedBarSprite = false;
        // The grid is cleared first so that rows from an earlier Populate call don't pile up.
        Util.DestroyAndDetachAllChildren(itemGrid.gameObject);
        foreach(PremiumItem pItem in itemList)
        {
            InventoryItemDefinition itemDef = InventoryItemDefinitionController.Instance.FindById(pItem.ItemId);
            if(itemDef == null)
            {
                Debug.LogWarning("Failed to find item id " + pItem.ItemId, this);
            }
            else if(pItem.Quantity < 1)
            {
                Debug.LogWarning("Item " + itemDef.Name + " (ID: " + itemDef.Id + ") had a non-positive quantity received: " + pItem.Quantity);
            }
            else
            {
                GameObject newView = NGUITools.AddChild(itemGrid.gameObject, IconNameQuantityPrefab);
                IconNameQuantity inq = newView.GetComponent<IconNameQuantity>();

                inq.PopulateWithInventoryItem(itemDef, pItem.Quantity, true, false);

                // Only the first valid item sets the title sprite. If no item is valid, the sprite
                // keeps its previous name.
                if(hasPopulatedBarSprite == false)
                {
                    titleBarSprite.spriteName = Util.GetSpriteNameForItemDef(itemDef);
                    hasPopulatedBarSprite = true;
                }
            }
        }

        itemGrid.repositionNow = true;
        this.onCloseCallback = onCloseCallback;
    }

    public void onOkClicked()
    {
        nguiManager.PopMenu();
        if(onCloseCallback != null)
        {
            onCloseCallback();
            // Because the callback is cleared, a second OK click still pops a menu but calls
            // nothing.
            onCloseCallback = null;
        }
    }
}
