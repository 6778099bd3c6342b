/*
 * Placeable exit trigger storing an id and an enabled flag that is off by default.
 */
using UnityEngine;
using Photon.MmoDemo.Common;

[AddComponentMenu("Triggers/Placeable Exit Trigger")]
public class PlaceableExitTrigger : PlaceableEntity
{
	public int id;
	[HideInInspector]
	public bool triggerEnabled = false;
}
