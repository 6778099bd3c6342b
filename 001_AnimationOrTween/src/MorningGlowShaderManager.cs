/*
 * Each frame sets cycleVariable to sin²(2t), which ranges from 0 to 1 and repeats every π/2
 * seconds.
 */
using UnityEngine;

public class MorningGlowShaderManager : MonoBehaviour
{
    public float cycleVariable
    {
        get;
        private set;
    }

    private void Update()
    {
        float input = Mathf.Sin(Time.time * 2f);
        cycleVariable = input * input;
    }
}
