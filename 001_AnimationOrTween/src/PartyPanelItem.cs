/*
 * Shows one party row with name, affinity and class icons, a health bar, and danger effects driven
 * every frame by the health fraction. SetPartyMember must run before SetHealth, because SetHealth
 * writes into the cached copy. Health updates received while hidden are only stored, and becoming
 * visible replays the cached copy through SetPartyMember.
 */
using Photon.MmoDemo.Common;
using UnityEngine;

[AddComponentMenu("Panels/Party Panel Item")]
public class PartyPanelItem : NGPanel
{
    [SerializeField]
    private GameObject NameObject;
    [SerializeField]
    private UILabel NameLabel;
    [SerializeField]
    private UISlider HealthBar;
    [SerializeField]
    private DangerModulator DangerMod;
    [SerializeField]
    private UISprite affinitySprite;
    [SerializeField]
    private UISprite classSprite;

    private PartyMember cached;
    /// <summary>
    /// Fraction of max health, 1 until set; the danger modulator reads it every frame.
    /// </summary>
    private float healthPercentage = 1.0f;

    private void UpdateFromCached()
    {
        if (cached == null)
        {
            return;
        }

        SetPartyMember(cached);
    }

    protected override void OnVisibilityChanged()
    {
        base.OnVisibilityChanged();
        if (Visible)
        {
            UpdateFromCached();
        }
    }

    public void SetPartyMember(PartyMember partyMember)
    {
        // A fresh copy of the member is kept rather than the caller's object; SetHealth below
        // fills in its health.
        cached = new PartyMember();
        cached.Name = partyMember.Name;
        cached.Affinity = partyMember.Affinity;
        cached.Class = partyMember.Class;

        if (affinitySprite != null)
        {
            affinitySprite.spriteName = ClientConstants.GetSpriteNameForAffinity(partyMember.Affinity);
        }
        else
        {
            Debug.LogError("affinity sprite not set!", this);
        }

        if (classSprite != null)
        {
            classSprite.spriteName = ClientConstants.GetSpriteNameForClass(partyMember.Class);
        }
        else
        {
            Debug.LogError("class sprite not set!", this);
        }

        NameLabel.text = partyMember.Name;
        SetHealth(partyMember.Health, partyMember.MaxHealth);
    }

    void Update()
    {
        if (DangerMod != null)
        {
            DangerMod.ModulateScale(NameObject, healthPercentage, 0.25f);
            DangerMod.ModulateColor(NameLabel, healthPercentage, 0.25f);
            DangerMod.ModulatePunchScale(gameObject);
        }
    }

    public void SetHealth(int health, int maxHealth)
    {
        // cache it in case we aren't visible yet and get a hp update
        cached.Health = health;
        cached.MaxHealth = maxHealth;

        // While hidden, only the cache changes; OnVisibilityChanged applies it later.
        if (!Visible)
        {
            return;
        }

        // For example, 30 of 120 gives 0.25, which drives both the danger effects and the bar.
        healthPercentage = (float)health / (float)maxHealth;
        if (this.HealthBar != null)
        {
            this.HealthBar.value = (float)health / (float)maxHealth;
        }
    }
}
