// Replaces NGUI: UIBasicSprite, the shared base of sprites and textures (draw type and fill settings).
using UnityEngine;

public abstract class UIBasicSprite : UIWidget
{
    public enum Type
    {
        Simple,
        Filled,
    }

    public enum FillDirection
    {
        Radial360,
    }

    [SerializeField] protected Type spriteType = Type.Simple;
    [SerializeField] protected FillDirection fillWay = FillDirection.Radial360;
    [SerializeField] protected float filledShare = 1f;
    [SerializeField] protected bool inverted = false;

    public Type type
    {
        get { return spriteType; }
        set { if (spriteType != value) { spriteType = value; MarkAsChanged(); } }
    }

    public FillDirection fillDirection
    {
        get { return fillWay; }
        set { if (fillWay != value) { fillWay = value; MarkAsChanged(); } }
    }

    /// <summary>How much of a filled sprite shows, 0 to 1.</summary>
    public float fillAmount
    {
        get { return filledShare; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (filledShare != v)
            {
                filledShare = v;
                MarkAsChanged();
            }
        }
    }

    /// <summary>Whether a filled sprite fills the other way.</summary>
    public bool invert
    {
        get { return inverted; }
        set { if (inverted != value) { inverted = value; MarkAsChanged(); } }
    }
}
