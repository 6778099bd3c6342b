// Replaces NGUI: TweenScale, which scales its object from one local scale to another.
using UnityEngine;

/// <summary>
/// Scales the object; unlike NGUI's TweenScale, it has no updateTable option.
/// </summary>
public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    public Vector3 value
    {
        get { return transform.localScale; }
        set { transform.localScale = value; }
    }

    protected override void Apply(float share)
    {
        value = Vector3.Lerp(from, to, share);
    }

    public override void SetStartToCurrentValue()
    {
        from = value;
    }

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale tween = Restart<TweenScale>(go, duration);
        tween.SetStartToCurrentValue();
        tween.to = scale;
        return tween;
    }
}
