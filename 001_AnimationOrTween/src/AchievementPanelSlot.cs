/*
 * Fills one achievement slot from a ClientAchievementData record and keeps its countdown running.
 * InitializeWithAchievement stores the record and remaining time, then picks one of three layouts.
 * A daily or event slot with id 0 gets a completed cover counting down to the next one. Any other
 * id 0 gets a stripped error layout. Everything else gets the full view with reward, title,
 * progress, expiry text and skip or claim buttons. Update reads the stored record, so it relies on
 * InitializeWithAchievement having run, and each frame it shortens the stored span, redrawing the
 * cover label only in the cover layout.
 */
using System;
using System.Linq;
using Photon.MmoDemo.Common;
using UnityEngine;

public class AchievementPanelSlot : NGPanel
{
    [SerializeField]
    private UILabel title;
    [SerializeField]
    private UILabel timeLeftLabel;
    [SerializeField]
    private GameObject completedCover;
    [SerializeField]
    private UILabel completedLabel;
    [SerializeField]
    private UIButton skipButton;
    [SerializeField]
    private UIButton claimRewardButton;
    [SerializeField]
    private UILabel skipLabel;
    [SerializeField]
    private UISprite achievementIcon;
    [SerializeField]
    private UILabel skipButtonCostLabel;
    [SerializeField]
    private UISprite completeIcon;
    [SerializeField]
    private UILabel questType;
    [SerializeField]
    private UILabel questCount;
    [SerializeField]
    private IconHero heroReward;
    [SerializeField]
    private ItemIconAndQuantity itemReward;

    private ClientAchievementData achievementData;
    private TimeSpan timeLeft;
    /// <summary>
    /// Localization tags for the cover label; DisplayTime fills them with the zero-padded parts of
    /// the remaining time.
    /// </summary>
    private const string dailyAchievementCompleteLocTag = "UI_ACHIEVEMENT_DAILY_COMPLETE";
    private const string eventAchievementCompleteLocTag = "UI_ACHIEVEMENT_EVENT_COMPLETE";
    /// <summary>
    /// True only while the cover layout is shown; Update checks it to decide whether to redraw the
    /// cover label every frame.
    /// </summary>
    private bool updateDisplayTimeUntilNextAchievement;

    /// <summary>
    /// These read straight from the stored record, so they are only meaningful after
    /// InitializeWithAchievement has stored one.
    /// </summary>
    public int AchievementId   { get { return this.achievementData.achievementId; } }
    public int StageIndex      { get { return this.achievementData.stageIndex; } }
    public AchievementType AchievementType { get { return this.achievementData.achType; } }
    public int SkipCost        { get { return this.achievementData.stageBypassCost; } }

    private void OnEnable()
    {
        // Blanks the expiry text on enable so the previous value is gone until
        // InitializeWithAchievement writes new text.
        this.timeLeftLabel.text = String.Empty;
    }

    /// <summary>
    /// Removes a UITransition component from the given object if it has one; objects without it are
    /// left as they are.
    /// </summary>
    private void DestroyUITransition(GameObject go)
    {
        var uiTransition = go.GetComponent<UITransition>();
        if (uiTransition != null)
        {
            Destroy(uiTransition);
        }
    }

