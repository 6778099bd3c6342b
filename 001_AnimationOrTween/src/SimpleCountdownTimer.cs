/*
 * Counts down to an absolute end time on a label, showing whole seconds rounded up and hiding the
 * label once time runs out. SetTimer stores Time.time plus the duration, and Update rewrites the
 * text only when the shown number changes.
 */
using UnityEngine;
using System;

public class SimpleCountdownTimer : MonoBehaviour
{
    [SerializeField]
    UILabel label;

    float endTime;
    int currentDisplay;
    bool hasActiveTimer;

    public float EndTime { get { return endTime; } }

    void Start()
    {
        if (label == null)
            label = GetComponent<UILabel>();
        if (label == null)
        {
            Debug.LogError("No UILabel set/found");
            return;
        }

        HideLabel();
    }

    public void SetTimer(float time)
    {
        if (label == null)
        {
            Debug.LogError("No UILabel set");
            return;
        }

        endTime = Time.time + time;
        hasActiveTimer = true;
        ShowLabel();
    }

    public void StopTimer()
    {
        if (label == null)
        {
            Debug.LogError("No UILabel set");
            return;
        }

        hasActiveTimer = false;
        HideLabel();
    }
    void Update()
    {
        if (hasActiveTimer)
        {
            var currentTime = Time.time;
            if (endTime >= currentTime)
            {
                // Ceiling rounds up, so 2.3 seconds left shows 3 and 0.1 shows 1.
                var absoluteDisplay = (int)Math.Ceiling(endTime - currentTime);
                
                if (currentDisplay != absoluteDisplay)
                {
                    label.text = PriroRex.Number(absoluteDisplay);
                    currentDisplay = absoluteDisplay;
                    ShowLabel();
                }
            } else {
                if (currentDisplay != 0) {
                    currentDisplay = 0;
                    HideLabel();
                    hasActiveTimer = false;
                }
            }
        }
    }

    void LateUpdate()
    {
        // Keeps the label hidden whenever the display value is 0. For example, SetTimer(0) rounds
        // to 0, which never differs from the stored display, so no text is ever written.
        if (currentDisplay == 0 && label.alpha != 0)
        {
            HideLabel();
        }
    }

    void ShowLabel()
    {
        label.alpha = 1;
    }

    void HideLabel()
    {
        label.alpha = 0;
    }
}
