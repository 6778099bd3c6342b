/*
 * Describes waves of NPC spawns. Each Wave lists PlaceableNpc spawners with millisecond delays and
 * its own end target, and the controller adds its own end and completion targets plus a loop flag.
 * The gizmos link the controller to its own targets in green and to each wave's end target in
 * yellow. They also draw an arrow to each assigned spawner.
 */
using Photon.MmoDemo.Common;
using Exit_Games.Logging;
using System;
using UnityEngine;
using System.Collections.Generic;

public class PlaceableWaveSpawnController : PlaceableEntity
{
    public PlaceableEntity WaveEndEventTarget;
    public PlaceableEntity WavesCompleteEventTarget;
    public bool Loop;
    [HideInInspector]
    public List<Wave> Waves = new List<Wave>();

    [Serializable]
    public class WaveNpcSpawner
    {
        public PlaceableNpc Spawner;
        public int DelayFromWaveStartInMS;

        public WaveNpcSpawner()
        {
            DelayFromWaveStartInMS = 0;
        }
    }

    [Serializable]
    public class Wave
    {
        public List<WaveNpcSpawner> WaveSpawners = new List<WaveNpcSpawner>();
        public PlaceableEntity WaveEndEventTarget;
        public int TimeUntilStartInMS;

        public Wave()
        {
            TimeUntilStartInMS = 0;
        }
    }
    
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
        Gizmos.color = isSelected ? Color.white : Color.white.GetFadedColor(0.5f);

        // Link all wave endings and all wave complete events
        var waveControllerDirectLinks = new List<PlaceableEntity>();
        // Null targets are left out before the list is handed to Util.DrawTargetLinks.
        if (this.WaveEndEventTarget != null)
        {
            waveControllerDirectLinks.Add(this.WaveEndEventTarget);
        }
        if (this.WavesCompleteEventTarget != null)
        {
            waveControllerDirectLinks.Add(this.WavesCompleteEventTarget);
        }
        Util.DrawTargetLinks(waveControllerDirectLinks, gameObject, Color.green, isSelected);


        // A null Waves list stops here, after the controller-level links have been drawn.
        if (this.Waves == null)
        {
            return;
        }

        // Show NPC Spawners and ending event targets for each wave
        var nestedWaveLinks = new List<PlaceableEntity>();
        // Wave end targets are gathered across all waves and drawn once after the loop. A target
        // shared by several waves is added once per wave.
        foreach( Wave wave in this.Waves )
        {
            if (wave.WaveEndEventTarget != null)
            {
                nestedWaveLinks.Add(wave.WaveEndEventTarget);
            }
            
            if (wave.WaveSpawners == null)
            {
                continue;
            }

            foreach (WaveNpcSpawner npcSpawner in wave.WaveSpawners)
            {
                // Spawner entries with no NPC assigned draw no arrow.
                if (npcSpawner.Spawner != null)
                {
                    Util.DrawGizmoArrow(this.transform.position,
                                        npcSpawner.Spawner.gameObject.transform.position,
                                        isHighlighted: isSelected);

                }
            }            
        }
        Util.DrawTargetLinks(nestedWaveLinks, gameObject, Color.yellow, isSelected);
    }
}
