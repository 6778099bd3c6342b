using System;
using UnityEngine;

/// <summary>
/// This component is used to control transitions for Labels. It's the backing logics of the generic Ticker UI component.
/// </summary>
public class LabelTicker : MonoBehaviour
{
    #region Public Data Members

    public delegate void LabelTickerCallback();

    [SerializeField]
    private bool formatWithRenbedorLocalize;

    [SerializeField]
    private string renbedorLocalizeString;

    [SerializeField]
    private string renbedorLocalizeStringPlural;

    // Format string used for the Label's text when Interpolating within its Update(), when 
    // this instance is not formatting with PriroRex.
    [SerializeField]
    private string formatString = "##0.0";

    // if true, the additional sprite (optional) and labels when completion of the Ticker will turn green
    // when newValue higher than or equal to quotaValue. If not, the reverse will be true.
    [SerializeField]
    private bool completionMeansGreater = true;

    [SerializeField]
    private bool isInteger;

    [SerializeField]
    private UILabel labelValue;

    [SerializeField]
    private UILabel labelQuota;

    [SerializeField]
    private UISprite spriteStar;

    [SerializeField]
    private AudioClip tickSoundEffect;

    private LabelTickerCallback onComplete;

    #endregion

    #region Private Data Members

    private float oldValue;
    private float newValue;
    private float quotaValue;
    private float timeStart;
    private bool isTicking;
    private float duration;
    private bool playGrowthAudioEvents;

    #endregion

    #region Public Methods

    public bool InProgress { get; private set; }

    /// <summary>
    /// Setting this writes raw text, skipping number formatting and localisation.
    /// </summary>
    public string Text
    {
        get { return labelValue.text; }
        set { labelValue.text = value; }
    }

    /// <summary>
    /// Rids a cached oldValue without using a starting transition with Begin.
    /// </summary>
    /// <param name="startValue">Start value.</param>
    public void SetStartValue(float startValue)
    {
        // Only shows the value; ticking is not started.
        oldValue = startValue;
        UpdateLabel(oldValue);
    }

    /// <summary>
    /// Inits the ticker to prepare it for a timed tween between two numbers with a possible delay.
    /// </summary>
    /// <param name="oldValue">Label starting value.</param>
    /// <param name="newValue">Label finishing value.</param>
    /// <param name="quotaValue">Label completion criteria.</param>
    /// <param name="delay">Delay.</param>
    /// <param name="duration">Duration.</param>
    public void Init(
        float oldValue,
        float newValue,
        float quotaValue,
        bool playGrowthAudioEvents = false,
        float delay = 2.0f,
        float duration = 2.0f,
        LabelTickerCallback onCompleteCallback = null)
    {
        this.duration = duration;
        this.oldValue = oldValue;
        this.newValue = newValue;
        this.quotaValue = quotaValue;
        this.playGrowthAudioEvents = playGrowthAudioEvents;

        // The star starts grey and is only shown when a quota label exists; Finish turns it white.
        if (spriteStar != null && labelQuota != null)
        {
            spriteStar.color = ColorUtil.colorGhostSprite;
        }

        UpdateLabel(oldValue);

        if (labelQuota != null)
        {
            labelQuota.text = GetValueString(quotaValue);
        }

        this.onComplete = onCompleteCallback;
        // InProgress is true during the delay so FinishNow can skip it.
        Invoke("Begin", delay);
        InProgress = true;
    }

    #endregion

    #region Unity Entry Points
    
    private void Update()
    {
        if (!isTicking) { return; }

        // Fraction of duration elapsed, e.g. 1 second into 2 gives 0.5; Lerp clamps past 1 so the
        // final value is exact.
        float linearInterpPercentage = (Time.time - this.timeStart) / this.duration;
        float currentValue = Mathf.Lerp(this.oldValue, this.newValue, linearInterpPercentage);
        UpdateLabel(currentValue);

        // The last frame shows newValue before Finish runs.
        if (linearInterpPercentage >= 1.0f)
        {
            Finish();
        }
    }

    #endregion

    #region Utility Methods

    void Begin()
    {
        this.isTicking = true;
        this.timeStart = Time.time;
        // Values differing by under 0.1 play no tick sound.
        bool canPlay = Mathf.Abs(this.newValue - this.oldValue) >= 0.1f;
        if (canPlay && playGrowthAudioEvents && this.tickSoundEffect != null)
        {
            AudioController.PlayUiClip(this.tickSoundEffect, 1f);
        }
    }

