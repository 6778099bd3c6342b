/*
 * Placeable point of interest, flagged as enabled or not at start.
 */
using UnityEngine;

public class PlaceablePOI : PlaceableEntity
{
	public bool EnabledAtStart;
}
