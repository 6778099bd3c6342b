/*
 * Produces a modulated particle value for time t. With probability defaultChance it returns
 * defaultValue unchanged; otherwise SINE or JITTER picks a value between min and max, and
 * operation combines it with currValue. The default defaultChance of -1 never triggers, because
 * Random.Range(0, 1f) is never negative.
 */
using UnityEngine;

[System.Serializable]
public class ParticleModulator {
    /// <summary>
    /// Not read by GetValue.
    /// </summary>
    public bool use = false; // use this modulator?
    
    public enum ParticleModType { SINE, JITTER }
    public ParticleModType type;

    public enum ParticleOperationType { EQUALS, MULTIPLY, ADD, SUBTRACT }
    public ParticleOperationType operation;

    public float min;
    public float defaultValue;
    public float loops = 1;
    public float max = 1;
    public float defaultChance = -1;

    public float GetValue(float currValue, float t) {
        float value = 1;

        if(Random.Range(0, 1f) < defaultChance)
            return defaultValue;
        
        switch (type) {
            case ParticleModType.SINE:
            // Example: loops 1, t 0.25 gives sin(π/2)=1 and so max; t 0 gives the midpoint of min
            // and max.
            value = (Mathf.Sin(t * loops * Mathf.PI * 2) + 1) * 0.5f * (max - min) + min; break;
            case ParticleModType.JITTER:
            value = Random.Range(min, max); break;
        }

        switch (operation) {
            case ParticleOperationType.EQUALS:
            return value;
            case ParticleOperationType.MULTIPLY:
            return currValue * value;
            case ParticleOperationType.ADD:
            return currValue + value;
            case ParticleOperationType.SUBTRACT:
            return currValue - value;
        }

        return 1;
    }
}
