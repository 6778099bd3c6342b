// Replaces NGUI: TweenColor, which fades the colour of its object's widget (or renderer's material) from one colour to another.
using UnityEngine;

/// <summary>
/// Lerps the widget colour, else the material colour; from and to are private here, unlike NGUI's
/// TweenColor, where they are public fields.
/// </summary>
public class TweenColor : UITweener
{
    Color from = Color.white;
    Color to = Color.white;

    Color value
    {
        get
        {
            UIWidget w = GetComponent<UIWidget>();
            if (w != null)
            {
                return w.color;
            }
            Renderer r = GetComponent<Renderer>();
            return r != null && r.material != null ? r.material.color : Color.black;
        }
        set
        {
            UIWidget w = GetComponent<UIWidget>();
            if (w != null)
            {
                w.color = value;
                return;
            }
            Renderer r = GetComponent<Renderer>();
            if (r != null && r.material != null)
            {
                r.material.color = value;
            }
        }
    }

    protected override void Apply(float share)
    {
        value = Color.Lerp(from, to, share);
    }

    public override void SetStartToCurrentValue()
    {
        from = value;
    }

    public static TweenColor Begin(GameObject go, float duration, Color color)
    {
        TweenColor tween = Restart<TweenColor>(go, duration);
        tween.SetStartToCurrentValue();
        tween.to = color;
        return tween;
    }
}
