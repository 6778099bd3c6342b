/*
 * Drives one ability button: it shows the spell's icon, casts on a short tap, opens a spell info
 * popup on a long press, and animates a cooldown sweep. Init sets the spell and subscribes to
 * server SpellCast events; Start adds the avatar and PlayerDied hooks, and OnDestroy removes them.
 * A SpellCast by the player's own character starts this spell's full cooldown if it is the same
 * spell. Otherwise it starts the global cooldown, but only if that is longer. Update counts the
 * cooldown down and checks whether a held press has lasted long enough for the popup.
 */
using System;
using UnityEngine;

using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;

internal class NGAbilityButton : MonoBehaviour
{
    /// <summary>
    /// Seconds a press must be held before the info popup appears; releasing sooner casts the spell
    /// instead.
    /// </summary>
    private const float delayToShowTooltip = 1f;

    [SerializeField] private UISprite icon;
    [SerializeField] private GameObject button;
    [SerializeField] private UISprite cooldownFilledSprite;
    public Photon.MmoDemo.Common.AbilitySlot Slot;
    [SerializeField] private SimpleCountdownTimer countdownTimer;
    [SerializeField] private UISprite buttonSprite;

    public SpellDefinition SpellDefinition { get; private set; }


    private float cooldownTime;
    private float cooldownMax;
    /// <summary>
    /// The cooldown modifier already applied to cooldownTime. It is kept so that a later change can
    /// rescale by the ratio of new to old.
    /// </summary>
    private float cooldownMultiplier = 1.0f;
    private bool pressed;
    private float pressStartTime;
    private bool tooltipVisible;

    public void Init(SpellDefinition spellDefinition)
    {
        if (spellDefinition == null) throw new ArgumentNullException("spellDefinition");

        SpellDefinition = spellDefinition;

        icon.spriteName = GameController.Instance.UIManager.IconFactory.GetSpriteNameForIconId(spellDefinition.NGIconGuid);
        icon.alpha = 1;
        icon.type = UISprite.Type.Filled;
        icon.fillDirection = UISprite.FillDirection.Radial360;
        icon.fillAmount = 1;
        icon.invert = true;
        icon.MakePixelPerfect();
        // Removing first keeps a single SpellCast handler across repeated Init calls; OnDestroy removes it.
        GameController.Instance.Game.ServerEvents.SpellCast -= OnSpellCast;
        GameController.Instance.Game.ServerEvents.SpellCast += OnSpellCast;
    }

    private void Start()
    {
        GameController.Instance.AddAvatarSetEventWatcher(OnAvatarSet);
        GameController.Instance.Game.ServerEvents.PlayerDied += OnPlayerDied;
    }

    private void OnDestroy()
    {
        GameController.Instance.Game.ServerEvents.PlayerDied -= OnPlayerDied;
        GameController.Instance.Game.ServerEvents.SpellCast -= OnSpellCast;
        GameController.Instance.RemoveAvatarSetEventWatcher(OnAvatarSet);
    }

    private void OnAvatarSet(Photon.MmoDemo.Client.MyItem avatar)
    {
        avatar.CooldownModifier.AddObserver(OnCooldownModifierChanged);
    }

    private void OnPlayerDied()
    {
        pressed = false;
        CancelTooltip();
    }


    private void OnCooldownModifierChanged(Photon.MmoDemo.Client.Item avatar)
    {
        if (cooldownTime > 0)
        {
            // Rescales remaining and elapsed time by new/old modifier. With max 10, 4 left, and
            // the modifier going from 1 to 0.5, the ratio is 0.5 and elapsed is 6. Remaining
            // becomes 2 and max becomes 2 + 3 = 5, so the sweep stays at 40%.
            float ratio = avatar.CooldownModifier.Value/cooldownMultiplier;
            float cooldownCompleteness = (cooldownMax - cooldownTime);
            cooldownTime *= ratio;
            cooldownMax = cooldownTime + cooldownCompleteness*ratio;
            if (countdownTimer != null)
                countdownTimer.SetTimer(cooldownTime);
        }
        cooldownMultiplier = avatar.CooldownModifier.Value;
    }

