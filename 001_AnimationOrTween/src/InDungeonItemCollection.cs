/*
 * Rebuilds the found-items grid every time the component is enabled. It clears the old rows,
 * resolves each queued loot id to its definition, sorts the results, adds one icon-and-quantity
 * child per item that is not consumed on acquire, and then lays out the grid. Ids with no
 * definition are logged and skipped.
 */
using UnityEngine;
using System.Collections.Generic;
using Photon.MmoDemo.Client;
using System;
using Photon.MmoDemo.Common;

/// <summary>
/// This class controls the item pane that lists the items found.
/// It responds to the the OnEnable event, checking <code>GameController.Instance.PlayerComponent.QueuedLootList</code> and populating itemsFoundGrid accordingly.
/// </summary>
public class InDungeonItemCollection : MonoBehaviour {
    [SerializeField] private UIGrid itemsFoundGrid;
    [SerializeField] private GameObject iconAndQuantityPrefab;
	
	private struct ItemDefAndQuantity {
		public InventoryItemDefinition itemDef;
		public int quantity;
	}
	
	/// <summary>
	/// item2 is compared against item1, so the sort is descending by Type, then descending by
	/// Quality within the same Type. For example, two items of equal Type with quality 3 and
	/// quality 1 put quality 3 first.
	/// </summary>
	private static Comparison<ItemDefAndQuantity> ItemDefAndQuantityComparer = (ItemDefAndQuantity item1, ItemDefAndQuantity item2) => {
		int typeOrder = item2.itemDef.Type.CompareTo(item1.itemDef.Type);
		int rarityOrder = item2.itemDef.Quality.CompareTo(item1.itemDef.Quality);
		return (typeOrder != 0)? typeOrder : rarityOrder;
	};

    private void OnEnable() {
        // Clearing first keeps repeated enables from stacking duplicate rows.
        Util.DestroyAndDetachAllChildren(itemsFoundGrid.gameObject);
        Dictionary<int, int> QueuedLootList = GameController.Instance.PlayerComponent.QueuedLootList;

		List<ItemDefAndQuantity> itemList = new List<ItemDefAndQuantity>();
		
		foreach (var kvp in QueuedLootList) {
			InventoryItemDefinition itemDef = InventoryItemDefinitionController.Instance.FindById(kvp.Key);
			if (itemDef == null) {
				Debug.LogError("Item def ID in queued loot list is invalid " + kvp.Key);
				continue;
			}
            itemList.Add(new ItemDefAndQuantity() {
                itemDef = itemDef,
                quantity = kvp.Value,
            });
		}
		
		// Children are added in sorted order, so their creation order follows the comparator.
		itemList.Sort(ItemDefAndQuantityComparer);
		
		foreach (ItemDefAndQuantity itemDefAndQuantity in itemList) {
			InventoryItemDefinition itemDef = itemDefAndQuantity.itemDef;
            if (itemDef.ConsumeOnAcquire) {
                // Items consumed on acquire are not displayed
            } else {
                string iconName = Util.GetSpriteNameForItemDef(itemDef);
                // Every row uses the same fixed icon size.
                int iconSize = 48;
                ItemIconAndQuantity iconAndQuantity = NGUITools.AddChild(itemsFoundGrid.gameObject, iconAndQuantityPrefab).GetComponent<ItemIconAndQuantity>();
                iconAndQuantity.Init(iconName, itemDefAndQuantity.quantity, iconSize);
            }
        }

        // Lays out the children that were just added.
        itemsFoundGrid.Reposition();
    }
}
