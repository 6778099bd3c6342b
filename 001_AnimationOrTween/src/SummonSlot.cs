/*
 * Runs one hero-summoning slot: it shows the slot's lock state and unlock cost, counts down once a
 * second to the slotted crystal's completion time, and swaps the waiting buttons for the summon
 * button once that time has passed. Init loads the crystal definition, stores the completion ticks
 * and restarts the countdown coroutine. CheckForCompletion compares the stored time with UtcNow,
 * and SetSummoningComplete applies the result to the UI. Buying a slot takes two calls:
 * OnUnlockButtonPressed sets a pending flag, so the next SetLockedState call is read as the
 * server's answer, and a success plays the lock animation before the unlocked state is applied.
 * Summon and speed-up presses go to the parent panel and to server operations.
 */
using System;
using System.Collections;
using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;
using UnityEngine;

/// <summary>
/// Per-slot timer state shared by the countdown coroutine, the completion check and the button
/// handlers.
/// </summary>
public class SlotData
{
    /// <summary>
    /// Defaults to the earliest date, so before Init any clock reading counts as past; nothing is
    /// shown, because the crystal id is still 0.
    /// </summary>
    public DateTime completionTimeStamp = DateTime.MinValue;
    /// <summary>
    /// These three cache the hours, minutes and seconds last written to the timer label, so the
    /// label is rewritten only when one of them changes.
    /// </summary>
    public int currentSeconds;
    public int currentMinutes;
    public int currentHours;
    /// <summary>
    /// Set to zero when summoning completes.
    /// </summary>
    public int finishNowCost;
    public bool complete;
    public InventoryItemDefinition crystalItemDef;

    /// <summary>
    /// Returns 0 when no definition is set, and SetSummoningComplete treats 0 as an empty slot.
    /// </summary>
    public int crystalIdInSlot
    {
        get { return crystalItemDef != null ? crystalItemDef.Id : 0;  }
    }
}

public class SummonSlot : MonoBehaviour
{
    // Internal.
    #region REM


    private const string timeFormat = "{0:D2}:{1:D2}:{2:D2}";
    
    [SerializeField] private SummonHeroesPanel parent;
    [SerializeField] private int summonSlotIndex;
    [SerializeField] private GameObject showWhenLockedGroup;
    [SerializeField] private GameObject waitingButtonGroup;
    [SerializeField] private GameObject speedUpSummonButtonObj;
    [SerializeField] private UILabel waitTimer;
    [SerializeField] private GameObject summonHeroButtonObj;
    [SerializeField] private DragDropCrystalContainer crystalSlot;
    [SerializeField] private UIButton unlockButton;
    [SerializeField] private UILabel unlockCost;
    [SerializeField] private UISprite lockSprite;
    [SerializeField] private AudioClip unlockFlourishClip;

    // Optional visuals.
    [SerializeField] private UISprite fillSprite;

    /// <summary>
    /// Kept together with crystalDefinition; Init sets both to the same definition.
    /// </summary>
    private readonly SlotData slotData = new SlotData();

    /// <summary>
    /// Set at the end of Init, so OnEnable re-checks completion only after a timestamp and crystal
    /// have been loaded.
    /// </summary>
    private bool initialized;
    /// <summary>
    /// True from the unlock request until the next SetLockedState call, which is then treated as
    /// the purchase result.
    /// </summary>
    private bool isSlotBeingPurchased;
    private bool isDoingFlourish;

    private InventoryItemDefinition crystalDefinition;

    /// <summary>
    /// The alias below has the same value as LockedAndAvailableToUnlock, so comparisons treat the
    /// two names as one state.
    /// </summary>
    public enum LockedState
    {
        Unlocked,
        LockedAndAvailableToUnlock,
        LockedButAvailableToUnlock = LockedAndAvailableToUnlock,
        LockedAndUnavailableToUnlock
    }
    #endregion REM

    // Exposed.
    #region getproperties

    public int SlotIndex
    {
        get { return summonSlotIndex; }
    }

    
    public DragDropCrystalContainer CrystalSlot
    {
        get { return crystalSlot; }
    }

    /// <summary>
    /// Reads as unlocked once the unlock button is inactive in the hierarchy; DoUnlockedFlourish
    /// hides it at the start of the animation.
    /// </summary>
    public bool IsUnlocked
    {
        get { return unlockButton != null && !unlockButton.gameObject.activeInHierarchy; }
    }

