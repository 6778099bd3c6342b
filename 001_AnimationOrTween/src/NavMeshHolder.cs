/*
 * Scene component that carries the nav mesh data asset, a saved-data flag and a set of hidden
 * float build parameters covering cells, agent size, regions, edges and detail sampling. NavAgent
 * finds it with FindObjectOfType to load its nav mesh.
 */
using UnityEngine;

public class NavMeshHolder : MonoBehaviour
{
    public NavMeshDataContainer DataContainer;

    [HideInInspector]
    public bool HasSavedData;

    [HideInInspector]
    public float CellSize;
    [HideInInspector]
    public float CellHeight;
    [HideInInspector]
    public float AgentHeight;
    [HideInInspector]
    public float AgentRadius;
    [HideInInspector]
    public float AgentMaxClimb;
    [HideInInspector]
    public float AgentMaxSlope;
    [HideInInspector]
    public float RegionMinSize;
    [HideInInspector]
    public float RegionMergeSize;
    [HideInInspector]
    public float EdgeMaxLen;
    [HideInInspector]
    public float EdgeMaxError;
    [HideInInspector]
    public float VertsPerPoly;
    [HideInInspector]
    public float DetailSampleDist;
    [HideInInspector]
    public float DetailSampleMaxError;
}