    private void CastSpell()
    {
        if(SpellDefinition == null)
            return;

        GameController.Instance.PlayerComponent.CastSpell(SpellDefinition);
    }

    public void OnPress()
    {
        pressed = true;
        pressStartTime = Time.time;
    }

    public void OnRelease()
    {
        pressed = false;
        CancelTooltip();
        // Only a release inside the delay casts; a longer hold counts as a request for the popup.
        if (Time.time < (pressStartTime + delayToShowTooltip))
            CastSpell();
    }

    private void OnSpellCast(SpellCastEventArgs eventArgs)
    {
        if (!eventArgs.caster.IsMine)
            return;
        var spell = SpellDefinitionController.Instance.FindById(eventArgs.spellId);
        if (spell == null)
        {
            Debug.LogWarning("received spell cast event with invalid spell id " + eventArgs.spellId, this);
            return;
        }

        if (SpellDefinition == spell)
        {
            // Spell cooldowns are in milliseconds. For example, 6000 ms with a modifier of 0.5
            // gives 3 seconds.
            cooldownTime = spell.Cooldown/1000f*cooldownMultiplier;
            cooldownMax = cooldownTime;
            if (countdownTimer != null)
                countdownTimer.SetTimer(cooldownTime);
        }
        else
        {
            float globalCooldown = (float) GameConstants.GlobalCooldownTimeMs/1000*cooldownMultiplier;
            // In this branch the global cooldown only lengthens a shorter remaining cooldown and
            // never cuts a longer one. The countdown label is not set here.
            if (globalCooldown > cooldownTime)
            {
                cooldownTime = globalCooldown;
                cooldownMax = globalCooldown;
            }
        }
    }

    private void Update()
    {
        UpdateCooldown();
        UpdateTooltipPressState();
    }

    private void UpdateTooltipPressState()
    {
        if (pressed && !tooltipVisible && (Time.time >= (pressStartTime + delayToShowTooltip)))
            ShowTooltip();
    }

    private void ShowTooltip()
    {
        // The flag is set before the spell check, so each press tries to open the popup at most
        // once.
        tooltipVisible = true;

        if(SpellDefinition == null)
            return;

        var popup = GameController.Instance.UIManager.PushMenu<SkillInfoPopup>();
        popup.Initialize(SpellDefinition, SkillInfoPopup.Mode.InGame);
    }

    private void CancelTooltip()
    {
        if (!tooltipVisible)
            return;
        tooltipVisible = false;
        // Dismisses only if the top menu is still a SkillInfoPopup, so any other menu pushed on
        // top is left alone.
        var popup = GameController.Instance.UIManager.PeekMenu() as SkillInfoPopup;
        if (popup != null)
            popup.DismissPopup();
    }

    private void UpdateCooldown()
    {
        if (cooldownTime > 0)
        {
            cooldownTime -= Time.deltaTime;
            // Clamping at zero leaves the overlay empty and the icon full on the last frame. The
            // ratio is remaining over total: 2 of 8 gives a 0.25 overlay and a 0.75 icon.
            cooldownTime = Mathf.Max(0f, cooldownTime);
            var ratio = cooldownTime/cooldownMax;
            cooldownFilledSprite.fillAmount = ratio;
            icon.fillAmount = 1f - ratio;
        }
    }

    public void SetButtonActive(bool enable)
    {
        if (button != null)
        {
            // Without a UIButton on the referenced object, enabling or disabling does nothing.
            var uiButton = button.GetComponent<UIButton>();
            if (uiButton != null)
            {
                uiButton.isEnabled = enable;
            }

        }
    }

    public void SetButtonColor(Color col)
    {
        if (buttonSprite == null)
            return;
        buttonSprite.color = col;
    }
}
