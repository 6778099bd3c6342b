/*
 * Holds one event map node, with its reward, difficulty, ids, block type, affinity and strength,
 * and shows its state through a sprite icon shared with its button. Init resets the node and
 * stores the click callback, UpdateNode loads a block definition and shows the locked icon, and
 * UpdateState swaps the icon for a new state. Boss blocks use a separate icon scale, and AddScale
 * pulses the icon with a ping-pong tween.
 */
using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;
using System;
using UnityEngine;

public class MapNode : MonoBehaviour
{
    [SerializeField]
    private Transform iconRoot;
    [SerializeField]
    private UISprite icon;
    [SerializeField]
    private UIButton button;
    [SerializeField]
    private UIEventListener eventListener;
    [SerializeField]
    private UILabel guildMemberCountLabel;

    private Action<MapNode> onClickedCallback;
    public int eventPointReward
    {
        get;
        private set;
    }

    public EventDifficulty difficulty
    {
        get;
        private set;
    }

    public int blockId
    {
        get;
        private set;
    }

    public UIButton iconButton
    {
        get
        {
            return button;
        }
    }

    public int progressId
    {
        get;
        private set;
    }

    public int stageId
    {
        get;
        private set;
    }

    public MapLine line
    {
        get;
        set;
    }

    public ClientConstants.EventNodeState state
    {
        get;
        private set;
    }

    public EventBlockType blockType
    {
        get;
        private set;
    }

    public Affinity affinity
    {
        get;
        private set;
    }

    public int strength
    {
        get;
        private set;
    }

    [SerializeField]
    private Vector3 defaultScale = Vector3.one;
    [SerializeField]
    private Vector3 bossScale = Vector3.one;

    /// <summary>
    /// Clears the line, reward and ids and hides the guild count label, so a reused node carries no
    /// earlier data.
    /// </summary>
    public void Init(Action<MapNode> onClickedCallback)
    {
        line = null;
        eventPointReward = 0;
        progressId = 0;
        stageId = 0;
        this.onClickedCallback = onClickedCallback;
        if (guildMemberCountLabel != null)
        {
            guildMemberCountLabel.text = PriroRex.String("UI_EMPTY_PRESENCE_COUNT");
            NGUITools.SetActive(guildMemberCountLabel.gameObject, false);
        }
        iconRoot.localScale = defaultScale;
    }

    public void UpdateNode(EventBlockDefinition eventBlockDefinition, int progressId, int stageId)
    {
        eventPointReward = eventBlockDefinition.EventPointReward;
        difficulty = eventBlockDefinition.BlockDifficulty;
        blockId = eventBlockDefinition.BlockId;
        this.progressId = progressId;
        this.stageId = stageId;
        line = line;
        strength = eventBlockDefinition.ExpectedDeckPower;
        blockType = eventBlockDefinition.BlockType;
        affinity = eventBlockDefinition.BlockAffinity;

        // A freshly loaded node always shows the locked icon until UpdateState sets a real state.
        string iconName = ClientConstants.GetIconForEventBlockType(blockType, ClientConstants.EventNodeState.Locked);
        if (icon != null)
        {
            icon.spriteName = iconName;
            button.normalSprite = iconName;
            button.disabledSprite = iconName;
        }
        // Boss blocks use bossScale and every other block type uses defaultScale.
        iconRoot.localScale = (blockType == EventBlockType.Boss) ? bossScale : defaultScale;
    }

    public void UpdateState(ClientConstants.EventNodeState state)
    {
        this.state = state;

        string iconName = ClientConstants.GetIconForEventBlockType(blockType, state);
        if (icon != null)
        {
            icon.spriteName = iconName;
            button.normalSprite = iconName;
            button.disabledSprite = iconName;
        }
    }

    /// <summary>
    /// The label is hidden and its text emptied when the count is zero.
    /// </summary>
    public void UpdateGuildMemberCountLabel(int count)
    {
        NGUITools.SetActive(guildMemberCountLabel.gameObject, count > 0);
        guildMemberCountLabel.text = count == 0 ? string.Empty : PriroRex.NumberMax(count, 99);
    }

    /// <summary>
    /// Clicks do nothing until Init has stored a callback.
    /// </summary>
    public void OnNodeClicked()
    {
        if (onClickedCallback != null)
        {
            onClickedCallback(this);
        }
    }

    /// <summary>
    /// Reuses or adds a TweenScale on the icon root and ping-pongs it from its current scale to
    /// 1.25 times its base scale. For example, a default scale of (1,1,1) tweens to
    /// (1.25,1.25,1.25). The start is taken from the current scale, so calling it mid-tween starts
    /// from the tweened size.
    /// </summary>
    public void AddScale()
    {
        TweenScale scaleComponent = iconRoot.GetComponent<TweenScale>();

        if (scaleComponent == null)
        {
            scaleComponent = iconRoot.gameObject.AddComponent<TweenScale>();
        }

        scaleComponent.enabled = true;
        scaleComponent.SetStartToCurrentValue();

        Vector3 largestScale = blockType == EventBlockType.Boss ? bossScale : defaultScale;
        scaleComponent.to = largestScale * 1.25f;
        scaleComponent.style = UITweener.Style.PingPong;
        scaleComponent.PlayForward();
    }
}
