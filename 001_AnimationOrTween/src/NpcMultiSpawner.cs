/*
 * Parent component for a group of NpcMultiSpawnerArea children. It holds spawn settings in
 * serialized fields and keeps the list of child areas that register through InitChildArea. It also
 * exposes a debug colour and visibility flags that the children read when they draw their gizmos.
 * When selected, it draws a line from itself to each direct child transform.
 */
using UnityEngine;
using System.Collections.Generic;

public class NpcMultiSpawner : MonoBehaviour {
	[SerializeField] private int dungeonLevelOffset = 2;
    [SerializeField] private float spawnInterval = 3;
    [SerializeField] private float loopTime = 30;
    [SerializeField] private int numLoops = 1;
    [SerializeField] private int spawnCount = 3;
    [SerializeField] private int maxExisting = 5;
    [SerializeField] private SpawnerNpcOrigin npcOrigin;
    [SerializeField] private SpawnerWeightingType weightType;
    [SerializeField] private SpawnerStopCondition stopCondition;
    
    private List<NpcMultiSpawnerArea> spawnAreas;
    
    
    
    
    private int currentLoop;
    
    private int numSpawnedTotal;
    private int numSpawnedThisLoop;
    private int numExisting;

    private float loopTimer;
    private float spawnTimer;
    
	public Color debugColor = Color.white;

    public bool showDemoPoints = true;
    public bool showConnections = true;
    public bool showBoundsAlways = true;

    void Update() 
	{
		
	}

    void Awake()
    {
        spawnAreas = new List<NpcMultiSpawnerArea>();

        currentLoop = 0;
    
         numSpawnedTotal = 0;
         numSpawnedThisLoop = 0;
         numExisting = 0;

         loopTimer = 0;
         spawnTimer = 0;

        int preventStripping = dungeonLevelOffset
        + (int)spawnInterval
        + (int)loopTime
        + spawnCount
        + numLoops
        + maxExisting;

        preventStripping++;
    }

    /// <summary>
    /// Called by child areas. It creates the list if none exists yet and appends without a
    /// duplicate check, so an area that registers twice appears twice.
    /// </summary>
    public void InitChildArea( NpcMultiSpawnerArea area )
    {
        if( spawnAreas == null )
        {
            spawnAreas = new List<NpcMultiSpawnerArea>();
        }
        spawnAreas.Add( area );
    }
	
	void OnDrawGizmosSelected()
	{
		// Multiplying by 0.75 grey scales RGB to three quarters and keeps alpha, so white becomes
		// (0.75, 0.75, 0.75, 1).
		Gizmos.color = debugColor * new Color( 0.75f, 0.75f, 0.75f, 1 );
        
        //Show space between
        if( showConnections )
        {
            // Enumerating a Transform visits only direct children, not deeper descendants.
            foreach (Transform child in transform)
		    {
                Gizmos.DrawLine( transform.position, child.transform.position );
            }
        }
    }
}