    /// <summary>
    /// Speed-up seconds for the crystal's quality. NOT_SET and Normal share the normal value, Shiny
    /// has its own, and every other quality gets the dull value. Returns -1 when Init has not set a
    /// crystal.
    /// </summary>
    public int AdSpeedupTime
    {
        get
        {
            if (crystalDefinition == null)
            {
                Debug.LogError("no crystal definition set on summon slot when trying to get Ad Speedup Time", this);
                return -1;
            }

            CrystalSummonQuality quality = crystalDefinition.Quality;
            switch (quality)
            {
                case CrystalSummonQuality.NOT_SET:
                case CrystalSummonQuality.Normal:
                    return RpgStatController.Instance.Stats.NormalSpeedupSeconds;
                case CrystalSummonQuality.Shiny:
                    return RpgStatController.Instance.Stats.ShinySpeedupSeconds;
                default:
                    return RpgStatController.Instance.Stats.DullSpeedupSeconds;
            }
        }
    }

    public int CurrentCrystalId
    {
        get { return slotData.crystalIdInSlot; }
    }

    public DateTime CompletionTimeStamp
    {
        get { return slotData.completionTimeStamp; }
    }

    public bool IsComplete
    {
        get { return slotData.complete; }
    }

    #endregion getproperties

    // Core method overrides.
    #region CORE
    
    private void OnEnable()
	{
		// Unsubscribed again in OnDisable, so a disabled slot ignores crystal drops.
		crystalSlot.OnCrystalSlotted += OnCrystalSlotted;
        // The clock moves on while the slot is disabled, so the completion state is re-evaluated
        // whenever it is shown again.
        if (initialized)
        {
            CheckForCompletion();
        }
    }

	private void OnDisable()
	{
		crystalSlot.OnCrystalSlotted -= OnCrystalSlotted;
		// The string overload stops the countdown, which is also started by name.
		StopCoroutine("UpdateWaitForSummon");
		// Disabling ends the unlock animation early, so apply its final state now.
		if (isDoingFlourish)
		{
			isDoingFlourish = false;
			SetLockedState(LockedState.Unlocked);
		}
    }
    #endregion CORE

    // Public methods.
    #region public_methods

    public void Init(int crystalItemId, long timeStampTicks)
    {
        // The definition must be stored before SetCompletionTimeStamp runs, because
        // SetSummoningComplete reads the crystal id to decide between the empty-slot and
        // occupied-slot displays.
        crystalDefinition = InventoryItemDefinitionController.Instance.FindById(crystalItemId);

        slotData.crystalItemDef = crystalDefinition;

        this.crystalSlot.Init(crystalItemId);

        this.SetCompletionTimeStamp(timeStampTicks);

        // Always call this to start the completion wait.
        StopCoroutine("UpdateWaitForSummon");
        StartCoroutine("UpdateWaitForSummon");
        initialized = true;
    }

    public void SetCompletionTimeStamp(long timeStampTicks)
    {
        // The ticks carry no time zone, and DateTime.Compare compares raw ticks, so the stored
        // value is in effect read as UTC against UtcNow.
        this.slotData.completionTimeStamp = new DateTime(timeStampTicks);
        this.CheckForCompletion();
    }

