/*
 * Shows one icon for each passive spell that lands on the local player, and derives the player's
 * attack speed modifier from those icons. Server events feed Add, Remove, RemoveAllFrom and
 * RemoveAll, which create or destroy BuffBarItem children under this object's UIGrid and keep the
 * passives dictionary in step with them. Each BuffBarItem gets OnBuffFinish as its callback, so an
 * expiring countdown removes its own entry through RemoveBuff. Every change to the dictionary
 * clears cachedAttackSpeedModifier, and GetAttackSpeedModifier rebuilds the value on its next
 * call.
 */
using UnityEngine;
using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;

using System.Collections.Generic;

using PassiveSpellDefinition = Photon.MmoDemo.Common.PassiveSpellDefinition;
using AttributeModifierEffectDef = Photon.MmoDemo.Common.AttributeModifierEffectDef;

/// <summary>
/// This is the UI system that provides feedback on the passive spells cast by
/// the player and other heroes in the party
/// </summary>
[RequireComponent(typeof(UIGrid))]
public sealed class BuffBar : MonoBehaviour
{
    /// <summary>
    /// Instantiated once per displayed buff. It must carry a BuffBarItem component, or Add logs an
    /// error and records no entry for the new child.
    /// </summary>
    [SerializeField] private GameObject buffBarItemPrefab;

    /// <summary>
    /// UI grid manager of the passives that are shown in the UI
    /// </summary>
    private UIGrid grid;

    /// <summary>
    /// Attack speed modifier cached so that we don't have to recalculate it on
    /// every frame
    /// </summary>
    private float? cachedAttackSpeedModifier;

    /// <summary>
    /// Displayed buffs grouped by caster id, so all of a caster's constant party passives can be
    /// cleared together. One caster may hold several items, including more than one for the same
    /// spell id.
    /// </summary>
    private Dictionary<int, List<BuffBarItem>> passives = new Dictionary<int, List<BuffBarItem>>(); 

    private void Awake()
    {
        grid = GetComponent<UIGrid>();

        // With no prefab nothing can be shown, so the component turns itself off.
        if (buffBarItemPrefab == null)
        {
            Debug.LogError("Need a non null prefab to create items in the buff bar", this);
            enabled = false;
        }
    }

    private void OnEnable()
    {
        ServerEvents events = GameController.Instance.Game.ServerEvents;
        events.PassiveSpellCast += OnPassiveSpellCast;
        events.ConstantPartyPassiveEnd += OnConstantPartyPassiveEnd;
        events.PassiveSpellAuraEnter += OnPassiveSpellAuraEnter;
        events.PassiveSpellAuraEnd += OnPassiveSpellAuraEnd;
        events.PlayerDied += OnPlayerDied;
    }

    private void OnDisable()
    {
        ServerEvents events = GameController.Instance.Game.ServerEvents;
        events.PassiveSpellCast -= OnPassiveSpellCast;
        events.ConstantPartyPassiveEnd -= OnConstantPartyPassiveEnd;
        events.PassiveSpellAuraEnter -= OnPassiveSpellAuraEnter;
        events.PassiveSpellAuraEnd -= OnPassiveSpellAuraEnd;
        events.PlayerDied -= OnPlayerDied;
    }

    /// <summary>
    /// This is the attack speed modifier being applied to the player by the buffs
    /// </summary>
    public float GetAttackSpeedModifier()
    {
        // The cache is cleared to null on every change, so the value is rebuilt lazily on the
        // next read.
        if (cachedAttackSpeedModifier != null)
        {
            return cachedAttackSpeedModifier.Value;
        }

        // The fold starts from 1, so with no buffs, or no attribute modifier effects among them,
        // the result stays 1.
        cachedAttackSpeedModifier = 1f;
        foreach (List<BuffBarItem> passiveList in passives.Values)
        {
            foreach (BuffBarItem passive in passiveList)
            {
                int passiveSpellId = passive.PassiveSpellId;
                PassiveSpellDefinition definition = PassiveSpellDefinitionController.Instance.FindById(passiveSpellId);
                if (definition == null)
                {
                    Debug.LogWarning("unknown passive spell definition " + passiveSpellId, this);
                    continue;
                }

                foreach (ActionEffect effect in definition.Effects)
                {
                    // Only attribute modifier effects can carry an attack speed entry; every other
                    // effect type is skipped.
                    var attributeModifierEffectDef = effect as AttributeModifierEffectDef;
                    if (attributeModifierEffectDef == null)
                    {
                        continue;
                    }

                    int modifierId = attributeModifierEffectDef.AttributeModifierSetId;
                    AttributeModifierSet modifierDef = AttributeModifierSetController.Instance.FindById(modifierId);
                    if (modifierDef == null)
                    {
                        Debug.LogWarning("unknown attribute modifier set def id " + modifierId + " in passive spell " + definition.Name + " (id: " + definition.Id + ")", this);
                        continue;
                    }

                    // Each modifier set's attack speed entry is combined into the running value.
                    // Every matching effect of every displayed item counts, duplicates included.
                    cachedAttackSpeedModifier = AttributeHelper.CombineModifiers(Attribute.AS, cachedAttackSpeedModifier.Value, modifierDef.GetModifierForAttribute(Attribute.AS));
                }
            }
        }

        return cachedAttackSpeedModifier.Value;
    }

