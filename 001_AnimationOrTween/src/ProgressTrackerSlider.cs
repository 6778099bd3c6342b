using System;
using UnityEngine;

/// <summary>
/// Slider over the range start..end. Set shows a value at once; Animate moves it from one value to
/// another after a delay and then calls back. FinishNow stops an animation without the callback.
/// </summary>
public class ProgressTrackerSlider : MonoBehaviour
{
    [SerializeField] private UISlider slider;

    private int rangeStart, rangeEnd, fromValue, toValue;
    private float delay, duration, elapsed;
    private Action onFinished;

    public bool IsAnimating { get; private set; }

    public void Set(int start, int end, int goal)
    {
        IsAnimating = false;
        rangeStart = start;
        rangeEnd = end;
        ShowValue(goal);
    }

    /// <summary>Moves from current to goal within start..end over duration seconds, after delay seconds.</summary>
    public void Animate(int start, int end, int goal, int current, float delay, float duration, Action onFinished)
    {
        rangeStart = start;
        rangeEnd = end;
        fromValue = current;
        toValue = goal;
        this.delay = delay;
        this.duration = duration;
        this.onFinished = onFinished;
        elapsed = 0f;
        IsAnimating = true;
        ShowValue(current);
    }

    public void FinishNow()
    {
        if (IsAnimating)
        {
            IsAnimating = false;
            onFinished = null;
            ShowValue(toValue);
        }
    }

    private void Update()
    {
        if (!IsAnimating)
        {
            return;
        }

        elapsed += Time.deltaTime;
        float t = duration > 0f ? Mathf.Clamp01((elapsed - delay) / duration) : (elapsed >= delay ? 1f : 0f);
        ShowValue(Mathf.Lerp(fromValue, toValue, t));

        if (t >= 1f)
        {
            IsAnimating = false;
            Action callback = onFinished;
            onFinished = null;
            if (callback != null)
            {
                callback();
            }
        }
    }

    private void ShowValue(float value)
    {
        // An empty range shows the slider full.
        slider.value = rangeEnd > rangeStart ? Mathf.Clamp01((value - rangeStart) / (rangeEnd - rangeStart)) : 1f;
    }
}
