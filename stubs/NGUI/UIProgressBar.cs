// Replaces NGUI: UIProgressBar (the base of UISlider): a share from 0 to 1 that the game sets and reads back, drawn over its background sprite (no drawing here).
using UnityEngine;

public class UIProgressBar : UIWidgetContainer
{
    /// <summary>The sprite the bar is drawn over (its prefab sets it).</summary>
    [SerializeField] UIWidget background;
    [SerializeField] float share = 1f;

    public Transform cachedTransform
    {
        get { return transform; }
    }

    public UIWidget backgroundWidget
    {
        get { return background; }
    }

    /// <summary>How full the bar is, kept between 0 and 1.</summary>
    public float value
    {
        get { return share; }
        set { share = Mathf.Clamp01(value); }
    }
}
