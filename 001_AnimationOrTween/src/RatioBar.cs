/*
 * Shows a current/max value as a slider fill and a localized label. When a modulator and a
 * positive threshold are set, it pulses the label's color and its container's scale each frame
 * from the stored ratio.
 */
#region

using System;
using UnityEngine;

#endregion

internal class RatioBar : MonoBehaviour
{
    [SerializeField] private UISlider slider;
    [SerializeField] private GameObject labelContainer;
    [SerializeField] private UILabel label;
    [SerializeField] private DangerModulator dangerModulator;
    [SerializeField] private float modulateThreshold;

    [NonSerialized] [HideInInspector]
    public string displayTextLocTag = "UI_Ratio";

    private float ratio;

    public void SetValues(int current, int max)
    {
        // The float cast avoids integer division, so 30 of 120 gives 0.25 rather than 0.
        ratio = current / (float)max;
        slider.value = ratio;

        if (label != null)
        {
            label.text = PriroRex.String(displayTextLocTag, PriroRex.Number(current), PriroRex.Number(max));
        }
    }

    private void Update()
    {
        if (dangerModulator == null)
            return;
        if (modulateThreshold <= 0)
            return;

        dangerModulator.ModulateColor(label, ratio, modulateThreshold);
        dangerModulator.ModulateScale(labelContainer, ratio, modulateThreshold);
    }
}
