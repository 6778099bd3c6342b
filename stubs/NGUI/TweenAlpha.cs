// Replaces NGUI: TweenAlpha, which fades the alpha of its object's widget or panel (or the first one below it).
using UnityEngine;

public class TweenAlpha : UITweener
{
    float from = 1f;
    float to = 1f;

    /// <summary>The alpha of the faded widget or panel (1 if there is none).</summary>
    float value
    {
        get
        {
            UIRect faded = Faded();
            return faded != null ? faded.alpha : 1f;
        }
        set
        {
            UIRect faded = Faded();
            if (faded != null)
            {
                faded.alpha = value;
            }
        }
    }

    /// <summary>The widget or panel on this object, else the first one below it.</summary>
    UIRect Faded()
    {
        UIRect own = GetComponent<UIRect>();
        return own != null ? own : GetComponentInChildren<UIRect>();
    }

    protected override void Apply(float share)
    {
        value = Mathf.Lerp(from, to, share);
    }

    public override void SetStartToCurrentValue()
    {
        from = value;
    }

    /// <summary>Fades the object from its current alpha to the given one over the duration.</summary>
    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha tween = Restart<TweenAlpha>(go, duration);
        tween.SetStartToCurrentValue();
        tween.to = alpha;
        return tween;
    }
}
