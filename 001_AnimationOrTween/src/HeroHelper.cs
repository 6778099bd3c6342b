/*
 * Computes hero combat figures and picks UI sprites for hero icons. GetModifierForAttribute folds
 * one attribute's modifiers from the hero's own modifier sets, then from its event sets when that
 * event is running, then from an evolution set. The stat methods scale base values with that
 * modifier, using level-based tables from RpgStatController or
 * AttributeHelper.ApplyAttributeModifier. The icon helpers write a sprite name and flag the sprite
 * as changed, and the silhouette helper builds a sprite name from class and model.
 */
using System;
using Photon.MmoDemo.Common;
using Attribute = Photon.MmoDemo.Common.Attribute;
using static Photon.MmoDemo.Common.Weapon;
using UnityEngine;

class HeroHelper
{
    /// <summary>
    /// For non-negative input this rounds to nearest with halves going up, e.g. 2.5 becomes 3 and
    /// 2.4 becomes 2.
    /// </summary>
    private static int RoundToInt(float input)
    {
        return (int)(0.5f + input);
    }

    public static int CalculateHeroMaxHP(HeroDefinition heroDef, int evolutionLevel, int level)
    {
        if (heroDef == null)
        {
            throw new ArgumentNullException("heroDef");
        }
        int baseHp = 0;

        float hpModifier = GetModifierForAttribute(heroDef, evolutionLevel, Attribute.HP);

        // The level-scaled HP total comes from the stat table and is then multiplied by the
        // combined HP modifier.
        int attribute = RpgStatController.Instance.Stats.GetPlayerHPTotal(heroDef.Attributes[Attribute.HP], level);
        baseHp = RoundToInt(attribute * hpModifier);

        return baseHp;
    }

    public static int CalculateHeroAttackPower(HeroDefinition heroDef, int evolutionLevel, int level)
    {
        if (heroDef == null)
        {
            throw new ArgumentNullException("heroDef");
        }
        int attackPower = 0;

        float attackModifier = GetModifierForAttribute(heroDef, evolutionLevel, Attribute.Attack);

        //base attack
        int powerAttribute = heroDef.Attributes[Attribute.HP];
        StaticRPGStats stats = RpgStatController.Instance.Stats;
        // The level-based damage base for the attribute read above is scaled by the combined
        // attack modifier and then rounded.
        attackPower = RoundToInt(attackModifier
            * stats.GetPlayerDamageBase(powerAttribute, level));

        return attackPower;
    }

    private static float GetModifierForAttribute(HeroDefinition heroDef, int evolutionLevel, Attribute attribute)
    {
        // start a clean slate
        float totalModifier = AttributeHelper.GetModifierDefault(attribute);

        // Ids that do not resolve to a modifier set are skipped, so an unknown id leaves the
        // running modifier unchanged.
        foreach (int modifierId in heroDef.AttributeModifierIds)
        {
            AttributeModifierSet modifierSet = AttributeModifierSetController.Instance.FindById(modifierId);
            if (modifierSet != null)
            {
                totalModifier = AttributeHelper.CombineModifiers(attribute, totalModifier, modifierSet.GetModifierForAttribute(attribute));
            }
        }

        int currentEventId = GameController.Instance.CurrentEventId;
        // Event modifiers count only while the hero's event id equals the event the game
        // controller reports as current.
        if (heroDef.EventAttributes.EventId == currentEventId)
        {
            foreach (int modifierId in heroDef.EventAttributes.AttributeModifierSetIds)
            {
                AttributeModifierSet modifierSet = AttributeModifierSetController.Instance.FindById(modifierId);
                if (modifierSet != null)
                {
                    totalModifier = AttributeHelper.CombineModifiers(attribute, totalModifier, modifierSet.GetModifierForAttribute(attribute));
                }
            }
        }

        // Every positive evolution level applies the same set, because the set is looked up from
        // the hero definition alone.
        if (evolutionLevel > 0)
        {
            AttributeModifierSet evolutionModifierSet = HeroEvolutionDefinitionController.Instance.GetEvolutionAttributeModifierSetForHero(heroDef);
            if (evolutionModifierSet != null)
            {
                totalModifier = AttributeHelper.CombineModifiers(attribute, totalModifier, evolutionModifierSet.GetModifierForAttribute(attribute));
            }
        }

        return totalModifier;
    }

    public static int GetModifiedAttribute(HeroDefinition heroDef, int evolutionLevel, Attribute attribute)
    {
        if (heroDef == null)
        {
            throw new ArgumentNullException("heroDef");
        }
        float modifierForAttribute = GetModifierForAttribute(heroDef, evolutionLevel, attribute);
        int heroAttributeValue = heroDef.Attributes[attribute];

        // Applies the modifier to the raw attribute with no level scaling, unlike the HP and
        // attack calculations.
        return AttributeHelper.ApplyAttributeModifier(heroAttributeValue, modifierForAttribute, attribute);
    }

