// Replaces NGUI: TweenRotation, which turns its object from one local rotation (Euler angles) to another.
using UnityEngine;

public class TweenRotation : UITweener
{
    Vector3 from;
    Vector3 to;

    Quaternion value
    {
        get { return transform.localRotation; }
        set { transform.localRotation = value; }
    }

    protected override void Apply(float share)
    {
        value = Quaternion.Euler(Vector3.Lerp(from, to, share));
    }

    public override void SetStartToCurrentValue()
    {
        from = value.eulerAngles;
    }

    public static TweenRotation Begin(GameObject go, float duration, Quaternion rot)
    {
        TweenRotation tween = Restart<TweenRotation>(go, duration);
        tween.SetStartToCurrentValue();
        tween.to = rot.eulerAngles;
        return tween;
    }
}
