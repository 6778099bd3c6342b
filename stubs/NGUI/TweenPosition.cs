// Replaces NGUI: TweenPosition, which moves its object's local position from one point to another.
using UnityEngine;

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    public Vector3 value
    {
        get { return transform.localPosition; }
        set { transform.localPosition = value; }
    }

    protected override void Apply(float share)
    {
        // Vector3.Lerp clamps the share to 0..1, unlike NGUI's from*(1-f)+to*f, which lets a curve
        // overshoot.
        value = Vector3.Lerp(from, to, share);
    }

    public override void SetStartToCurrentValue()
    {
        from = value;
    }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition tween = Restart<TweenPosition>(go, duration);
        tween.SetStartToCurrentValue();
        tween.to = pos;
        return tween;
    }
}
