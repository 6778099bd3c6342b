/*
 * Fills a hero detail panel from a hero definition plus evolution level and experience: a
 * level-of-max label, health and attack, an affinity percentage and icon, then the active and
 * passive skill slots. InitializeWithHeroData is the entry point and calls
 * InitializeHeroAbilityPanel last, which fills each child slot of the two skill tables by index.
 */
using System;
using UnityEngine;
using Photon.MmoDemo.Common;

public class HeroSelectPanelItem : MonoBehaviour
{
	[SerializeField]
	private UILabel levelLabel;

	[SerializeField]
	private UILabel attackLabel;

	[SerializeField]
	private UILabel healthLabel;

	[SerializeField]
	private UILabel affinityLabel;

	[SerializeField]
	private UISprite affinityIcon;

	[SerializeField]
	private GameObject skillTable;

	[SerializeField]
	private GameObject passiveSkillTable;

	// Initialization
	public void InitializeWithHeroData(HeroDefinition heroDefinition, int evolutionLevel, int experience)
	{
		// A null definition throws instead of leaving a partly filled panel.
		if(heroDefinition == null)
		{
			throw new ArgumentNullException("heroDefinition");
		}

		// When no level matches the experience, the level label shows fallback text and the health
		// and attack labels keep whatever text they had.
		LevelDefinition lvlDef = LevelDefinitionController.Instance.GetDefinitionForExperience(experience);

		SetHeroLevelLabelColor(Color.white);
		if (lvlDef != null)
		{
			int maxLvl = heroDefinition.GetMaxLevel(RpgStatController.Instance.Stats);
			// Example: level 12 of a maximum of 30 is formatted with UI_Ratio, and the result is
			// wrapped in UI_LevelValue.
			string slashFormat = PriroRex.String("UI_Ratio", PriroRex.Number(lvlDef.Level), PriroRex.Number(maxLvl));

			levelLabel.text = PriroRex.String("UI_LevelValue", slashFormat);
		}
		else
		{
			levelLabel.text = PriroRex.String("UI_LevelValue", "Invalid hero level");
		}

		// Health and attack depend on the level, so they are only filled when lvlDef is known.
		if (lvlDef != null)
		{
			healthLabel.text = PriroRex.Number(HeroHelper.CalculateHeroMaxHP(heroDefinition, evolutionLevel, lvlDef.Level));
			attackLabel.text = PriroRex.Number(HeroHelper.CalculateHeroAttackPower(heroDefinition, evolutionLevel, lvlDef.Level));
		}
		float affinityMod = RpgStatController.Instance.Stats.GetHeroAffinityStrength(heroDefinition.AffinityType, heroDefinition.Rarity);
		// The affinity multiplier is shown as a rounded percentage, e.g. 0.254 becomes 25.
		affinityLabel.text = PriroRex.String("UI_PERCENT", PriroRex.Number(Mathf.RoundToInt(affinityMod * 100)));
		HeroHelper.UpdateAffinityIcon(affinityIcon, heroDefinition.AffinityType);

		InitializeHeroAbilityPanel(heroDefinition);
    }

	private void InitializeHeroAbilityPanel(HeroDefinition heroDefinition)
	{
		// Slot count comes from the table's children. With 3 spells and 4 slots, slots 0 to 2 are
		// filled and slot 3 is cleared; spells beyond the slot count are not shown.
		int spellCount = heroDefinition.Spells.Count;
		int skillSlotCount = skillTable.transform.childCount;
		for (int i = 0; i < skillSlotCount; i++)
		{
			GameObject skillDisplay = skillTable.transform.GetChild(i).gameObject;

			if (i < spellCount)
			{
				var spellDefinitionId = heroDefinition.Spells[i];
				SpellDefinition spellDef = SpellDefinitionController.Instance.FindById(spellDefinitionId);
				// An unknown id clears only its own slot, so slot i always corresponds to spell i.
				if (spellDef == null)
				{
					Debug.LogError("HeroSelectPanelItem::InitializeHeroAbilityPanel was given a bad spell id + " + spellDefinitionId + ". Ignoring it");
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

		// Passive slots follow the same index-for-index rule as the active ones.
		int passiveSpellCount = heroDefinition.PassiveSpells.Count;
		int passiveSkillSlotCount = passiveSkillTable.transform.childCount;
		for (int i = 0; i < passiveSkillSlotCount; i++)
		{
            GameObject passiveSkillDisplay = passiveSkillTable.transform.GetChild(i).gameObject;

			if (i < passiveSpellCount)
			{
				var passiveSpellDefinitionId = heroDefinition.PassiveSpells[i];
				PassiveSpellDefinition passiveSpellDef = PassiveSpellDefinitionController.Instance.FindById(passiveSpellDefinitionId);
				if (passiveSpellDef == null)
				{
					Debug.LogError("HeroSelectPanelItem::InitializeHeroAbilityPanel was given a bad passive spell id + " + passiveSpellDefinitionId + ". Ignoring it");
					ClearSkillDisplay(passiveSkillDisplay);
					continue;
				}

				InitializeSkillDisplay(passiveSkillDisplay, passiveSpellDef);
			}
			else
			{
				ClearSkillDisplay(passiveSkillDisplay);
			}
		}
	}

	// Widget setters
	private void SetHeroLevelLabelColor(Color color)
	{
		levelLabel.color = color;
	}

	/// <summary>
	/// Each slot child must carry a SkillIcon component.
	/// </summary>
	private void ClearSkillDisplay(GameObject skillDisplay)
	{
		SkillIcon skillIcon = skillDisplay.GetComponent<SkillIcon>();
		skillIcon.ClearIcon();
	}

	private void InitializeSkillDisplay(GameObject skillDisplay, SpellDefinition spellDef)
	{
		SkillIcon skillIcon = skillDisplay.GetComponent<SkillIcon>();
		skillIcon.InitializeIcon(spellDef);
	}

	/// <summary>
	/// Overload used for passive spells, which have their own definition type.
	/// </summary>
	private void InitializeSkillDisplay(GameObject skillDisplay, PassiveSpellDefinition passiveSpellDef)
	{
		SkillIcon skillIcon = skillDisplay.GetComponent<SkillIcon>();
		skillIcon.InitializeIcon(passiveSpellDef);
	}
}