    public void InitializeWithAchievement(ClientAchievementData achievementData, TimeSpan timeLeft, AchievementPanelState panelState)
    {
        if (achievementData == null) throw new ArgumentNullException("achievementData");

        this.achievementData = achievementData;
        this.timeLeft = timeLeft;
        // Reset before choosing a layout so a slot that last showed the cover stops redrawing it
        // when it gets real data.
        updateDisplayTimeUntilNextAchievement = false;

        // An id of 0 on a daily or event slot means no achievement is available; the cover shows
        // the time until the next one instead.
        if ((this.AchievementId == 0) &&
            ((this.AchievementType == AchievementType.Daily) || (this.AchievementType == AchievementType.Event)))
        {
            NGUITools.SetActive(completedCover, true);
            NGUITools.SetActive(skipButton.gameObject, false);
            NGUITools.SetActive(timeLeftLabel.gameObject, false);
            NGUITools.SetActive(claimRewardButton.gameObject, false);
            NGUITools.SetActive(completeIcon.gameObject, false);
            NGUITools.SetActive(heroReward.gameObject, false);
            NGUITools.SetActive(itemReward.gameObject, false);

            DisplayTime(timeLeft, completedLabel, this.AchievementType == AchievementType.Daily ? dailyAchievementCompleteLocTag : eventAchievementCompleteLocTag);
            updateDisplayTimeUntilNextAchievement = true;
            return;
        }
        else if (this.AchievementId == 0)
        {
            Debug.LogError("achievement ID should not be NULL_ID, but it is -- achievement type = " + this.AchievementType + ", for slot: " + this.name, this);
            NGUITools.SetActive(skipButton.gameObject, false); 
            NGUITools.SetActive(timeLeftLabel.gameObject, false); 
            NGUITools.SetActive(claimRewardButton.gameObject, false); 
            NGUITools.SetActive(completeIcon.gameObject, false);
            NGUITools.SetActive(heroReward.gameObject, false);
            NGUITools.SetActive(itemReward.gameObject, false);
            return;
        }

        NGUITools.SetActive(completedCover, false);

        // Both reward widgets start hidden and at most one is shown: a hero id wins over an item
        // id, and a failed definition lookup leaves both hidden.
        NGUITools.SetActive(heroReward.gameObject, false);
        NGUITools.SetActive(itemReward.gameObject, false);
        if (achievementData.stageRewardHeroId != 0)
        {
            var def = HeroDefinitionController.Instance.FindById(achievementData.stageRewardHeroId);
            if (def != null)
            {
                NGUITools.SetActive(heroReward.gameObject, true);
                heroReward.InitUnowned(def);
            }
            else
            {
                Debug.LogWarning("Failed to find hero with id " + achievementData.stageRewardHeroId + " which is a reward for achievement " + this.AchievementId + " stage " + this.StageIndex);
            }
        }
        else if (achievementData.stageRewardItemId != 0)
        {
            var def = InventoryItemDefinitionController.Instance.FindById(achievementData.stageRewardItemId);
            if (def != null)
            {
                NGUITools.SetActive(itemReward.gameObject, true);
                var spriteName = Util.GetSpriteNameForItemDef(def);
                itemReward.Init(spriteName, achievementData.stageRewardItemQuantity, 35);
            }
            else
            {
                Debug.LogWarning("Failed to find item with id " + achievementData.stageRewardItemId + " which is a reward for achievement " + this.AchievementId + " stage " + this.StageIndex);
            }
        }

        // Type and expiry labels are shown only for daily and event slots, though the expiry
        // label's visibility is set again below from the completion flag.
        this.questType.gameObject.SetActive(this.AchievementType == AchievementType.Daily || this.AchievementType == AchievementType.Event);
        this.timeLeftLabel.gameObject.SetActive(this.AchievementType == AchievementType.Daily || this.AchievementType == AchievementType.Event);

        switch (this.AchievementType)
        {
            case AchievementType.Daily:
                this.questType.text = PriroRex.String("UI_ACHIEVEMENT_TYPE_DAILY");
                this.timeLeftLabel.text = PriroRex.String("UI_EXPIRES_IN", PriroRex.TimeSpanMaxValue(timeLeft));
                break;
            case AchievementType.Event:
                this.questType.text = PriroRex.String("UI_ACHIEVEMENT_TYPE_EVENT");
                this.timeLeftLabel.text = PriroRex.String("UI_EXPIRES_IN", PriroRex.TimeSpanMaxValue(timeLeft));
                break;
            default:
                // leave quest type empty, for now
                break;
        }

        if (achievementData.stageGoalType == AchievementGoalType.StayOnline)
        {
            // The three-argument TimeSpan constructor is hours, minutes, seconds, so
            // stageGoalCondition is read as seconds: 1800 becomes a 30-minute span for the title.
            var minutesStayOnlineTarget = new TimeSpan(0, 0, achievementData.stageGoalCondition);
            this.title.text = PriroRex.String(achievementData.stageDescription, PriroRex.TimeSpanMinutes(minutesStayOnlineTarget));
        }
        else
        {
            // Progress is clamped to the goal, so tracked 12 of goal 10 shows "10" of "10".
            var trackedAmountString = PriroRex.Number(Mathf.Min(achievementData.trackedAmount, achievementData.stageGoalAmount));
            this.title.text = PriroRex.String(achievementData.stageDescription, trackedAmountString, PriroRex.Number(achievementData.stageGoalAmount));
        }

        // Overrides the type-based visibility set above: any incomplete slot, repeat ones
        // included, shows the expiry label, and completed ones hide it.
        bool showTimeLeft = !achievementData.complete;
        // Skipping needs the in-town state, an incomplete stage and a positive bypass cost; a cost
        // of 0 hides the button.
        bool showSkipButton = panelState == AchievementPanelState.InTown && !achievementData.complete && achievementData.stageBypassCost > 0;
        NGUITools.SetActive(this.timeLeftLabel.gameObject, showTimeLeft);

        this.questCount.gameObject.SetActive(this.AchievementType == AchievementType.Event);

        if (this.AchievementType == AchievementType.Event)
        {
            // Stage index is zero-based, so index 2 of 5 stages reads as "3" of "5".
            this.questCount.text = PriroRex.String("UI_RATIO", PriroRex.Number(this.StageIndex + 1), PriroRex.Number(achievementData.numStages));
        }

        NGUITools.SetActive(skipButton.gameObject, showSkipButton);
        NGUITools.SetActive(skipLabel.gameObject, showSkipButton);
        // The cost label and icon are optional in the scene and are null-checked; the other
        // serialized widgets are used unchecked.
        if (skipButtonCostLabel != null)
        {
            skipButtonCostLabel.text = PriroRex.Number(this.SkipCost);
        }
        skipLabel.text = PriroRex.String("UI_ACHIEVEMENT_SKIP");

        if (achievementIcon != null)
        {
            achievementIcon.spriteName = GameController.Instance.UIManager.IconFactory.GetSpriteNameForIconId(achievementData.iconId);

        }

        NGUITools.SetActive(completeIcon.gameObject, achievementData.complete);
        // Claiming needs both a completed stage and the in-town state; elsewhere only the complete
        // icon appears.
        NGUITools.SetActive (claimRewardButton.gameObject, achievementData.complete && panelState == AchievementPanelState.InTown);
    }

