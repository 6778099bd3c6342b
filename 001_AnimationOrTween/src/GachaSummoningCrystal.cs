using System;
using System.Collections.Generic;
using Photon.MmoDemo.Common;
using UnityEngine;

/// <summary>
/// A known affinity gives one fixed colour. Affinity.None cycles through the colours, blending into
/// each next one over 0.33 seconds.
/// </summary>
public class GachaSummoningCrystal : MonoBehaviour
{
    private const int numAffinities = 5;

    [Tooltip("sets the \"saturation\" in the HSV calculation")]
    [SerializeField]
    private float colorSaturation = .75f;

    [SerializeField]
    [Tooltip("sets the \"value\" in the HSV calculation")]
    private float colorValue = 1f;

    private Affinity affinity;
    
    private Affinity cycleAffinityPreviousAffinity = Affinity.Fire; // for cycle-affinity behavior
    private Affinity cycleAffinityCurrentAffinity = Affinity.Fire; 
    private float cycleAffinityParametric = 0f;

    Dictionary<Affinity, Color> affinityColorLookup;

    public void InitializeForAffinity(Affinity affinity)
    {
        this.affinity = affinity;

        if (this.affinity == Affinity.None)
        {
            // Random.Range with ints excludes the top value, so this picks values 1 to 5, which
            // assumes the five affinities come right after None.
            cycleAffinityPreviousAffinity = (Affinity)UnityEngine.Random.Range(1, numAffinities + 1); 
            cycleAffinityCurrentAffinity = GetNextAffinity(cycleAffinityPreviousAffinity);
            cycleAffinityParametric = 0f;
            UpdateColors(cycleAffinityPreviousAffinity, cycleAffinityCurrentAffinity, cycleAffinityParametric);
        }
        else
        {
            UpdateColors(this.affinity, this.affinity, 0f);
        }
    }

    private void Update()
    {
        // if our affinity's type is none, then cycle through affinities with a fixed speed

        if (this.affinity != Affinity.None)
        {
            return;
        }

        // One unit of the parameter equals one 0.33-second blend between two affinities.
        cycleAffinityParametric += Time.deltaTime / .33f; // 0.33f is the hard-coded value cycle-time.

        if (cycleAffinityParametric > 1f)
        {
            // Subtracting one rather than resetting to zero keeps any leftover time, so the cycle
            // speed does not drift.
            cycleAffinityParametric--;
            cycleAffinityPreviousAffinity = cycleAffinityCurrentAffinity;
            cycleAffinityCurrentAffinity = GetNextAffinity(cycleAffinityCurrentAffinity);
        }
        UpdateColors(cycleAffinityPreviousAffinity, cycleAffinityCurrentAffinity, cycleAffinityParametric);
    }

    private void UpdateColors(Affinity previousAffinity, Affinity nextAffinity, float t)
    {
        // The colours are built on first use with the saturation and value at that moment. Later
        // changes to those fields have no effect.
        if(affinityColorLookup == null)
        {
            affinityColorLookup = new Dictionary<Affinity, Color>();
            affinityColorLookup[Affinity.Fire] = Util.HSVAtoRGBA(0f,   colorSaturation, colorValue, 1f);
            affinityColorLookup[Affinity.Life] = Util.HSVAtoRGBA(135f, colorSaturation, colorValue, 1f);
            affinityColorLookup[Affinity.Mind] = Util.HSVAtoRGBA(200f, colorSaturation, colorValue, 1f);
            affinityColorLookup[Affinity.Order]= Util.HSVAtoRGBA(60f,  colorSaturation, colorValue, 1f);
            affinityColorLookup[Affinity.Decay]= Util.HSVAtoRGBA(270f, colorSaturation, colorValue, 1f);
        }
    
        // An affinity missing from the table gets the default colour.
        Color prevAffinityColor = affinityColorLookup.GetValueOrDefault(previousAffinity);
        Color nextAffinityColor = affinityColorLookup.GetValueOrDefault(nextAffinity);
        Color newColor = Color.Lerp(prevAffinityColor, nextAffinityColor, t);
    
        // Reading renderer.material creates a copy of the material for this object alone.
        renderer.material.color = newColor; 
    }

    private Affinity GetNextAffinity(Affinity affinity)
    {
        // The cycle order is Fire, Mind, Life, Decay, Order, then back to Fire.
        switch(affinity)
        {
            case Affinity.Fire:
                return Affinity.Mind;
            case Affinity.Life:
                return Affinity.Decay;
            case Affinity.Mind:
                return Affinity.Life;
            case Affinity.Decay:
                return Affinity.Order;
            case Affinity.Order:
                return Affinity.Fire;
            case Affinity.None:
                Debug.LogWarning("Called GetNextAffinity with Affinity.None");
                return Affinity.Fire;
            default:
                Debug.LogError("Unknown affinity " + affinity);
                return Affinity.Fire;
        }

    }


}
