/*
 * Computes a deck's summary stats for a user: total hit points, total attack and an affinity
 * multiplier. Init walks the deck's slots, skipping the passive ability slot, and looks up each
 * hero's definition and level to sum HP and attack. Leader and support heroes feed separate
 * affinity accumulators through UpdateAffinityStat, and passive spells on those heroes add an
 * extra modifier. GetComputedDeckHPPower then applies the multiplier to HP only when it faces the
 * matching opposing affinity.
 */
using Photon.MmoDemo.Common;
using UnityEngine;

public sealed class DeckData {
    public int hp { get; private set; }

    public int attack { get; private set; }

    public float affinityStat { get; private set; }

    public SerializableDeck deck { get; private set; }

    public Affinity leadersAffinity { get; private set; }

    /// <summary>
    /// The bonus applies only when a real affinity is given and it equals the affinity opposing the
    /// leader's. For example, hp 1000 and affinityStat 0.25 give RoundToInt(1250) = 1250; otherwise
    /// hp comes back unchanged.
    /// </summary>
    public int GetComputedDeckHPPower(Affinity opposingAffinity) {
        if (opposingAffinity != Affinity.NONE &&
            RpgStatController.Instance.Stats.GetOpposingAffinity(leadersAffinity) == opposingAffinity) {
            return Mathf.RoundToInt(hp * (1 + affinityStat));
        }

        return hp;
    }

    public void Init(SerializableUser user, SerializableDeck deck) {
        // A null deck leaves every stat as it was before the call.
        if (deck == null) {
            Debug.LogError("deck is null");
            return;
        }

        this.deck = new SerializableDeck(deck);

        // The leader accumulator starts at 0 and the support one at 1, so the product in the final
        // formula stays 0 unless the leader slot adds to leaderStat.
        var leaderStat = 0.0f;
        var supportStat = 1.0f;
        leadersAffinity = GetDeckLeaderAffinity(user, deck);
        var supportAffinity = RpgStatController.Instance.Stats.GetOpposingAffinity(leadersAffinity);
        // Reset so that running Init again on the same object does not add onto earlier totals.
        hp = 0;
        attack = 0;
        affinityStat = 0f;
        foreach (var pair in this.deck.Deck) {
            // skip the passive spell
            if (pair.Key == (byte) DeckSlot.PASSIVE_ABILITY) {
                continue;
            }

            var hero = user.GetHeroByInstanceId(pair.Value);
            // A missing hero ends Init at once: hp and attack keep the partial sums and
            // affinityStat stays 0, since the final assignment is never reached.
            if (hero == null) {
                Debug.LogError("cannot find hero instance id: " + pair.Value);
                return;
            }

            var heroDefinition = HeroDefinitionController.Instance.FindById(hero.HeroDefinitionId);
            if (heroDefinition == null) {
                Debug.LogError("Failed to find hero with definition id " + hero.HeroDefinitionId);
                continue;
            }

            var heroLevelDefinition =
                LevelDefinitionController.Instance.GetDefinitionForExperience(hero.HeroExperience);
            // HP and attack both depend on the definition, the evolution and the level derived
            // from the hero's experience.
            var hpStat = HeroHelper.CalculateHeroMaxHP(heroDefinition, hero.HeroEvolution, heroLevelDefinition.Level);
            hp += hpStat;

            var attackStat =
                HeroHelper.CalculateHeroAttackPower(heroDefinition, hero.HeroEvolution, heroLevelDefinition.Level);
            attack += attackStat;

            // Every remaining slot other than the leader counts as support.
            var isSupport = pair.Key != (byte) DeckSlot.LEADER;
            UpdateAffinityStat(heroDefinition, supportAffinity, isSupport, leadersAffinity, ref leaderStat,
                ref supportStat);
        }

        var passiveSpellBonusModifier = GetPassiveSpellsBonusModifier(user, deck);
        // Example: leaderStat 0.2, supportStat 1.5 and a passive modifier of 0.1 give 0.2 * 1.5 +
        // 0.1 = 0.4.
        affinityStat = (leaderStat * supportStat) + passiveSpellBonusModifier;
    }

