/*
 * Fills a hero detail card with name, level, class, attack, health, affinity bonus, icons and
 * skill slots, and raises a close event when the card is disabled. Both Init overloads reset the
 * closing flag and pass a definition, level and evolution to InitWithHeroData. That method fills
 * the labels and sprites, then runs the active-skill, passive-skill and event-bonus steps. The
 * instance-id path reads the player's owned hero and turns its experience into a level. The
 * definition path shows the base hero at level 1 with no evolution.
 */
using System;
using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;
using UnityEngine;

public class HeroCardPanel : NGPanel
{
    [SerializeField] private UILabel nameLabel;
    [SerializeField] private UILabel levelLabel;
    [SerializeField] private UILabel affinityLabel;
    [SerializeField] private UILabel classLabel;
    [SerializeField] private UILabel attackLabel;
    [SerializeField] private UILabel healthLabel;
    [SerializeField] private UILabel bonusLabel;

    [SerializeField] private UISprite classSprite;
    [SerializeField] private UISprite affinitySprite;
    [SerializeField] private UISprite raritySprite;
    [SerializeField] private UISprite evolutionSprite;

    [SerializeField] private UITable skillTable;

    [SerializeField] private UITable passiveSkillTable;
    [SerializeField] private DeckItemPreview heroPreview;

    /// <summary>
    /// Set when OnClosePanel starts closing, so repeated presses close only once; each Init clears
    /// it so a reused card can close again.
    /// </summary>
    private bool isClosing;

    public event Action onCloseEvent;
    
    public void Init(string heroInstanceId)
    {
        isClosing = false;
        SerializableHero hero = GameController.Instance.UserInformation.GetHeroByInstanceId(heroInstanceId);

        if (hero == null)
        {
            // An unknown instance id is logged and the card closes instead of being filled.
            Debug.LogError("couldn't find hero with instance id " + heroInstanceId, this);
            ClosePanel();
            return;
        }

        HeroDefinition heroDef = HeroDefinitionController.Instance.FindById(hero.HeroDefinitionId);
        // The stored experience is mapped to a level definition; its Level is both the shown level
        // and the input to the attack and health formulas.
        LevelDefinition level = LevelDefinitionController.Instance.GetDefinitionForExperience(hero.HeroExperience);
        InitWithHeroData(heroDef, level.Level, hero.HeroEvolution);
    }

    public void Init(HeroDefinition heroDef)
    {
        isClosing = false;
        var level = 1;
        var evolution = 0;
        this.InitWithHeroData(heroDef, level, evolution);
    }

    private void InitWithHeroData(HeroDefinition heroDef, int level, int evolutionLevel)
    {
        nameLabel.text = Util.GetLocalizedName(heroDef);
        // Shown as the current level and the maximum level, which the hero definition computes
        // from the global RPG stats.
        levelLabel.text = PriroRex.String("UI_LEVEL_LONG", PriroRex.Number(level), PriroRex.Number(heroDef.GetMaxLevel(RpgStatController.Instance.Stats)));
        classLabel.text = PriroRex.String(ClientConstants.GetLocalizationStringForHeroClass(heroDef.WeaponAnimType));
        attackLabel.text = PriroRex.Number(HeroHelper.CalculateHeroAttackPower(heroDef, evolutionLevel, level));
        healthLabel.text = PriroRex.Number(HeroHelper.CalculateHeroMaxHP(heroDef, evolutionLevel, level));

        HeroHelper.UpdateClassIcon(classSprite, heroDef.WeaponAnimType);
        HeroHelper.UpdateAffinityIcon(affinitySprite, heroDef.AffinityType);
        HeroHelper.UpdateRarityIconLong(raritySprite, heroDef.Rarity);
        
        // The long rarity icon is shrunk to 66% after it is set; for example, 150 by 60 becomes 99
        // by 40.
        raritySprite.width= Mathf.RoundToInt(raritySprite.width*0.66f);
        raritySprite.height = Mathf.RoundToInt(raritySprite.height*0.66f);
        raritySprite.MarkAsChanged();

        // The evolution marker appears only when evolution is above 0, so the definition-only path
        // never shows it.
        var displayEvolution = evolutionLevel > 0;
        evolutionSprite.enabled = displayEvolution;

        var bonusAmount = RpgStatController.Instance.Stats.GetHeroAffinityStrength(heroDef.AffinityType, heroDef.Rarity, false);
        // The affinity strength is a fraction shown as a whole percent; for example, 0.15 becomes
        // 15.
        affinityLabel.text = PriroRex.String("UI_PERCENT", PriroRex.Number(Mathf.RoundToInt(bonusAmount * 100f)));
        heroPreview.Init(heroDef);

        SetActiveSkills(heroDef);
        SetPassiveSkills(heroDef);
        SetEventBonusLabel(heroDef);
    }

