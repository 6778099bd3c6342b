/*
 * Placeable destructible holding a definition id and item-died event targets. Both gizmo callbacks
 * pass the selection state to Util.DrawTargetLinks, which links to those targets in green.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlaceableDestructibleItem : PlaceableEntity
{
    [HideInInspector]public int destructibleDefinitionId;

	[SerializeField]
	private List<PlaceableEntity> itemDiedEventTargets;
	
    void OnDrawGizmos()
    {
        DrawGizmos(false);
    }

    void OnDrawGizmosSelected()
    {
        DrawGizmos(true);
    }

    private void DrawGizmos(bool isSelected)
    {
        Util.DrawTargetLinks(this.itemDiedEventTargets, gameObject, Color.green, isSelected);
    }
}