    private void OnPassiveSpellCast(PassiveSpellCastEventArgs args)
    {
        Add(args.caster, args.target, args.spellId);
    }

    private void OnConstantPartyPassiveEnd(EndPassiveSpellsCastEventArgs args)
    {
        RemoveAllFrom(args.casterId);
    }

    private void OnPassiveSpellAuraEnter(PassiveSpellCastEventArgs args)
    {
        Add(args.caster, args.target, args.spellId);
    }

    private void OnPassiveSpellAuraEnd(PassiveSpellCastEventArgs args)
    {
        Remove(args.caster, args.target, args.spellId);
    }

    private void OnPlayerDied()
    {
        RemoveAll();
    }

    private void Add(Item caster, Item target, int spellId)
    {
        Player player = GameController.Instance.PlayerComponent;
        if (player == null)
        {
            Debug.LogWarning("couldn't add buff to buff bar -- null player");
            return;
        }

        // Buffs aimed at other party members are ignored, so only the local player's own buffs are
        // displayed.
        if (target.Id != player.Item.Id)
        {
            return;
        }

        PassiveSpellDefinition spell = PassiveSpellDefinitionController.Instance.FindById(spellId);
        // A spell with no effects is rejected here. This also keeps BuffBarItem.Init from reading
        // the duration of a missing first effect.
        if (spell == null || spell.Effects.Count == 0)
        {
            Debug.LogWarning("couldn't add buff with spell id " + spellId + ", either not found or no effects");
            return;
        }

        GameObject buffObject = NGUITools.AddChild(gameObject, buffBarItemPrefab);
        var item = buffObject.GetComponent<BuffBarItem>();
        if (item == null)
        {
            Debug.LogError("Expected buffBarItemPrefab to contain the BuffBarItem script!");
            return;
        }

        // OnBuffFinish is passed as the finish callback, so the item's own countdown can remove it
        // from this bar.
        item.Init(spellId, caster.Id, OnBuffFinish);
        // A caster seen for the first time gets an empty list. Later buffs from that caster are
        // appended, and nothing stops the same spell id from being added twice.
        if (!passives.ContainsKey(caster.Id))
        {
            passives.Add(caster.Id, new List<BuffBarItem>());
        }
        // Adding a buff clears cachedAttackSpeedModifier, so the next read folds in the new buff.
        passives[caster.Id].Add(item);
        cachedAttackSpeedModifier = null;
        grid.Reposition();
    }

    private void Remove(Item caster, Item target, int spellId)
    {
        Player player = GameController.Instance.PlayerComponent;
        if (player == null)
        {
            Debug.LogWarning("couldn't add buff to buff bar -- null player");
            return;
        }

        if (target.Id != player.Item.Id)
        {
            return;
        }

        RemoveBuff(caster.Id, spellId);
    }

    /// <summary>
    /// Handles the end of a caster's constant party passives. Unlike Add and Remove, it has no
    /// target check and clears every item recorded under that caster, then drops the key.
    /// </summary>
    private void RemoveAllFrom(int casterId)
    {
        if (!passives.ContainsKey(casterId))
        {
            return;
        }

        List<BuffBarItem> buffsList = passives[casterId];
        for (int i = 0; i < buffsList.Count; i++)
        {
            BuffBarItem item = buffsList[i];
            Util.DestroyandDetach(item.gameObject);

        }
        grid.Reposition();

        buffsList.Clear();
        passives.Remove(casterId);

        cachedAttackSpeedModifier = null;
    }

    /// <summary>
    /// Runs when the player dies. It destroys every displayed item and empties the dictionary.
    /// </summary>
    private void RemoveAll()
    {
        foreach (KeyValuePair<int, List<BuffBarItem>> next in passives)
        {
            List<BuffBarItem> buffsList = next.Value;
            for (int i = 0; i < buffsList.Count; i++)
            {
                BuffBarItem item = buffsList[i];
                Util.DestroyandDetach(item.gameObject);

            }
            buffsList.Clear();
        }
        grid.Reposition();

        passives.Clear();

        cachedAttackSpeedModifier = null;
    }

    /// <summary>
    /// Removes only the first item whose spell id matches. For a caster list holding spells 5, 7,
    /// 5, removing 5 destroys the item at index 0 and leaves 7, 5. A list emptied this way stays in
    /// the dictionary under its caster id.
    /// </summary>
    private void RemoveBuff(int casterId, int spellId)
    {
        if (!passives.ContainsKey(casterId))
        {
            return;
        }

        List<BuffBarItem> buffsList = passives[casterId];
        for (int i = 0; i < buffsList.Count; i++)
        {
            BuffBarItem item = buffsList[i];
            if (item.PassiveSpellId == spellId)
            {
                // The entry leaves the list before its object is destroyed, and the method returns
                // at once, so the loop never continues over a shifted list.
                buffsList.RemoveAt(i);
                Util.DestroyandDetach(item.gameObject);
                grid.Reposition();
                cachedAttackSpeedModifier = null;
                return;
            }
        }
    }

    /// <summary>
    /// Called by a BuffBarItem when its countdown reaches zero. The buff is looked up again by its
    /// caster and spell ids.
    /// </summary>
    private void OnBuffFinish(BuffBarItem buff)
    {
        RemoveBuff(buff.CasterId, buff.PassiveSpellId);
    }
}
