/*
 * Placeable entity storing a localization key and an override flag, both hidden in the inspector.
 */
using UnityEngine;

public class PlaceableFireableText : PlaceableEntity
{
	[HideInInspector]
	public string TextLocalizationKey;

	[HideInInspector]
	public bool ManualOverride;
}