    private void SetEventBonusLabel(HeroDefinition heroDef)
    {
        // The bonus text shows only when the hero has a nonzero event id that equals the current
        // event and carries at least one attribute modifier set; otherwise the label is blanked.
        if (heroDef.EventAttributes.EventId != 0 &&
            heroDef.EventAttributes.EventId == GameController.Instance.CurrentEventId &&
            heroDef.EventAttributes.AttributeModifierSetIds.Count > 0)
        {
            bonusLabel.text = PriroRex.String("UI_EVENT_BONUS");
        }
        else
        {
            bonusLabel.text = string.Empty;
        }
    }

    private void SetActiveSkills(HeroDefinition heroDef)
    {
        var spellCount = heroDef.Spells.Count;

        // Slots are the table's children, and slot i shows Spells[i]. Slots past the spell count
        // are cleared and spells past the slot count are not shown; for example, 2 spells and 4
        // slots fill slots 0-1 and clear 2-3.
        for (int i = 0, ii = skillTable.transform.childCount; i < ii; i++)
        {
            var hasSpellForSlot = (i < spellCount);
            var skillDisplay = skillTable.transform.GetChild(i).gameObject;

            if (hasSpellForSlot)
            {
                var spellId = heroDef.Spells[i];
                var spellDef = SpellDefinitionController.Instance.FindById(spellId);
                // An id with no definition is logged and its slot is cleared, so the remaining
                // slots still fill.
                if (spellDef == null)
                {
                    Debug.LogError("Given a bad ability id + " + spellId + ". Ignoring it.");
                    ClearSkillDisplay(skillDisplay);
                    continue;
                }

                InitializeSkillDisplay(skillDisplay, spellDef);
                
            }
            else
            {
                ClearSkillDisplay(skillDisplay);
            }
        }
    }

    private void SetPassiveSkills(HeroDefinition heroDef)
    {
        var spellCount = heroDef.PassiveSpells.Count;

        // Same slot rule as SetActiveSkills, using PassiveSpells and the passive definition
        // lookup.
        for (int i = 0, ii = passiveSkillTable.transform.childCount; i < ii; i++)
        {
            var skillDisplay = passiveSkillTable.transform.GetChild(i).gameObject;
            var hasSpellForSlot = (i < spellCount);

            if (hasSpellForSlot)
            {
                var spellId = heroDef.PassiveSpells[i];
                var passiveSpellDef = PassiveSpellDefinitionController.Instance.FindById(spellId);
                if (passiveSpellDef == null)
                {
                    Debug.LogError("Given a bad ability id + " + spellId + ". Ignoring it.");
                    ClearSkillDisplay(skillDisplay);
                    continue;
                }

                InitializeSkillDisplay(skillDisplay, passiveSpellDef);
                
            }
            else
            {
                ClearSkillDisplay(skillDisplay);
            }
        }
    }

    /// <summary>
    /// Every slot child must carry a SkillIcon; the two overloads differ only in the definition
    /// type they pass to it.
    /// </summary>
    private void InitializeSkillDisplay(GameObject skillDisplay, SpellDefinition spellDef)
    {
        var skillIcon = skillDisplay.GetComponent<SkillIcon>();
        skillIcon.InitializeIcon(spellDef);
    }

    private void InitializeSkillDisplay(GameObject skillDisplay, PassiveSpellDefinition passiveSpellDef)
    {
        var skillIcon = skillDisplay.GetComponent<SkillIcon>();
        skillIcon.InitializeIcon(passiveSpellDef);
    }

    private void ClearSkillDisplay(GameObject skillDisplay)
    {
        var skillIcon = skillDisplay.GetComponent<SkillIcon>();
        skillIcon.ClearIcon();
    }

    public void OnClosePanel()
    {
        if (isClosing)
        {
            return;
        }
        isClosing = true;
        ClosePanel();
    }

    /// <summary>
    /// Fires the close callbacks once and then drops all subscribers, so handlers added for one
    /// showing don't run on a later one.
    /// </summary>
    void OnDisable()
    {
        if (this.onCloseEvent != null)
        {
            this.onCloseEvent();
            this.onCloseEvent = null;
        }
    }
}
