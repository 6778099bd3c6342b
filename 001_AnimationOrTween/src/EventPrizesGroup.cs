/*
 * Shows one prize group: a header that is either an event-point threshold or a leaderboard rank
 * range, then icons for each rewarded hero and item. Init fills the group and records the bundle.
 * For tier bundles, the threshold's size relative to the divisor decides the title's font size,
 * which Update applies once on the frame after Init. The highlight flag turns on a highlight
 * background and, for tier bundles, a completed overlay.
 */
using UnityEngine;
using Photon.MmoDemo.Common;
using System.Collections.Generic;

public class EventPrizesGroup : MonoBehaviour 
{
    [SerializeField] UILabel leaderboardTitle;
    [SerializeField] UIGrid itemList;
    [SerializeField] GameObject itemPrefab;
    [SerializeField] GameObject heroPrefab;

    [SerializeField] UIWidget background;
    [SerializeField] UIWidget highlightBackground;

    [SerializeField] UILabel eventPointTitle;
    [SerializeField] UISprite eventPointIcon;

    [SerializeField] GameObject completeOverlay;

    /// <summary>
    /// The bundle last passed to Init, kept for callers.
    /// </summary>
    public EventRewardBundle CachedRewardBundle { get; private set; }

    bool canResize;
    /// <summary>
    /// Integer division decides the font: with 10000, a threshold of 25000 gives 2 and font 24,
    /// while 5000 gives 0 and font 36.
    /// </summary>
    [SerializeField] int divisor = 10000;
    /// <summary>
    /// false means a font size is waiting for Update to apply it.
    /// </summary>
    bool initAnchor = true;
    public UIWidget Background 
    {
        get
        {
            return background;
        }
    }

    /// <summary>
    /// Reads false and ignores writes when no highlight widget is assigned.
    /// </summary>
    bool HighlightBackground
    {
        get
        {
            return (highlightBackground != null) ? highlightBackground.gameObject.activeInHierarchy : false;
        }
        set
        {
            if (highlightBackground != null)
            {
                NGUITools.SetActive(highlightBackground.gameObject, value);
            }
        }
    }
    // Use this for initialization
    public void Awake()
    {
        HighlightBackground = false;
        NGUITools.SetActive(completeOverlay, false);
    }

    public void Highlight(bool highlight)
    {
        HighlightBackground = highlight;
    }

    public void Init(EventRewardBundle bundle, bool highlight)
    {
        CachedRewardBundle = bundle;
        Highlight(highlight);

        // Tier bundles show the point icon and title; every other bundle shows the leaderboard
        // title.
        bool isTierBundle = bundle is EventTierRewardBundle;
        if(eventPointIcon != null)
            NGUITools.SetActive(eventPointIcon.gameObject, isTierBundle);
        if(eventPointTitle != null)
            NGUITools.SetActive(eventPointTitle.gameObject, isTierBundle);
        if(leaderboardTitle != null)
            NGUITools.SetActive(leaderboardTitle.gameObject, !isTierBundle);
        
        if(bundle is EventTierRewardBundle)
        {
            var tierBundle = bundle as EventTierRewardBundle;
            // A threshold of 0 leaves the title text and canResize as they were.
            if(tierBundle.EventPointThreshold != 0)
            {
                eventPointTitle.text = PriroRex.Number(tierBundle.EventPointThreshold);
                canResize = tierBundle.EventPointThreshold / divisor >=  1;
            }
            NGUITools.SetActive(completeOverlay, highlight);
        }
        else
        {
            var lbBundle = bundle as EventLeaderboardRewardBundle;
            // A best-to-worst range is formatted only when the two ranks differ; a single rank
            // shows just its number.
            if (lbBundle.LeaderboardRankBest != lbBundle.LeaderboardRankWorst)
            {
                leaderboardTitle.text = PriroRex.String("UI_LEADERBOARDRANKS_SHORT", PriroRex.Number(lbBundle.LeaderboardRankBest), PriroRex.Number(lbBundle.LeaderboardRankWorst));
            }
            else
            {
                leaderboardTitle.text = PriroRex.Number(lbBundle.LeaderboardRankBest);
            }
        }

        // Counts how often each valid hero id appears, so repeats become one icon with a quantity.
        // For example, ids 7, 7, 9 give two icons: 7 with 2 and 9 with 1. Ids with no definition
        // are logged and left out.
        var heroRewards = new Dictionary<int, int>();
        foreach (var heroId in bundle.RewardHeroes)
        {
            var hero = HeroDefinitionController.Instance.FindById(heroId);

            if (hero == null)
            {
                Debug.LogError("Leaderboard reward has invalid hero for id " + heroId);
                continue;
            }

            var quantity = heroRewards.GetValueOrDefault(heroId);
            quantity++;
            heroRewards[heroId] = quantity;
        }

        foreach (var pair in heroRewards)
        {
            var heroId = pair.Key;
            var hero = HeroDefinitionController.Instance.FindById(heroId);
            if (hero != null)
            {
                GameObject heroReward = NGUITools.AddChild(itemList.gameObject, heroPrefab);
                var iconHero = heroReward.GetComponent<IconHeroAndQuantity>();
                if (iconHero != null)
                {
                    iconHero.Populate(hero, pair.Value);
                }
            }
        }

        // Items with no definition get no icon. Each remaining entry gets its own icon, with no
        // merging of repeated ids.
        foreach (var reward in bundle.RewardItems)
        {
            var itemId = reward.ItemId;
            var itemDef = InventoryItemDefinitionController.Instance.FindById(itemId);
            if (itemDef != null)
            {
                GameObject rewardItem = NGUITools.AddChild(itemList.gameObject, itemPrefab);
                var iconAndQuantity = rewardItem.GetComponent<IconAndQuantity>();
                if (iconAndQuantity != null)
                    iconAndQuantity.PopulateWithInventoryItem(itemDef, reward.Quantity);
            }
        }

        // Tells Update to apply the font size on the next frame.
        initAnchor = false;
    }

    void Update()
    {
        // Runs the font change once per Init, then sets the flag back so later frames do nothing.
        if(!initAnchor)
        {
            initAnchor = true;
            eventPointTitle.fontSize = canResize ? 24 : 36;
        }
    }
}