    /// <summary>
    /// Maps deck HP to a score from 1 down to 0 against a band of 0.75 to 1.25 times the event
    /// difficulty, with HP clamped to a margin of one band width on either side. For difficulty 100
    /// the band is 75 to 125, width 50, and the clamp range is 25 to 175. HP 25 gives 1, HP 100
    /// gives 0.5, HP 125 gives 1/3, HP 150 gives 1/6 and HP 175 gives 0.
    /// </summary>
    public static float CalculateEventDifficultyPercentage(int eventDifficulty, int deckHP)
    {
        float percentThreshold = eventDifficulty * 0.75f;
        float bandThreshold = eventDifficulty * 1.25f;

        float bandDiff = (bandThreshold - percentThreshold);
        float minDifficulty = Mathf.Max(0, percentThreshold - bandDiff);
        float maxDifficulty = bandThreshold + bandDiff;

        float capDeckHP = Mathf.Clamp(deckHP, minDifficulty, maxDifficulty);

        float percent;

        if (capDeckHP > percentThreshold)
        {
            float overWeight = (capDeckHP - minDifficulty) / bandDiff;
            percent = overWeight / 3.0f;
        }

        // Below the band's upper edge the score falls by 2/3 over two band widths, reaching 1/3 at
        // the upper edge; for difficulty 100 and HP 100, underWeight is -0.5, which gives 0.5
        // before the inversion below.
        if (capDeckHP < bandThreshold)
        {
            float underWeight = (capDeckHP - bandThreshold) / bandDiff;
            percent = underWeight / 3.0f + (2.0f / 3.0f);
        }
        else 
        {
            // From the upper edge onward the score falls by 1/3 over one band width, so the two
            // pieces meet at 1/3 and the curve has no jump.
            float inBoundsWeight = (capDeckHP - percentThreshold) / bandDiff;
            percent = inBoundsWeight / 3.0f + (1.0f / 3.0f);
        }

        percent = 1.0f - percent;
        
        return percent;
    }

    public static void UpdateAffinityIcon(UISprite sprite, Affinity affinity)
    {
        if (sprite == null)
        {
            throw new ArgumentNullException("sprite");
        }

        // None leaves the sprite as it was instead of setting a name.
        if (affinity == Affinity.None)
        {
            return;
        }

        string newSpriteName = ClientConstants.GetSpriteNameForAffinity(affinity);
        sprite.spriteName = newSpriteName;
        sprite.MarkAsChanged();
    }

    public static void UpdateRarityIcon(UISprite sprite, HeroRarity rarity, int evolutionLevel = 0)
    {
        if (sprite == null)
        {
            throw new ArgumentNullException("sprite");
        }

        string newSpriteName = ClientConstants.GetSpriteNameForRarityAndEvolution(rarity, evolutionLevel);
        sprite.spriteName = newSpriteName;
        sprite.MarkAsChanged();
    }

    public static void UpdateRarityIconLong(UISprite sprite, HeroRarity rarity)
    {
        if (sprite == null)
        {
            throw new ArgumentNullException("sprite");
        }

        string newSpriteName = ClientConstants.GetSpriteNameForRarityLong(rarity);
        sprite.spriteName = newSpriteName;
        // Resizes the widget to the sprite's native pixel size, because the long rarity sprites
        // are not drawn at the widget's existing size.
        sprite.MakePixelPerfect();
        sprite.MarkAsChanged();
    }

    public static void UpdateClassIcon(UISprite sprite, AnimType animType)
    {
        if (sprite == null)
        {
            throw new ArgumentNullException("sprite");
        }

        string newSpriteName = ClientConstants.GetSpriteNameForClass(animType);
        sprite.spriteName = newSpriteName;

        sprite.MarkAsChanged();
    }

    public static string GetHeroSilhouetteSpriteName(HeroDefinition heroDef)
    {
        if (heroDef == null)
        {
            throw new ArgumentNullException("heroDef");
        }

        string spriteName = "Silhouette_";
        // Anim types not listed add no class part, giving names such as "Silhouette_F".
        switch (heroDef.WeaponAnimType)
        {
            case AnimType.Archer:
                spriteName += "Hunter_";
                break;
            case AnimType.Assassin:
                spriteName += "Rogue_";
                break;
            case AnimType.Healer:
                spriteName += "Sorcerer_";
                break;
            case AnimType.Melee:
                spriteName += "Warrior_";
                break;
            case AnimType.Slasher:
                spriteName += "Berserker_";
                break;
            case AnimType.Spell:
                spriteName += "Mage_";
                break;
        }

        int modelId = heroDef.Appearance.ModelId;
        // Only these two model ids take the "F" suffix, and every other id takes "M", so an Archer
        // with another model yields "Silhouette_Hunter_M".
        if (modelId == -1618625024 || modelId == -425070133)
        {
            spriteName += "F";
        }
        else
        {
            spriteName += "M";
        }

        return spriteName;
    }
}