    private void SetLabelValue(string valString)
    {
        if (!string.IsNullOrEmpty(renbedorLocalizeString))
        {
            labelValue.text = PriroRex.String(renbedorLocalizeString, valString);
        }
        else
        {
            labelValue.text = valString;
        }      
    }

    private void SetLabelPluralValue(string valString)
    {
        if (!string.IsNullOrEmpty(renbedorLocalizeStringPlural))
        {
            // Uses the plural key when it is set, otherwise the singular one.
            labelValue.text = PriroRex.String(renbedorLocalizeStringPlural, valString);
        }
        else
        {
            SetLabelValue(valString);
        }
    }

    private string GetValueString(float val)
    {
        if (formatWithRenbedorLocalize)
        {
            // Integers are truncated toward zero, e.g. 2.9 shows as 2.
            return isInteger ? PriroRex.Number((int)val) : PriroRex.Number(val);
        }
        else
        {
            return formatString.Contains("{")
                ? string.Format(formatString, isInteger ? (int)val : val)
                : (isInteger ? (int)val : val).ToString(formatString);
        }
    }

    #endregion

    #region Control Logics

    /// <summary>
    /// Finishes the Ticker immediately without waiting for timers or subsequent polling from the Update() loop.
    /// Also skips bouncing/slight scale change animation if goal conditions are met.
    /// </summary>
    public void FinishNow()
    {
        if (InProgress)
        {
            this.isTicking = true;
            // Moving the start back past the duration makes the next Update see a fraction above 1
            // and finish.
            this.timeStart = Time.time - (this.duration + 1); // HACK to get the end condition to trigger
            CancelInvoke("Begin");
            // If the object is inactive, Update never runs, so it is marked finished to avoid
            // waiting.
            InProgress = gameObject.activeInHierarchy;
        }
    }
    
    /// <summary>
    /// Sets new values and jumps straight to the end state with no delay or sound.
    /// </summary>
    public void FinishNow(float oldValue, float newValue, float quotaValue, float duration = 2.0f)
    {
        this.duration = duration;
        this.oldValue = oldValue;
        this.newValue = newValue;
        this.quotaValue = quotaValue;

        if (spriteStar != null && labelQuota != null)
        {
            spriteStar.color = ColorUtil.colorGhostSprite;
        }

        UpdateLabel(oldValue);

        if (labelQuota != null)
        {
            labelQuota.text = GetValueString(quotaValue);
        }        
        
        this.isTicking = true;
        this.timeStart = Time.time - (this.duration + 1); // HACK to get the end condition to trigger
        InProgress = gameObject.activeInHierarchy;
    }

    private void UpdateLabel(float val)
    {
        // Only an integer exactly 1 uses the singular form; 0 and fractions use the plural one.
        bool notPlurarlized = isInteger && (int)val == 1;
        if (notPlurarlized)
        {
            SetLabelValue(GetValueString(val));
        }
        else
        {
            SetLabelPluralValue(GetValueString(val));
        }
    }

    /// <summary>
    /// Closes any in progress tweening for new number values; updates visuals for star and label color turning green
    /// if the NEW NUMBER is the same as the quota OR greater than the quota, whichever your goal demands; 
    /// Invokes optional callback.
    /// </summary>
    private void Finish()
    {
        this.isTicking = false;
        InProgress = false;

        if (spriteStar != null && labelQuota != null)
        {
            // With completionMeansGreater, meeting the quota counts, e.g. 10 against 10 qualifies
            // either way.
            bool qualify = completionMeansGreater ? this.newValue >= this.quotaValue : this.newValue <= this.quotaValue;
            if (qualify)
            {
                spriteStar.color = Color.white;
                UIHelpers.Instance.TweenPunchScale(spriteStar.gameObject, 0.5f, 2.0f);
                UIHelpers.Instance.TweenPunchScale(labelValue.gameObject, 0.5f, 2.0f);
                TweenColor.Begin(labelValue.gameObject, 0.25f, Color.green);
            }
        }
        // Called after the visuals, once per finished tick.
        if (onComplete != null) onComplete();
    }
    
    /// <summary>
    /// Reset any progress for a new transition to occur.
    /// </summary>
    public void Reset()
    {
        // Does not cancel a pending Begin, so a delayed start can still run.
        this.timeStart = 0f;
        this.isTicking = false;
        InProgress = false;
    }
    #endregion
}