    /// <summary>
    /// Applies lock visuals, but while a purchase is pending it first handles the result. A success
    /// starts the flourish and returns; the flourish then calls back here with the flag cleared. A
    /// failure clears the flag and falls through to redraw the locked state.
    /// </summary>
    public void SetLockedState(LockedState state)
	{
        var isUnlocked = state == LockedState.Unlocked;

        if (isSlotBeingPurchased)
        {
            if (isUnlocked)
            {
                // Slot numbers in analytics are one-based, so index 0 is logged as "1".
                Analytics.LogEvent(AnalyticsEvents.SlotPurchased, "slot num", (SlotIndex + 1).ToString());
                StartCoroutine(DoUnlockedFlourish());
                return;
            }
            else
            {
                Analytics.LogEvent(AnalyticsEvents.SlotPurchaseFailed, "slot num", (SlotIndex + 1).ToString());
                isSlotBeingPurchased = false;
            }
        }

        // While the flourish runs, outside calls change nothing, so the animation's final call is
        // the one that applies the unlocked state.
        if (isDoingFlourish)
        {
            Debug.LogError("SetLockState called while doing flourish", this);
        }
        else
        {
            var buttons = this.waitingButtonGroup.GetComponentsInChildren<UIButton>();
            foreach (var button in buttons)
            {
                button.isEnabled = isUnlocked;
            }

            this.crystalSlot.DragDropEnabled = isUnlocked;

            NGUITools.SetActive(this.showWhenLockedGroup, !isUnlocked);

            if (!isUnlocked)
            {
                // The unlock button can be pressed only in the available state; in the unavailable
                // state the cost label is grayed as well.
                var unlockActive = state == LockedState.LockedAndAvailableToUnlock;
                this.unlockButton.isEnabled = unlockActive;
                this.unlockCost.color = unlockActive ? Color.white : Color.gray;

                PremiumPackDefinition premiumPackDefinition = null;

                // Get the cost of the premium package per slot that is being unlocked.
                switch (this.SlotIndex)
                {
                    case 1:
                        premiumPackDefinition = PremiumPackDefinitionController.Instance.FindById(1373457800);
                        break;
                    case 2:
                        premiumPackDefinition = PremiumPackDefinitionController.Instance.FindById(877436470);
                        break;
                }

                if (premiumPackDefinition == null)
            	{
                    Debug.LogError("Couldn't find premium pack definition for unlocking summon slot " + this.SlotIndex);
                }
                else
                {
                    this.unlockCost.text = PriroRex.Number(premiumPackDefinition.PremiumCurrencyCost);
                }

            }
        }
	}

    /// <summary>
    /// Plays the unlock animation, about 1.75 seconds of waits, then applies the unlocked state.
    /// </summary>
    private IEnumerator DoUnlockedFlourish()
	{
        // Hiding the button first makes IsUnlocked true at once.
        NGUITools.SetActive(unlockButton.gameObject, false);
        // Clearing the flag before the final SetLockedState call stops that call from starting
        // another flourish.
        isSlotBeingPurchased = false;
        // Blocks outside SetLockedState calls, and tells OnDisable to jump to the end state if the
        // slot is hidden mid-animation.
        isDoingFlourish = true;
        if (unlockFlourishClip != null)
        {
            AudioController.PlayUiClip(unlockFlourishClip, 1.0f);
        }

        var rotateStartTweenTime = .25f;
        // Each wait matches its tween's duration, so the steps run one after another: rotate to
        // -45 degrees, rotate further, then grow to 1.5x while fading to transparent.
        iTween.RotateTo(lockSprite.gameObject,
            iTween.Hash("z", -45f,
                "time", rotateStartTweenTime,
                "easetype", iTween.EaseType.easeInQuad));
        yield return new WaitForSeconds(rotateStartTweenTime);

        var rotateTweenTime = 1f;
        iTween.RotateBy(lockSprite.gameObject,
            iTween.Hash("z", 0.61086524f,
                "time", rotateTweenTime,
                "easetype", iTween.EaseType.easeInQuad));
        yield return new WaitForSeconds(rotateTweenTime);

        var removeTweenTime = .5f;
        TweenScale.Begin(lockSprite.gameObject, removeTweenTime, new Vector3(1.5f, 1.5f, 1.5f));
        TweenAlpha.Begin(lockSprite.gameObject, removeTweenTime, 0f);
        yield return new WaitForSeconds(removeTweenTime);

        isDoingFlourish = false;
        SetLockedState(LockedState.Unlocked);
	    yield return null;
	}

    public void Refresh()
    {
        CheckForCompletion();
    }

    #endregion public_methods

    // Common.
    #region common

    private void CheckForCompletion()
    {
        DateTime now = DateTime.UtcNow;
        // Strictly earlier than now counts as complete; a timestamp equal to now is still pending.
        bool comp = DateTime.Compare(this.slotData.completionTimeStamp, now) < 0;
        SetSummoningComplete(comp);
    }

    /// <summary>
    /// Restarts the countdown for the new crystal before the parent panel is told about the drop.
    /// </summary>
    private void OnCrystalSlotted()
    {
        this.StopCoroutine("UpdateWaitForSummon");
        this.StartCoroutine("UpdateWaitForSummon");
        this.parent.OnCrystalSlotted(this);
    }

    /// <summary>
    /// Puts the slot in its waiting display: the speed-up buttons are shown and the summon button
    /// is hidden.
    /// </summary>
    public void ConfirmCrystalSlotted()
    {
        ShowWaitingButtons(true);
        NGUITools.SetActive(summonHeroButtonObj, false);
    }
    #endregion common

    // Core methods.
    #region core_methods

