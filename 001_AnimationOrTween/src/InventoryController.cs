/*
 * Keeps a client-side count of inventory items per item definition id, driven by server events
 * hooked up in AttachEvents. A full inventory message replaces all counts, and an add message
 * raises them up to each definition's cap. A remove message lowers them and drops entries that
 * reach zero. After each change the InventoryUpdatedAction listeners are told, and the query
 * methods sum counts by definition, type or crystal quality.
 */
using UnityEngine;
using Photon.MmoDemo;
using Photon.MmoDemo.Client;
using System.Collections.Generic;
using System;
using Photon.MmoDemo.Common;

public sealed class InventoryController
{
	public event Action InventoryUpdatedAction;

	public InventoryController()
	{
		ItemDefCounts = new Dictionary<int, int>();
	}

	/// <summary>
	/// Maps item definition id to count. An id absent here means none is held.
	/// </summary>
	private Dictionary<int, int> ItemDefCounts { get; set; }

	public void AttachEvents( Game game )
	{
		game.ServerEvents.InventoryItemsReceived += SetInventory;
		game.ServerEvents.InventoryItemsAdded += OnItemsAdded;
		game.ServerEvents.InventoryItemsRemoved += OnItemsRemoved;
	}

	public int GetNumItems( int itemDefId )
	{
		int itemCount;
		// TryGetValue leaves itemCount at 0 for an unknown id, so missing items read as zero.
		ItemDefCounts.TryGetValue( itemDefId, out itemCount );

		return itemCount;
	}

	private void SetInventory( List<int> itemDefIds, List<int> numItemDefIds )
	{
		ItemDefCounts.Clear();
		// Clearing first makes the received lists the whole inventory rather than an addition.
		AddItems( itemDefIds, numItemDefIds );
	}

	private void OnItemsAdded( List<int> itemDefIds, List<int> numItemDef )
	{
		AddItems( itemDefIds, numItemDef );
	}

	/// <summary>
	/// The two lists are parallel: numItemDefIds[i] is the amount for itemDefIds[i], so that list
	/// must be at least as long.
	/// </summary>
	private void AddItems( List<int> itemDefIds, List<int> numItemDefIds )
	{
		InventoryItemDefinitionController inventoryItemDefinitionController = InventoryItemDefinitionController.Instance;

		for( int i = 0; i < itemDefIds.Count; i++ )
		{
			int itemDefId = itemDefIds[i];
			int numItems = numItemDefIds[i];
			InventoryItemDefinition itemDef = inventoryItemDefinitionController.FindById( itemDefId );

			if( itemDef == null )
			{
				Debug.LogWarning( "InventoryController : Tried to add an item with an invalid item id:" + itemDefId );
				continue;
			}

			if( ItemDefCounts.ContainsKey( itemDefId ) )
			{
				// A cap of zero or less means unlimited. Example: with cap 5 and 3 held, adding 4
				// stores 5.
				if( itemDef.ItemCap <= 0 )
				{
					ItemDefCounts[itemDefId] += numItems;
				}
				else
				{
					// can't give them more items than the cap.
					ItemDefCounts[itemDefId] = Mathf.Min( itemDef.ItemCap, ItemDefCounts[itemDefId] + numItems );
				}
			}
			else
			{
				if( itemDef.ItemCap <= 0 )
				{
					ItemDefCounts.Add( itemDefId, numItems );
				}
				else
				{
					// can't give them more items than the cap.
					ItemDefCounts.Add( itemDefId, Mathf.Min( itemDef.ItemCap, numItems ) );
				}
			}
		}

		// Runs for a full reset through SetInventory as well as for added items, and each time it
		// reports a Purchase transaction.
		GameController.Instance.UIManager.OnServerUpdateReceived( WaitForServer.ServerTransactionType.Purchase );

		if( InventoryUpdatedAction != null )
		{
			InventoryUpdatedAction();
		}
	}

	private void OnItemsRemoved( List<int> itemDefIds, List<int> numItemDefIds )
	{
		for( int i = 0; i < itemDefIds.Count; i++ )
		{
			int itemDefId = itemDefIds[i];
			int numItems = numItemDefIds[i];

			if( ItemDefCounts.ContainsKey( itemDefId ) )
			{
				int newValue = ItemDefCounts[itemDefId];
				// The count is clamped at zero and the entry is then removed, so holding 2 and
				// removing 5 deletes the entry. Removals skip both the definition lookup and the
				// UI manager call.
				ItemDefCounts[itemDefId] = Math.Max( 0, newValue - numItems );

				if( ItemDefCounts[itemDefId] <= 0 )
				{
					ItemDefCounts.Remove( itemDefId );
				}
			}
			else
			{
				Debug.LogError( "Trying to remove an item that doesn't exist in the inventory..." );
			}
		}

		if( InventoryUpdatedAction != null )
		{
			InventoryUpdatedAction();
		}
	}

	public int GetInventoryCountForItemType( InventoryItemType type )
	{
		int itemCount = 0;

		foreach( var pair in ItemDefCounts )
		{
			// Definitions are looked up on every call, and ids with no definition are left out of
			// the sum.
			InventoryItemDefinition itemDef = InventoryItemDefinitionController.Instance.FindById( pair.Key );
			if( itemDef != null && itemDef.Type == type )
			{
				itemCount += pair.Value;
			}
		}

		return itemCount;
	}

	public int GetInventoryCountForCrystalQuality( CrystalSummonQuality quality )
	{
		int itemCount = 0;

		foreach( var pair in ItemDefCounts )
		{
			InventoryItemDefinition itemDef = InventoryItemDefinitionController.Instance.FindById( pair.Key );
			if( itemDef != null && itemDef.Type == InventoryItemType.Crystal && itemDef.Quality == quality )
			{
				itemCount += pair.Value;
			}
		}

		return itemCount;
	}
}
