/*
 * Serializable pairing of an event difficulty with a Transform root.
 */
using System;
using Photon.MmoDemo.Common;
using UnityEngine;

[Serializable]
public sealed class MapNodePlacementRoot
{
	public EventDifficulty difficulty;

	public Transform root;
}
