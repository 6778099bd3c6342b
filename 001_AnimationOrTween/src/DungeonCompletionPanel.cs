/*
 * Runs the end-of-dungeon results screen. It hides the HUD, stages poppers and tickers for event
 * points and rank on growing delays, then animates a progress slider through each reward tier in
 * the result. SetDungeonEndData starts everything. The slider segments run as a chain in which
 * each finish callback starts the next, and after the last one the combined rewards open in
 * DungeonCompleteRewardsPanel. The exit button works in stages: it first skips running animations,
 * then shows skipped combined rewards, then fades the panel and routes to name selection, a
 * difficulty panel or town.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;
using System.Linq;
using Photon.MmoDemo.Common;
using Photon.MmoDemo.Client;

[AddComponentMenu("Panels/Dungeon Completion Panel")]
public class DungeonCompletionPanel : NGPanel {
    [SerializeField] LabelPopper popperEventEnded;
    [SerializeField] LabelTicker tickerEventPointsNew;
    [SerializeField] LabelTicker tickerEventPointsTotal;
    [SerializeField] LabelTicker tickerEventRank;
    [SerializeField] LabelPopper popperEventRankDiff;

    [SerializeField] UILabel eventRankDiffLabel;

    [SerializeField] ProgressTrackerSlider eventPointsSlider;
    [SerializeField] UILabel eventPointsPrevTier;
    [SerializeField] UILabel eventPointsNextTier;

    [SerializeField] float sliderDuration = 1.0f;
    [SerializeField] float tickerDuration;
    [SerializeField] float popperDuration;
    [SerializeField] float tickerDelay;
    [SerializeField] float sectionDelay;
    [SerializeField] AudioClip[] completeDungeonFx;

    /// <summary>
    /// Server result kept for the animation and reward steps that run after SetDungeonEndData
    /// returns.
    /// </summary>
    private WorldGoalsCompleteData serverData;
    bool isExiting;
    /// <summary>
    /// needToShowCombinedRewards is set when the slider was skipped, so the exit path must show the
    /// rewards the chain would have shown. showedRewards stops that from happening twice.
    /// </summary>
    bool needToShowCombinedRewards;
    bool showedRewards;
    /// <summary>
    /// Holds one entry per reward bundle, in ascending threshold order. animationDataIndex points
    /// at the running segment and is -1 when none is set up.
    /// </summary>
    List<DungeonCompletionAnimationData> animationData = new List<DungeonCompletionAnimationData>();

    /// <summary>
    /// Lower limit on each segment's duration so many tiers don't shrink the steps below this.
    /// </summary>
    const float minAnimationDuration = 0.15f;
    float animationDuration;
    int animationDataIndex;

    public void SetDungeonEndData(WorldGoalsCompleteData data)
    {
        this.serverData = data;
        NGUIManager.SetActive(GameController.Instance.UIManager.HUD.gameObject, false);
        NGUITools.SetActive(popperEventRankDiff.gameObject, false);
        MusicController.Instance.PlayMusicTrackNamed(null);

        isExiting = false;

        // delay grows so each element starts after the one before. With tickerDelay 0.5,
        // sectionDelay 1, points awarded and a rank, the popper starts at 0, the point tickers at
        // 0.5, the rank ticker at 1.5 and the slider at 2.5. With no points the popper starts at
        // 0.5 and the tickers at 1.0.
        float delay = 0;
        bool noEventPoints = (data.baseEventPointsAwarded == 0);
        string popperEventAnswerText = string.Empty;
        if (noEventPoints)
        {
            delay += tickerDelay;
            popperEventAnswerText = "UI_EVENT_ENDED";
        }

        popperEventEnded.Init(PriroRex.String(popperEventAnswerText), delay, popperDuration);

        delay += tickerDelay;
        tickerEventPointsNew.Init(0, data.baseEventPointsAwarded, 0, true, delay, tickerDuration);
        tickerEventPointsTotal.Init(data.playerPreviousEventPointsTotal, data.playerEventPointsTotal, 0, true, delay, tickerDuration);
        delay += tickerDelay;
        // A starting rank of 0 or less falls back to the ending rank. That makes the difference 0,
        // so '-' shows below.
        var ogRank = data.startingEventRank > 0 ? data.startingEventRank : data.endingEventRank;
        // The rank ticker only runs when there is an ending rank and points were awarded;
        // otherwise the rank shows '-' at once.
        if (data.endingEventRank > 0 && !noEventPoints)
        {
            delay += tickerDelay;
            tickerEventRank.Init(ogRank, serverData.endingEventRank, 0, true, delay, tickerDuration);
            var rankDiff = Mathf.Abs(ogRank - data.endingEventRank);
            if (rankDiff > 0)
            {
                string upDownArrow = Util.GenerateUpDownArrow(data.endingEventRank, ogRank);
                string rankDifferenceMessage = upDownArrow + PriroRex.Number(rankDiff);
                popperEventRankDiff.Init(rankDifferenceMessage, delay, popperDuration);
            }
            else
            {
                // The near-zero duration makes the '-' appear almost at once.
                popperEventRankDiff.Init("-", delay, 0.001f);
            }
        }
        else
        {
            tickerEventRank.Text = "-";
        }

        delay += sectionDelay;
        InitializeEventPointsAnimation(delay);

        // Picks one of the configured clips at random.
        AudioClip clip = Util.RandomElement(completeDungeonFx);
        AudioController.PlaySfxClip(clip, picker: null, position: transform.position, oddsOfPitchUp: 1.0f, onlyIfNotPlaying: false);
    }

    void InitializeEventPointsAnimation(float delay)
    {
        animationData.Clear();
        animationDataIndex = -1;

        // With no reward bundles there is nothing to animate. The slider is shown full and only
        // the previous tier number stays visible.
        if (serverData.receivedRewardBundles.Count == 0)
        {
            eventPointsPrevTier.text = PriroRex.Number(serverData.previousEventRewardsTier);
            NGUITools.SetActive(eventPointsNextTier.gameObject, false);

            eventPointsSlider.Set(0, 100, 100);
            return;
        }

        // Sorting by threshold makes each segment run from the previous tier to the next. Example:
        // previous tier 100, previous total 120, new total 350, bundles 500 and 300 in that order.
        // They become 300 then 500. Segment one is start 100, current 120, goal 300, end 300.
        // Segment two is start 300, current 0, goal 350, end 500.
        List<SerializableEventRewardBundle> bundles = serverData.receivedRewardBundles.OrderBy(x => x.PointThreshold).ToList();
        var prevThreshold = serverData.previousEventRewardsTier;
        for (int i = 0; i < bundles.Count; i++)
        {
            var bundle = bundles[i];
            // Only the first segment begins from the player's earlier total; later segments pass 0
            // as their current value.
            var start = i == 0 ? serverData.playerPreviousEventPointsTotal : 0;
            // The goal is the smaller of the threshold and the new total, so the bar stops where
            // the player's points end.
            var goal = bundle.PointThreshold < serverData.playerEventPointsTotal ? bundle.PointThreshold : serverData.playerEventPointsTotal;
            var end = bundle.PointThreshold;

            var data = new DungeonCompletionAnimationData
            {
                startValue = prevThreshold,
                currValue = start,
                goalValue = goal,
                endValue = end,
                rewardBundle = bundle
            };

            animationData.Add(data);

            prevThreshold = bundle.PointThreshold;
        }

        animationDataIndex = 0;
        // The segments share the total slider time. sliderDuration 1 over 2 segments gives 0.5 s
        // each, while 10 segments would give 0.1 s, raised to 0.15.
        animationDuration = Mathf.Max(minAnimationDuration, sliderDuration / (animationData.Count));
        StartSliderAnimation(delay);
    }

    void ShowRewardsPanel(SerializableEventRewardBundle bundle, int nextTier, Action continueCallback)
    {
        var popup = GameController.Instance.UIManager.PushMenu<DungeonCompleteRewardsPanel>(false);
        popup.Init(bundle, nextTier, continueCallback);
    }

    /// <summary>
    /// Returns true when a rewards popup was pushed. That popup's continue callback marks the
    /// rewards shown and calls OnExitButtonClicked again, which then fades. With nothing to show,
    /// it clears the segment list and the pending flag.
    /// </summary>
    bool ShowCombinedRewards()
    {
        if (animationData.Count > 0)
        {
            var data = animationData[animationData.Count - 1];
            var combinedBundle = CombineBundles();
            if (combinedBundle != null && combinedBundle.Rewards.Count > 0)
            {
                // -1 tells the rewards panel there is no higher tier, because the total reached
                // the last threshold.
                var nextTier = (serverData.playerEventPointsTotal >= data.rewardBundle.PointThreshold) ? -1 : data.rewardBundle.PointThreshold;
                ShowRewardsPanel(combinedBundle, nextTier, () =>
                {
                    showedRewards = true;
                    OnExitButtonClicked();
                });
                return true;
            }
            animationData.Clear();
        }

        needToShowCombinedRewards = false;
        return false;
    }

    /// <summary>
    /// Merges the items of every bundle whose threshold the new total reached, adding up quantities
    /// per item id. Example: 2 of item 5 at 300 and 1 of item 5 at 500, with a total of 600, give
    /// one entry of 3. Item ids with no definition are logged and left out. Returns null only when
    /// there are no segments.
    /// </summary>
    SerializableEventRewardBundle CombineBundles()
    {
        if (animationData.Count == 0)
        {
            return null;
        }

        var tierBundle = new EventTierRewardBundle();

        for (int i = 0; i < animationData.Count; i++)
        {
            var bundle = animationData[i];
            var serializableRewardBundle = bundle.rewardBundle;
            // Bundles above the new total were not reached and add nothing.
            if (serializableRewardBundle.PointThreshold > serverData.playerEventPointsTotal)
            {
                continue;
            }

            // Because the list is ascending, the threshold left here is the highest one reached.
            tierBundle.EventPointThreshold = serializableRewardBundle.PointThreshold;
            var rewards = serializableRewardBundle.Rewards;
            for (int j = 0; j < rewards.Count; j++)
            {
                var reward = rewards[j];
                var definition = InventoryItemDefinitionController.Instance.FindById(reward.ItemId);
                if (definition == null)
                {
                    Debug.LogError("Could not find item id : " + reward.ItemId + " for event rewards threshold " + serializableRewardBundle.PointThreshold);
                    continue;
                }

                var rewardItem = tierBundle.RewardItems.Find(x => x.ItemId == reward.ItemId);
                if (rewardItem != null)
                {
                    rewardItem.Quantity += reward.Count;
                }
                else
                {
                    tierBundle.RewardItems.Add(new EventRewardItem
                    {
                        ItemId = reward.ItemId,
                        Quantity = reward.Count
                    });
                }
            }
        }

        return new SerializableEventRewardBundle(tierBundle);
    }

    void StartSliderAnimation(float delay = 0.0f)
    {
        // Does nothing when no segment is set up or the index has passed the end of the list,
        // which ends the chain.
        if (animationDataIndex == -1 ||
            animationData.Count == 0 ||
            animationDataIndex >= animationData.Count)
        {
            return;
        }

        var data = animationData[animationDataIndex];
        // EventPointsSliderAnimationFinished is the completion callback, which moves the chain to
        // the next segment.
        eventPointsSlider.Animate(data.startValue, data.endValue, data.goalValue, data.currValue, delay, animationDuration, EventPointsSliderAnimationFinished);
        eventPointsPrevTier.text = PriroRex.Number(data.startValue);
        eventPointsNextTier.text = PriroRex.Number(data.endValue);
    }

    void EventPointsSliderAnimationFinished()
    {
        // After the last segment the combined rewards open with no callback, so the player still
        // leaves through the exit button. An empty combination shows no popup.
        if (animationDataIndex + 1 == animationData.Count)
        {
            var lastData = animationData[animationData.Count - 1];
            var nextTier = (serverData.playerEventPointsTotal >= lastData.rewardBundle.PointThreshold) ? -1 : lastData.rewardBundle.PointThreshold;
            var combinedBundle = CombineBundles();

            if (combinedBundle.Rewards.Count == 0)
                return;

            ShowRewardsPanel(combinedBundle, nextTier, null);
        }
        else
        {
            ContinueNextSliderAnimation();
        }
    }

    public void ContinueNextSliderAnimation()
    {
        animationDataIndex++;
        StartSliderAnimation();
    }

    void EventPointsSliderFinishNow()
    {
        // Skipping sets the slider to the final segment and flags the combined rewards so the exit
        // path shows them.
        needToShowCombinedRewards = true;
        eventPointsSlider.FinishNow();

        if (animationData.Count > 0)
        {
            var data = animationData[animationData.Count - 1];
            eventPointsSlider.Set(data.startValue, data.endValue, data.goalValue);
            eventPointsPrevTier.text = PriroRex.Number(data.startValue);
            eventPointsNextTier.text = PriroRex.Number(data.endValue);
        }
    }

    public void OnExitButtonClicked()
    {
        // Each press does one stage. While animations run, a press only skips them. A later press
        // shows pending combined rewards, and the next one fades and leaves. isExiting keeps the
        // fade from starting twice.
        if (isExiting)
        {
            return;
        }

        if (!PoppersAndTickersFinished())
        {
            FinishPoppersAndTickersNow();
            return;
        }
        if (needToShowCombinedRewards && !showedRewards)
        {
            var showed = ShowCombinedRewards();
            if (showed)
            {
                return;
            }
            // If nothing could be shown, it is marked shown so it isn't tried again.
            showedRewards = true;
        }
        isExiting = true;
        StartPanelFade();
    }

    void OnEnable()
    {
        // The HUD is hidden every time the panel is enabled, not only in SetDungeonEndData.
        GameController.Instance.UIManager.HUD.Visible = false;
    }

    /// <summary>
    /// Runs after the fade. The tutorial dungeon opens name selection, which returns to town on
    /// close. If a difficulty block was completed in this world, DifficultyCompletionPanel opens,
    /// and its OK also returns to town. Otherwise the player returns to town directly.
    /// </summary>
    void FadeFinished()
    {
        GameController.Instance.StopRecording();
        if (GameController.Instance.Game.IsTutorialDungeon)
        {
            Analytics.LogTutorial(TutorialAnalyticSteps.DefeatedBoss);
            var selectNamePanel = GameController.Instance.UIManager.PushMenu<SelectNamePanel>(true);
            selectNamePanel.SetCloseCallback(ReturnToTown);
        }
        else if (GameController.Instance.DifficultyBlockCompletedInThisWorld != null)
        {
            GameController.Instance.UIManager.PushMenu<DifficultyCompletionPanel>(true).Init(GameController.Instance.DifficultyBlockCompletedInThisWorld.GetValueOrDefault());
        }
        else
        {
            ReturnToTown();
        }
    }

    /// <summary>
    /// Lowers the UIPanel's alpha in a straight line from 1 over fadeTime seconds, one step per
    /// frame, then deactivates the object and calls the callback. For example, 0.35 s at 60 frames
    /// per second takes about 21 frames. Without a UIPanel the callback runs at once and the object
    /// stays active.
    /// </summary>
    IEnumerator FadePanel(float fadeTime, Action fadeFinishedCallback)
    {
        UIPanel panel = gameObject.GetComponent<UIPanel>();
        if (panel == null)
        {
            if (fadeFinishedCallback != null)
            {
                fadeFinishedCallback();
            }
            yield break;
        }

        float acc = 0;
        while (panel.alpha > 0)
        {
            acc += Time.deltaTime;
            float t = acc / fadeTime;
            panel.alpha = 1.0f - t;
            if (panel.alpha <= 0)
            {
                panel.alpha = 0;
                break;
            }
            yield return new WaitForEndOfFrame();
        }
        gameObject.SetActive(false);

        if (fadeFinishedCallback != null)
        {
            fadeFinishedCallback();
        }
    }

    void FinishPoppersAndTickersNow()
    {
        popperEventEnded.FinishNow();
        popperEventRankDiff.FinishNow();
        EventPointsSliderFinishNow();
        tickerEventPointsNew.FinishNow();
        tickerEventPointsTotal.FinishNow();
        tickerEventRank.FinishNow();
    }

    /// <summary>
    /// Checks the event-ended popper, the three tickers and the slider.
    /// </summary>
    bool PoppersAndTickersFinished()
    {
        if (popperEventEnded.InProgress)
            return false;
        if (tickerEventPointsNew.InProgress)
            return false;
        if (tickerEventPointsTotal.InProgress)
            return false;
        if (tickerEventRank.InProgress)
            return false;
        if (eventPointsSlider.IsAnimating)
            return false;
        return true;
    }

    void StartPanelFade()
    {
        StartCoroutine(FadePanel(0.35f, FadeFinished));  
    }

    /// <summary>
    /// Static so other panels in this code can use it as their close step. It leaves the dungeon
    /// and switches the music to the castle theme.
    /// </summary>
    public static void ReturnToTown()
    {
        Operations.ExitDungeon();
        MusicController.Instance.PlayMusicTrackNamed("Castle_Theme");
    }
}
