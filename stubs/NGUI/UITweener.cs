// Replaces NGUI: UITweener, the base of the Tween* components. A tween runs from its start value (0) to its end value
// (1) over its duration: once, looping, or ping-ponging between the two, shaped by its easing method and curve; a
// tween that plays once turns itself off at the end and runs its finished callbacks.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Method
    {
        Linear,
        EaseIn,
        EaseOut,
        EaseInOut,
    }

    public enum Style
    {
        Once,
        Loop,
        PingPong,
    }

    public Method method = Method.Linear;
    public Style style = Style.Once;
    /// <summary>Shapes the eased progress (a straight line unless the caller sets one).</summary>
    public AnimationCurve animationCurve = StraightLine();
    public float duration = 1f;

    List<EventDelegate> onFinished = new List<EventDelegate>();

    /// <summary>Where the tween is: 0 at the start value, 1 at the end value.</summary>
    float progress;
    /// <summary>True while playing towards the end value, false while playing back to the start.</summary>
    bool towardsEnd = true;

    protected virtual void Update()
    {
        // A tween of no duration goes the whole way at once.
        float step = duration > 0f ? Time.deltaTime / duration : 1f;
        progress += towardsEnd ? step : -step;
        if (style == Style.Loop)
        {
            progress -= Mathf.Floor(progress);
        }
        else if (style == Style.PingPong)
        {
            if (progress > 1f)
            {
                progress = 2f - progress;
                towardsEnd = false;
            }
            else if (progress < 0f)
            {
                progress = -progress;
                towardsEnd = true;
            }
        }

        bool ended = style == Style.Once && (towardsEnd ? progress >= 1f : progress <= 0f);
        progress = Mathf.Clamp01(progress);
        Show(progress);
        if (ended)
        {
            enabled = false;
            EventDelegate.Execute(onFinished);
        }
    }

    public void SetOnFinished(EventDelegate.Callback del)
    {
        EventDelegate.Set(onFinished, del);
    }

    public void AddOnFinished(EventDelegate.Callback del)
    {
        EventDelegate.Add(onFinished, del);
    }

    /// <summary>Plays on from where the tween is towards its end value.</summary>
    public void PlayForward()
    {
        towardsEnd = true;
        enabled = true;
    }

    /// <summary>Plays on from where the tween is back towards its start value.</summary>
    public void PlayReverse()
    {
        towardsEnd = false;
        enabled = true;
    }

    /// <summary>Puts the value back where the current direction starts.</summary>
    public void ResetToBeginning()
    {
        progress = towardsEnd ? 0f : 1f;
        Show(progress);
    }

    /// <summary>Makes the object's current value the start value.</summary>
    public abstract void SetStartToCurrentValue();

    /// <summary>Sets the object's value at this share of the way from the start value to the end value.</summary>
    protected abstract void Apply(float share);

    void Show(float at)
    {
        float eased = at;
        switch (method)
        {
            case Method.EaseIn:
                eased = at * at;
                break;
            case Method.EaseOut:
                eased = 1f - (1f - at) * (1f - at);
                break;
            case Method.EaseInOut:
                eased = at < 0.5f ? 2f * at * at : 1f - 2f * (1f - at) * (1f - at);
                break;
        }
        Apply(animationCurve != null ? animationCurve.Evaluate(eased) : eased);
    }

    static AnimationCurve StraightLine()
    {
        return new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
    }

    /// <summary>
    /// What each Tween*.Begin starts from: the object's tween of this kind (added if it has none), set to play
    /// once, plainly, from its start over the duration.
    /// </summary>
    protected static T Restart<T>(GameObject go, float duration) where T : UITweener
    {
        T tween = go.GetComponent<T>();
        if (tween == null)
        {
            tween = go.AddComponent<T>();
        }
        tween.duration = duration;
        tween.style = Style.Once;
        tween.animationCurve = StraightLine();
        tween.progress = 0f;
        tween.towardsEnd = true;
        tween.enabled = true;
        return tween;
    }
}
