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
        set { spriteType = value; }
    }

    public FillDirection fillDirection
    {
        get { return fillWay; }
        set { fillWay = value; }
    }

    /// <summary>How much of a filled sprite shows, 0 to 1.</summary>
    public float fillAmount
    {
        get { return filledShare; }
        set { filledShare = Mathf.Clamp01(value); }
    }

    /// <summary>Whether a filled sprite fills the other way.</summary>
    public bool invert
    {
        get { return inverted; }
        set { inverted = value; }
    }
}
