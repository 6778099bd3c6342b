/*
 * Placeable marker that holds only a carriable definition id, hidden in the inspector.
 */
using UnityEngine;
using Exit_Games.Logging;
using Photon.MmoDemo.Common;

public class PlaceableCarriableItem : PlaceableEntity
{
    [HideInInspector]
    public int carriableDefId;
}
