/*
 * Lists a reward bundle's items as icon rows in a table. It shows the points earned and either the
 * next tier threshold or a maximum-tier label. When Continue is pressed it runs an optional
 * callback once.
 */
using UnityEngine;
using Photon.MmoDemo.Common;
using System;

public class DungeonCompleteRewardsPanel : NGPanel
{
    [SerializeField]
    UITable table;

    [SerializeField]
    GameObject iconNameQuantityPrefab;

    [SerializeField]
    UILabel earnedLabel;

    [SerializeField]
    UILabel nextRewardLabel;

    [SerializeField]
    UILabel nextRewardMaxLabel;

    bool isExiting;

    event Action onContinueClicked;

    public void Init(SerializableEventRewardBundle rewardBundle, int nextTierPointThreshold, Action onContinueCallback = null)
    {
        // Replaces any callback from an earlier Init; null is allowed.
        onContinueClicked = onContinueCallback;

        // Clears rows from an earlier Init so rewards don't pile up when the panel is reused.
        Util.DestroyAndDetachAllChildren(table.gameObject);
        earnedLabel.text = PriroRex.String("UI_DUNGEON_COMPLETE_HEADER_INTRO", PriroRex.Number(rewardBundle.PointThreshold));
        nextRewardLabel.text = PriroRex.String("UI_DUNGEON_COMPLETE_NEXT_REWARD_INTRO", PriroRex.Number(nextTierPointThreshold));
        // A next threshold of -1 means there is no higher tier, so the max label shows instead of
        // the next-reward label.
        NGUITools.SetActive(nextRewardLabel.gameObject, nextTierPointThreshold != -1);
        NGUITools.SetActive(nextRewardMaxLabel.gameObject, nextTierPointThreshold == -1);
        
        var rewards = rewardBundle.Rewards;
        for (int i = 0; i < rewards.Count; ++i)
        {
            var reward = rewards[i];

            var item = InventoryItemDefinitionController.Instance.FindById(reward.ItemId);

            // Rewards whose item id has no definition get no row.
            if (item != null)
            {
                GameObject go = NGUITools.AddChild(table.gameObject, iconNameQuantityPrefab);
                var iconNameQuantity = go.GetComponent<IconNameQuantity>();
                iconNameQuantity.PopulateWithInventoryItem(item, reward.Count, true, false);
            }
        }

        table.Reposition();
        // Reset here so Continue works again on a reused panel.
        isExiting = false;
    }
	public void ContinueClicked()
    {
        // Guards against a double tap. The callback is also cleared after it runs, so it runs at
        // most once per Init.
        if (isExiting)
        {
            return;
        }
	    isExiting = true;
	    ClosePanel();
        if (onContinueClicked != null)
            onContinueClicked();
        onContinueClicked = null;
	}
}
