/*
 * Placeable trigger data: a carriable definition id, a serialized list of item-returned event
 * targets, and an enabled flag.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Triggers/Placeable Carry Item Trigger")]
public class PlaceableCarryItemTrigger : PlaceableEntity
{
	[HideInInspector]
	[SerializeField]
	public int carriableDefinitionId;

	[SerializeField]
	private List<PlaceableEntity> itemReturnedEventTargets;

	private BoxCollider boxCollider;


	[HideInInspector]
	public bool triggerEnabled = true;
}