    /// <summary>
    /// Negative spans are clamped to zero. With no tag, the raw format applies: daily shows
    /// hours:minutes:seconds (1d 2h 3m 4s shows "02:03:04"), any other type adds days
    /// ("01:02:03:04"). With a tag, zero time switches to the matching no-time text.
    /// </summary>
    private void DisplayTime(TimeSpan timeToDisplay, UILabel labelToUpdate, string locString = "")
    {
        if (timeToDisplay.TotalSeconds <= 0)
        {
            timeToDisplay = new TimeSpan(0);
        }

        string displayText = string.Empty;
        // The default empty tag lands here, giving the plain numeric format with no localization.
        if (locString == string.Empty)
        {
            if (this.AchievementType == AchievementType.Daily)
            {
                displayText = string.Format("{0}:{1}:{2}",
                    timeToDisplay.Hours.ToString("D2"),
                    timeToDisplay.Minutes.ToString("D2"),
                    timeToDisplay.Seconds.ToString("D2")
                    );
            }
            else
            {
                displayText = string.Format("{0}:{1}:{2}:{3}",
                    timeToDisplay.Days.ToString("D2"),
                    timeToDisplay.Hours.ToString("D2"),
                    timeToDisplay.Minutes.ToString("D2"),
                    timeToDisplay.Seconds.ToString("D2")
                    );
            }
        }
        else
        {
            if (this.AchievementType == AchievementType.Daily)
            {
                if (timeToDisplay.TotalSeconds > 0)
                {
                    displayText = PriroRex.String(locString,
                        timeToDisplay.Hours.ToString("D2"),
                        timeToDisplay.Minutes.ToString("D2"),
                        timeToDisplay.Seconds.ToString("D2"));
                }
                else
                {
                    displayText = PriroRex.String("UI_ACHIEVEMENT_DAILY_COMPLETE_NO_TIME");
                }
            }
            else // event timer
            {
                if (timeToDisplay.TotalSeconds > 0)
                {
                    displayText = PriroRex.String(locString,
                        timeToDisplay.Days.ToString("D2"),
                        timeToDisplay.Hours.ToString("D2"),
                        timeToDisplay.Minutes.ToString("D2"),
                        timeToDisplay.Seconds.ToString("D2"));
                }
                else
                {
                    displayText = PriroRex.String("UI_ACHIEVEMENT_EVENT_COMPLETE_NO_TIME");
                }
            }
        }

        labelToUpdate.text = displayText;
    }

    private void Update()
    {
        // Only daily and event slots count down, and a span that is exactly zero is never
        // decremented.
        if ((this.AchievementType != AchievementType.Daily && this.AchievementType != AchievementType.Event) || (timeLeft == TimeSpan.Zero))
            return;

        // Frame time is truncated to whole milliseconds: a deltaTime of 0.0166 s subtracts 16 ms.
        TimeSpan subtractAmount = new TimeSpan(0, 0, 0, 0, (int)(Time.deltaTime * 1000));
        timeLeft = timeLeft.Subtract(subtractAmount);

        if (updateDisplayTimeUntilNextAchievement)
        {
            string loc = this.AchievementType == AchievementType.Daily ? dailyAchievementCompleteLocTag : eventAchievementCompleteLocTag;
            // The flag is already true inside this block, so the cover tag is always the one
            // passed and DisplayTime formats through it.
            DisplayTime(timeLeft, completedLabel, updateDisplayTimeUntilNextAchievement ? loc : string.Empty);
        }
    }
}