    public void OnUnlockButtonPressed()
    {
        // Sets the pending flag after sending the request, so the SetLockedState call that answers
        // it is read as the purchase result.
        GameController.Instance.UIManager.ShowWaitSpinner(WaitSpinnerReason.UnlockSummonSlot);
        Operations.UnlockSummonSlot(this.SlotIndex);
        isSlotBeingPurchased = true;
        Analytics.LogEvent(AnalyticsEvents.SlotPurchaseTapped, "slot num", (SlotIndex + 1).ToString());
    }

    /// <summary>
    /// Zero once complete. Otherwise it can be negative when the timestamp has passed but
    /// completion has not yet been re-checked.
    /// </summary>
    public TimeSpan GetTimeRemaining()
    {
        if (this.slotData.complete)
        {
            return new TimeSpan(0);
        }

        TimeSpan timeRemaining = this.slotData.completionTimeStamp - DateTime.UtcNow;
        return timeRemaining;
    }

    public void OnSummonHeroButtonPressed()
    {
        // With too many heroes, only the warning panel opens; the parent is not notified.
        if (this.parent.TooManyHeroes)
        {
            GameController.Instance.UIManager.PushMenu<TooManyHeroesPanel>(false).Init(TooManyHeroesLocation.GoldAlert);
        }
        else 
        {
            if (this.slotData.complete)
            {
                // Both result handlers are attached before the request is sent, and each removes
                // both, so a single response detaches them.
                GameController.Instance.Game.ServerEvents.CookedSummoningCrystalOpenFailed += OnCookedSummoningCrystalOpenFailed;
                GameController.Instance.Game.ServerEvents.CookedSummoningCrystalOpened += OnCookedSummoningCrystalOpened;
                GameController.Instance.UIManager.ShowWaitSpinner(WaitSpinnerReason.GachaPull);
                AnalyticsListener.SetHeroAddedData(parent, "CrystalId", CurrentCrystalId.ToString());
                this.parent.OnCookedCrystalFinishAttempt(CurrentCrystalId);
                Operations.OpenCookedSummoningCrystal(SlotIndex);
            }
            else
            {
                Debug.LogError("OnSummonHeroButtonPressed() when !slotData.ccomplete for slot " + this.SlotIndex + " holding crystal id " + this.CurrentCrystalId, this);
            }
            
            // Runs whether or not the crystal was complete.
            this.parent.OnSummonHeroButtonPressed();
        }
    }
    
    private void OnCookedSummoningCrystalOpened()
    {
        GameController.Instance.Game.ServerEvents.CookedSummoningCrystalOpenFailed -= OnCookedSummoningCrystalOpenFailed;
        GameController.Instance.Game.ServerEvents.CookedSummoningCrystalOpened -= OnCookedSummoningCrystalOpened;
    }

    private void OnCookedSummoningCrystalOpenFailed(ReturnCode returnCode)
    {
        GameController.Instance.Game.ServerEvents.CookedSummoningCrystalOpenFailed -= OnCookedSummoningCrystalOpenFailed;
        GameController.Instance.Game.ServerEvents.CookedSummoningCrystalOpened -= OnCookedSummoningCrystalOpened;
        GameController.Instance.UIManager.HideWaitSpinner();
        // Only the not-ready code gets its own message; every other code shows the generic
        // services-down box.
        if (returnCode == ReturnCode.SummoningCrystalNotReady)
        {
            GameController.Instance.UIManager.ShowMessageBox(PriroRex.String("UI_SUMMONCRYSTAL_NOT_READY_TITLE"), PriroRex.String("UI_SUMMONCRYSTAL_NOT_READY"), PriroRex.String("UI_OK"), null);
        }
        else
        {
            GameController.Instance.UIManager.ShowMessageBox(PriroRex.String("UI_SERVICES_DOWN_TITLE"), PriroRex.String("UI_SERVICES_DOWN"), PriroRex.String("UI_OK"), null);
        }
    }

    public void OnSpeedupButtonPressed()
    {
        this.parent.OnSpeedupButtonPressed(this.SlotIndex);
        TimeSpan timeRemaining = this.slotData.completionTimeStamp - DateTime.UtcNow;
        // Minutes are rounded up before bucketing; for example, 90 seconds left logs from a value
        // of 2.
        Analytics.LogEvent(AnalyticsEvents.SlotRushUsed, "id", slotData.crystalIdInSlot.ToString(), "timeRemaining", Util.BucketValue(Mathf.Ceil((float)timeRemaining.TotalMinutes), 1).ToString(), "slot num", (SlotIndex + 1).ToString() );
    }

