using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Photon.MmoDemo.Common;
using Photon.MmoDemo.Client;

/// <summary>
/// Maps ability slots to buttons and shows the avatar's active ability in each.
/// </summary>
public class AbilityBar : MonoBehaviour
{
    [SerializeField]
    private List<NGAbilityButton> abilityButtons;
    private Dictionary<AbilitySlot, NGAbilityButton> abilityButtonLookup;
    private Dictionary<AbilitySlot, int> activeAbilitiesCache;

    private void Start()
    {
        // Nothing else builds the lookup or adds the watcher that OnDestroy removes. The A to D names are the
        // same slots, so each value is mapped once.
        abilityButtonLookup = new Dictionary<AbilitySlot, NGAbilityButton>();
        foreach (AbilitySlot slot in Enum.GetValues(typeof(AbilitySlot)).Cast<AbilitySlot>().Distinct())
        {
            MapButtonToSlot(slot);
        }
        GameController.Instance.AddAvatarSetEventWatcher(OnAvatarSet);
    }

    private void OnDestroy()
    {
        GameController.Instance.RemoveAvatarSetEventWatcher(OnAvatarSet);
    }

    void OnAvatarSet(MyItem avatar)
    {
        avatar.ActiveAbilities.AddObserver(OnActiveAbilitiesChanged);
    }

    void MapButtonToSlot(AbilitySlot slot)
    {
        NGAbilityButton buttonToMap = abilityButtons.FirstOrDefault(x => x.Slot == slot);

        if (buttonToMap == null)
        {
            Debug.LogWarning("Could not find appropriate Ability Button for slot: " + slot);
        }
        else
        {
            // Adding the same slot twice throws, so each slot may be mapped only once.
            abilityButtonLookup.Add(slot, buttonToMap);
        }
    }

    private void SetupButtons()
    {
        if (this.activeAbilitiesCache == null)
        {
            // This is because sometimes this function is called before the data has arrived from the server
            // for the hero selection screen.
            return;
        }
        foreach(AbilitySlot slot in abilityButtonLookup.Keys)
        {
            // All that needs to happen is the buttons set to the correct active ability for this character
            if (activeAbilitiesCache.ContainsKey(slot))
            {
                int id = activeAbilitiesCache[slot];
                // Zero in a slot means empty, so its button is hidden.
                if (id == 0) // not an ability
                {
                    DisableAbilityButton(slot);
                    continue;
                }
                SpellDefinition spellDef = SpellDefinitionController.Instance.FindById(id);
                if (spellDef == null)
                {
                    Debug.LogWarning("couldn't find spell definition with id " + id, this);
                    DisableAbilityButton(slot);
                    continue;
                }
                // Shown again because an earlier update may have hidden it.
                NGUIManager.SetActive(abilityButtonLookup[slot].gameObject, true, false); // in case we already disabled it
                abilityButtonLookup[slot].Init(spellDef);
            }
            else
            {
                DisableAbilityButton(slot);
            }
        }
    }

    void DisableAbilityButton(AbilitySlot slot)
    {
        NGUIManager.SetActive(abilityButtonLookup[slot].gameObject, false, false);
    }

    private void OnActiveAbilitiesChanged(Item avatar)
    {
        // Each change replaces the whole cache and rebuilds every button.
        this.activeAbilitiesCache = avatar.ActiveAbilities.Value;
        SetupButtons();
    }

    /// <summary>
    /// Sets all filled ability slots to active or inactive
    /// - to be used in potion crafting to switch on/off ability activation
    /// optionally pass in a spell to exempt from toggling
    /// </summary>
    /// <param name="enable">If set to <c>true</c> enable.</param>
    /// <param name="spellException">Spell exception.</param>
    public void SetButtonSlotsActive(bool enable, SpellDefinition spellException = null)
    {
        // Only slots in the cache are changed; a slot with no button in the lookup throws.
        foreach (KeyValuePair<AbilitySlot, int> kvp in this.activeAbilitiesCache)
        {
            // Every slot holding the exempt spell's id is skipped.
            if (spellException != null && kvp.Value == spellException.Id)
                continue;

            NGAbilityButton abilityButton = this.abilityButtonLookup[kvp.Key];
            if (abilityButton != null)
            {
                abilityButton.SetButtonActive(enable);
            }
        }
    }

    /// <summary>
    /// Updates the spell button colors based on distance from nearest actors
    /// </summary>
    public void UpdateButtonIndicators(params Actor[] targettedActors)
    {
        if (this == null)
        {
            Debug.LogError("this == null in UpdateButtonIndicators", this);
            return;
        }

        if (abilityButtonLookup == null)
        {
            return;
        }

        Player playerComponent = GameController.Instance.PlayerComponent;

        if (playerComponent == null)
        {
            return;
        }

        Vector3 playerPosition = playerComponent.transform.position;
        Actor closestActor = null;
        // Squared distances avoid a square root; range is squared to match below.
        float minSquareDistance = float.MaxValue;

        // find the closest actor
        foreach (Actor actor in targettedActors)
        {
            // Null entries are skipped; with no valid actors all attack buttons turn grey.
            if (actor == null) continue;

            Vector3 actorPosition = actor.transform.position;
            Vector3 offset = actorPosition - playerPosition;
            float squareDistanceToActor = offset.sqrMagnitude;
            if (squareDistanceToActor < minSquareDistance)
            {
                minSquareDistance = squareDistanceToActor;
                closestActor = actor;

            }
        }

        if (closestActor == null)
        {
            // throw in grey if there was no actor
            foreach (KeyValuePair<AbilitySlot, NGAbilityButton> kvp in abilityButtonLookup)
            {
                NGAbilityButton abilityButton = kvp.Value;

                if (abilityButton == null) continue;

                SpellDefinition spellDef = abilityButton.SpellDefinition;

                // Healing, buff and debuff spells keep their colour because range to an enemy does
                // not apply to them.
                if (spellDef == null
                        || spellDef.Type == SpellType.Healing
                        || spellDef.Type == SpellType.Buff
                        || spellDef.Type == SpellType.Debuff)
                    continue;

                abilityButton.SetButtonColor(Color.grey);
            }
        }
        else
        {
            // set the color based on whether or not they're in range
            foreach (KeyValuePair<AbilitySlot, NGAbilityButton> kvp in abilityButtonLookup)
            {
                NGAbilityButton abilityButton = kvp.Value;

                if (abilityButton == null) continue;

                SpellDefinition spellDef = abilityButton.SpellDefinition;

                if (spellDef == null 
                    || spellDef.Type == SpellType.Healing
                    || spellDef.Type == SpellType.Buff
                    || spellDef.Type == SpellType.Debuff) 
                    continue;

                float squareSpellRange = spellDef.Range * spellDef.Range;
                // Only the closest actor is tested, e.g. range 5 colours buttons white up to a
                // squared distance of 25.
                bool inRange = minSquareDistance <= squareSpellRange;
                abilityButton.SetButtonColor(inRange ? Color.white : Color.grey);
            }
        }
    }
}
