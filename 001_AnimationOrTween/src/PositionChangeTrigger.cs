/*
 * Raises onTrigger when the object's local position moves farther than DistanceThreshold from a
 * recorded start point, which OnEnable or Reset sets. Update only measures on frames when the
 * transform reports a change. With runOnlyOnce, play mode disables the component after the first
 * trigger.
 */
using System;
using UnityEngine;

public class PositionChangeTrigger : MonoBehaviour
{ 
    public event Action onTrigger = null;

    public static PositionChangeTrigger current = null;

    private float distanceThreshold;

    public float DistanceThreshold { 
        get 
        {
            return distanceThreshold;
        }
        set 
        {
            distanceThreshold = value;
            // Squared here so Update compares sqrMagnitude without a square root; threshold 2
            // stores 4, so a move of (1.5, 1.5, 0), squared 4.5, triggers.
            distanceThresholdSquared = value * value;
        } 
    }
    private float distanceThresholdSquared;    
    
    private Transform cachedTransform;

    public bool runOnlyOnce = true;

    private Vector3 oldPosition = Vector3.zero;

    public void Reset()
    {
        oldPosition = cachedTransform.localPosition;
        // Re-enabling lets a component disabled after a single trigger fire again.
        enabled = true;
    }

    void Awake()
    {
        cachedTransform = transform;
    }

    void OnEnable()
    {
        cachedTransform = transform;
        Reset();
    }
    
    void Update()
    {
        if (cachedTransform.hasChanged)
        {
            // Cleared so the next check waits for a fresh transform change.
            cachedTransform.hasChanged = false;
            Vector3 newPosition = cachedTransform.localPosition;
            if ((newPosition - oldPosition).sqrMagnitude > distanceThresholdSquared)
            {
                Trigger();
                if (runOnlyOnce && Application.isPlaying)
                {
                    enabled = false;
                }
            }

        }
    }

    private void Trigger()
    {
        // current names the raising instance only while handlers run.
        current = this;
        if (onTrigger != null)
        {
            onTrigger();
        }
        current = null;
    }
}
