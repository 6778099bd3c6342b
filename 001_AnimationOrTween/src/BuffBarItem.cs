using UnityEngine;
using Photon.MmoDemo.Common;

using System;

/// <summary>
/// Each one of the passive spell buff that would show up on the buff bar
/// </summary>
public class BuffBarItem : MonoBehaviour
{
    [SerializeField] private UISprite icon;
    [SerializeField] private UILabel timeLabel;

    /// <summary>
    /// Fires when the passive spell has finished the duration.  The way to
    /// know which passive spell this represents is to look at the PassiveSpellId
    /// </summary>
    private event Action<BuffBarItem> onFinish;

    private float currentTimeLeft;
    private bool constantTime;

    /// <summary>
    /// This indicates where in the universe does the passive spell come from
    /// </summary>
    public int CasterId { get; private set; }

    /// <summary>
    /// passive Spell Id
    /// </summary>
    public int PassiveSpellId { get; private set; }

    public void Init(int passiveSpellId, int casterId, Action<BuffBarItem> finishCallback = null)
    {
        PassiveSpellId = passiveSpellId;
        CasterId = casterId;
        // Setting onFinish with "=" replaces any earlier callback, so calling Init again leaves
        // only the new owner.
        onFinish = finishCallback;

        // fetch passive spell current definition from the PassiveSpellDefinitionController
        PassiveSpellDefinition passiveDefinition = PassiveSpellDefinitionController.Instance.FindById(PassiveSpellId);

        // Get the NGUI icon from the passive spell definition
        int iconGuidId = passiveDefinition == null ? 0 : passiveDefinition.NGIconGuid;
        // If the definition is missing the item is not constant and has a duration of 0, so it
        // counts nothing and never fires onFinish.
        constantTime = passiveDefinition == null ? false : passiveDefinition.IsConstant;
        // Effect durations are in milliseconds and are rounded up to whole seconds; for example
        // 2500 becomes 3.
        int serverDuration = passiveDefinition == null ? 0 : Mathf.CeilToInt(passiveDefinition.Effects[0].Duration / 1000f);

        icon.spriteName = GameController.Instance.UIManager.IconFactory.GetSpriteNameForIconId(iconGuidId);

        // Initialize the time left for the passive before expiring
        ResetTime(serverDuration);
    }

    // update server time to be displayed on the prefab
    private void Update()
    {
        if (!constantTime && currentTimeLeft > 0F)
        {
            currentTimeLeft -= Time.deltaTime;
            timeLabel.text = PriroRex.Number(Mathf.CeilToInt(currentTimeLeft));

            // This fires once, on the frame the time falls to 0 or below; after that the check
            // above fails, so it never fires again.
            if (currentTimeLeft <= 0F && onFinish != null)
            {   
                // fire the event, let the owner of this object know that the 
                // passive spell is done.
                onFinish.Invoke(this);
            }
        }
    }

    // reset time on the buff bar item, this can happen if the server tells the 
    // client that the passive spell has a different duration than was initially
    // given
    public void ResetTime(float seconds)
    {
        // Constant buffs hide the label and never count down, since Update skips them.
        if (constantTime)
        {
            timeLabel.enabled = false;
            return;
        }

        currentTimeLeft = seconds;
        timeLabel.text = PriroRex.Number(Mathf.CeilToInt(seconds));
        timeLabel.enabled = true;
    }

    public void ItemClicked()
    {
        PassiveSpellDefinition passiveDefinition = PassiveSpellDefinitionController.Instance.FindById(PassiveSpellId);
        if (passiveDefinition != null)
        {
            SkillInfoPopup skillInfoPopup = GameController.Instance.UIManager.PushMenu<SkillInfoPopup>();
            skillInfoPopup.InitializeWithPassiveSpell(passiveDefinition);
        }
    }

}
