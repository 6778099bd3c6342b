/*
 * Counts down from a set number of seconds, showing whole seconds rounded up. Once the count is at
 * or below criticalSeconds, the labels switch to the critical colour and the object's scale starts
 * to pulse. Play resets the count, the scale and the callback. Update ticks unless Pause is set,
 * and when the count reaches zero it calls the callback given to Play and clears it through Stop.
 */
using System;
using UnityEngine;

public class CountDownTicker : MonoBehaviour
{
    private const string timeLeftLocKey = "UI_DEATHTIMELEFTVALUE";
    private const int tickInterval = 1;

    [SerializeField]
    private int seconds = 10;

    [SerializeField]
    private int criticalSeconds = 5;

    [SerializeField]
    private Color normalColor = Color.white;

    [SerializeField]
    private Color criticalColor = Color.red;

    [SerializeField]
    private float pulseSpeed = 1f;

    [SerializeField]
    private float pulseSize = 1f;

    [SerializeField]
    private UILabel timeLeftText;

    [SerializeField]
    private UILabel messageLabel;

    private Action tickComplete;

    private bool pulsing;
    private float pulseFreq;
    private Vector3? originalScale; // don't want to set this if it is inactive at Awake(), will get overwitten in Play() anyway

    private float countTime;
    
    public bool Pause { get; set; }

    void OnDestroy()
    {
        tickComplete = null;
    }

    public void Play(Action onTickComplete)
    {
        // The scale is captured on the first Play only, so a later Play made while pulsing
        // restores the original size rather than a pulsed one.
        if (originalScale == null) originalScale = transform.localScale;
        
        if (messageLabel != null)
        {
            messageLabel.text = PriroRex.String(timeLeftLocKey);
        }

        Pause = false;
        pulsing = false;
        countTime = seconds;
        transform.localScale = originalScale.Value;
        SetTimeText(seconds);
        tickComplete = onTickComplete;
    }

    public void Stop()
    {
        pulsing = false;
        tickComplete = null;
    }

    void Update()
    {
        if(Pause)
        {
            return;
        }

        if (pulsing)
        {
            UpdatePulse();
        }

        UpdateTick();
    }

    void UpdateTick()
    {
        countTime -= Time.deltaTime;

        // Rounding up keeps the shown number from reaching zero before time runs out: 4.2 s left
        // shows 5, and 0.3 s shows 1.
        int seconds = Mathf.CeilToInt(countTime);
        SetTimeText(seconds);
        pulsing = seconds <= criticalSeconds;

        if (countTime <= 0f)
        {
            if (tickComplete != null)
            {
                tickComplete();
            }
            Stop();
        }
    }

    void SetTimeText(int seconds)
    {
        Color col = seconds <= criticalSeconds ? criticalColor : normalColor;

        if (timeLeftText != null)
        {
            timeLeftText.text = PriroRex.Number(seconds);
            timeLeftText.color = col;
        }

        if (messageLabel != null)
        {
            messageLabel.color = col;
        }
    }

    void UpdatePulse()
    {
        float elapsedTime = criticalSeconds - countTime;
        // Repeating over PI keeps the sine in its non-negative half, so with a positive pulseSize
        // the object swells above its original scale and returns to it; at pulseSpeed 1 one swell
        // lasts about 3.14 s.
        float freq = Mathf.Repeat(elapsedTime * pulseSpeed, Mathf.PI);
        float scale = Mathf.Sin(freq) * pulseSize;

        transform.localScale = originalScale.Value + new Vector3(scale, scale, 0f);
    }
}
