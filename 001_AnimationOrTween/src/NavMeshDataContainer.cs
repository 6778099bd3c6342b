/*
 * Asset that holds a byte array of nav mesh data, hidden from the inspector.
 */
using UnityEngine;

public class NavMeshDataContainer : ScriptableObject
{
    [HideInInspector]
    public byte[] navMeshData;
}
