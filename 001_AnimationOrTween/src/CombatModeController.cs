/*
 * Keeps an ordered list of the items currently aggroed and rejects duplicates with an error log.
 * Removing an item also drops its model from the camera targets when a model responder exists, but
 * clearing the list leaves the camera alone.
 */
using UnityEngine;
using Core;
using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EZGUI.Animation;

public class CombatModeController
{
	private readonly List<Item> aggroItems = new List<Item>();

	public IEnumerable<Item> AggroItems
	{
		get
		{
			return this.aggroItems;
		}
	}
	
	public void AddAggro(Item item)
	{
        if (this.aggroItems.Contains(item))
        {
            Debug.LogError("Trying to add aggro for item " + item.Text + " that is already aggroed");
            return;
        }

		this.aggroItems.Add(item);
	}
	
	public void RemoveAggro(Item item)
	{
		// The camera step still runs even if the item was not in the list.
		this.aggroItems.Remove(item);

        ItemModelResponder ir = GameController.Instance.GetItemModelResponderForItem(item);
        if (ir != null)
        {
            CameraController.Instance.RemoveTarget(ir.gameObject);
        }
	}

	public void ClearAggro()
	{
		this.aggroItems.Clear();
	}
}
