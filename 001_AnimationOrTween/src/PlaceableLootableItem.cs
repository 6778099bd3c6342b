/*
 * Placeable lootable item holding a model guid, a loot table id, an interaction range and
 * item-looted event targets. In the editor it draws the interaction range when selected and green
 * arrows to each target.
 */
using UnityEngine;
using Exit_Games.Logging;
using Photon.MmoDemo.Common;
using System.Collections.Generic;

public class PlaceableLootableItem : PlaceableEntity
{
    [HideInInspector][SerializeField] private int modelGuid;
    
    [HideInInspector]
    public int usedModelGuid;
    
    [HideInInspector]
	public int lootTableId;

    // Designates interaction range.
    public float interactionRange = 2;

    [SerializeField]
    private List<PlaceableEntity> itemLootedEventTargets;

    public int ModelGuid
    {
        get { return this.modelGuid;} 
        set
        {
            // only want to allow the editor to change this
            if (!Application.isEditor)
            {
                Debug.LogError("PlaceableNPC shouldn't be able to have NpcDefinition set anywhere but the editor",this);
                return;
            }
            this.modelGuid = value;
        }
    }

    void OnDrawGizmos()
    {
		this.DrawGizmos(false);
    }

	void OnDrawGizmosSelected()
	{
        this.DrawGizmos(true);
	}

    private void DrawGizmos(bool isSelected)
    {
        if (isSelected)
        {
            // The sphere radius is interactionRange, 2 units by default.
            Gizmos.DrawWireSphere(transform.position, this.interactionRange);
        }

        // draw arrows to event targets
        if (this.itemLootedEventTargets != null)
        {
            foreach(var eventTarget in this.itemLootedEventTargets)
            {
                if (eventTarget != null)
                {
                    var direction = this.transform.position - eventTarget.transform.position;

                    // Targets at the same position are skipped because there is no distance to
                    // draw an arrow across; only the length of direction is used.
                    if (direction.magnitude > float.Epsilon)
                    {
                        Gizmos.color = Color.green;
                        Util.DrawGizmoArrow(this.transform.position, eventTarget.transform.position, isHighlighted: isSelected);
                    }
                }
            }
        }
    }
}