    /// <summary>
    /// Returns NONE when the leader slot holds no known hero or that hero's definition is missing.
    /// </summary>
    private Affinity GetDeckLeaderAffinity(SerializableUser user, SerializableDeck deck) {
        var slotId = deck.GetInstanceIdForSlot(DeckSlot.LEADER);
        var hero = user.GetHeroByInstanceId(slotId);
        if (hero != null) {
            var definitionHeroId = hero.HeroDefinitionId;
            var heroDef = HeroDefinitionController.Instance.FindById(definitionHeroId);
            if (heroDef == null) {
                Debug.LogError("Could not get hero definition for heroId: " + definitionHeroId + " for userId: " +
                               user.UserID);
                return Affinity.NONE;
            }

            return heroDef.AffinityType;
        }
        return Affinity.NONE;
    }

    /// <summary>
    /// opposingAffinity receives the affinity opposing the leader's. The leader adds its bonus
    /// against it to leaderStat, and each support adds its own bonus against it to supportStat. The
    /// exception is a support with no bonus against it but a bonus against the leader: that bonus
    /// is subtracted instead, never taking supportStat below 0.
    /// </summary>
    private static void UpdateAffinityStat(
        HeroDefinition heroDef,
        Affinity opposingAffinity,
        bool isSupport,
        Affinity leaderAffinity,
        ref float leaderStat,
        ref float supportStat) {
        if (isSupport) {
            // the current leader does not do any bonus against this support but the support may do bonus
            // to the new leader so we need to remove bonus
            if (RpgStatController.Instance.Stats.HasBonusesAgainst(
                heroDef.AffinityType,
                heroDef.Rarity,
                    opposingAffinity) == false &&
                RpgStatController.Instance.Stats.HasBonusesAgainst(heroDef.AffinityType, heroDef.Rarity,
                    leaderAffinity)) {
                var affinityBonus = RpgStatController.Instance.Stats
                    .CalculateDeckAffinityBonus(heroDef.AffinityType, heroDef.Rarity, leaderAffinity, true);
                supportStat = Mathf.Max(supportStat - affinityBonus, 0.0f);
            } else {
                supportStat += RpgStatController.Instance.Stats
                    .CalculateDeckAffinityBonus(heroDef.AffinityType, heroDef.Rarity, opposingAffinity, true);
            }
        } else {
            leaderStat += RpgStatController.Instance.Stats
                .CalculateDeckAffinityBonus(heroDef.AffinityType, heroDef.Rarity, opposingAffinity, false);
        }
    }

    /// <summary>
    /// Sums AffinityModifier over every AffinityModifierEffectDef effect of every passive spell of
    /// each hero in the deck. Unknown heroes, definitions and spells are skipped.
    /// </summary>
    private float GetPassiveSpellsBonusModifier(SerializableUser user, SerializableDeck deck) {
        var passiveSpellModifier = 0f;
        foreach (var pair in deck.Deck) {
            // skip the passive spell
            if (pair.Key == (byte) DeckSlot.PASSIVE_ABILITY) {
                continue;
            }

            var hero = user.GetHeroByInstanceId(pair.Value);
            if (hero == null) {
                Debug.LogError("Couldn't get hero for instance id " + pair.Value);
                continue;
            }

            var heroId = hero.HeroDefinitionId;
            var heroDef = HeroDefinitionController.Instance.FindById(heroId);
            if (heroDef == null) {
                Debug.LogError("failed to find hero def for id " + heroId);
                continue;
            }

            for (int i = 0, max = heroDef.PassiveSpells.Count; i < max; i++) {
                var spellId = heroDef.PassiveSpells[i];
                var spell = PassiveSpellDefinitionController.Instance.FindById(spellId);
                if (spell == null) {
                    Debug.LogError("failed to find passive spell with id " + spellId);
                    continue;
                }

                var effects = spell.Effects.FindAll(x => x is AffinityModifierEffectDef);
                if (effects == null) {
                    continue;
                }

                for (int j = 0; j < effects.Count; j++) {
                    passiveSpellModifier += ((AffinityModifierEffectDef) effects[j]).AffinityModifier;
                }
            }
        }

        return passiveSpellModifier;
    }
}