    #endregion core_methods

    // Helpers.
    #region helpers


    private void SetSliderPercentage(float t)
    {
		// Clamped to the 0 to 1 range, because negative or overlong times can give values outside
		// it; the fill sprite is optional.
		t = Mathf.Clamp01(t);
        if (this.fillSprite != null)
        {
            this.fillSprite.fillAmount = t;
        }
    }

	/// <summary>
	/// Ticks once a second. An empty slot clears the display and stops the loop. A completed slot
	/// keeps looping without changes. Reaching the timestamp runs the completion check and ends the
	/// loop.
	/// </summary>
	private IEnumerator UpdateWaitForSummon()
	{
		while (true)
		{
            if (this.slotData.crystalItemDef == null)
            {
                this.SetSliderPercentage(0.0f);
                this.waitTimer.text = string.Empty;
                yield break;
            }

			DateTime now = DateTime.UtcNow;
	        if (!this.slotData.complete)
	        {
	            if (DateTime.Compare(now, this.slotData.completionTimeStamp) < 0)
	            {
	                TimeSpan timeRemaining = this.slotData.completionTimeStamp - now;

					int seconds = timeRemaining.Seconds;
					int minutes = timeRemaining.Minutes;
					// Hours come from the truncated total, so 1 day 2 h 3 m gives 26 hours rather
					// than wrapping to 2.
					int hours = (int)timeRemaining.TotalHours;

                    if (seconds != this.slotData.currentSeconds ||
						minutes != this.slotData.currentMinutes ||
						hours != this.slotData.currentHours)
					{
                        this.slotData.currentSeconds = seconds;
                        this.slotData.currentMinutes = minutes;
                        this.slotData.currentHours = hours;

                        this.waitTimer.text = SummonHeroesPanel.FormatSummonTime(timeRemaining);
					}

	                // Update the slider.
                    float summonTimeSeconds = Util.GetCrystalSummonTimeMinutes(crystalDefinition) * 60;
	            	// Despite the names, this is time remaining over the total summon time, so the
	            	// fill shows the fraction elapsed. Example: 15 minutes left of a 60-minute
	            	// summon gives 900 / 3600 = 0.25 and a fill of 0.75.
	            	float ratioElapsed = (float)timeRemaining.TotalSeconds / summonTimeSeconds;
	            	float ratioRemaining = 1.0f - ratioElapsed;
	            	this.SetSliderPercentage(ratioRemaining);

	            }
	            else
	            {
	                this.CheckForCompletion();
	                break;
	            }
	        }

			yield return new WaitForSeconds(1.0f);
		}
	}

    /// <summary>
    /// Only an occupied slot changes the complete flag; an empty slot keeps its previous value and
    /// just resets the display to blank, with both button groups hidden and a fill of zero.
    /// </summary>
    private void SetSummoningComplete(bool complete)
    {
        if (this.slotData.crystalIdInSlot != 0)
        {
            this.slotData.complete = complete;

            if (complete)
            {
                ShowWaitingButtons(false);
                NGUITools.SetActive(summonHeroButtonObj, true);
                this.slotData.finishNowCost = 0;

                this.waitTimer.text = string.Empty;
                this.SetSliderPercentage(1f);
            }
            else
            {
                ShowWaitingButtons(true);
                NGUITools.SetActive(summonHeroButtonObj, false);
            }

            // The timer label is visible only while summoning is still running.
            NGUITools.SetActive(waitTimer.gameObject, !complete);
        }
        else
        {
            NGUITools.SetActive(waitingButtonGroup, false);
            NGUITools.SetActive(summonHeroButtonObj, false);

            ShowWaitingButtons(false);
            this.waitTimer.text = string.Empty;
            this.SetSliderPercentage(0f);
        }
    }

	private void ShowWaitingButtons(bool show)
	{
        NGUITools.SetActive(this.waitingButtonGroup, show);
	}


    #endregion helpers

    /// <summary>
    /// Return the button that the users should see.  Either the normal summon button, or the speed-up summon button.
    /// </summary>
    /// <returns></returns>
    public GameObject GetSummonHeroButtonObj()
    {
        // activeSelf checks only the object's own flag, not its parents', so this still picks
        // correctly while the panel is hidden.
        if (summonHeroButtonObj.activeSelf)
            return summonHeroButtonObj;
        else
            return speedUpSummonButtonObj;
    }
}
