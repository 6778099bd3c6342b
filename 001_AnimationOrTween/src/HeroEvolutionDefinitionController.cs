/*
 * Maps each hero definition to the attribute modifier set named by its evolution entry, which
 * shares the hero's Id. The table is built on the first query and then reused. Hero and evolution
 * definitions must be loaded before that call, since Definitions and FindById throw until loading
 * is complete.
 */
using System.Collections.Generic;
using Photon.MmoDemo.Common;
using UnityEngine;

public class HeroEvolutionDefinitionController : DefinitionController<HeroEvolutionDefinition>
{
    private static HeroEvolutionDefinitionController instance = null;

    public static HeroEvolutionDefinitionController Instance
    {
        get
        {
            return instance;
        }
    }

    public static HeroEvolutionDefinitionController Instantiate()
    {
        return instance = new HeroEvolutionDefinitionController();
    }

    private HeroEvolutionDefinitionController()
        : base("HeroEvolution")
    {
    }

    private Dictionary<HeroDefinition, AttributeModifierSet> lookupTable;

    public AttributeModifierSet GetEvolutionAttributeModifierSetForHero(HeroDefinition def)
    {
        // The table is built only once, so heroes loaded afterwards are not picked up.
        if (lookupTable == null)
        {
            CreateLookupTable();
        }

        AttributeModifierSet ams;
        // Heroes left out of the table return null.
        lookupTable.TryGetValue(def, out ams);
        return ams;
    }

    private void CreateLookupTable()
    {
        lookupTable = new Dictionary<HeroDefinition, AttributeModifierSet>();
        foreach (var heroDef in HeroDefinitionController.Instance.Definitions)
        {
            var evoDef = FindById(heroDef.Id);
            if (evoDef == null)
            {
                Debug.LogWarning("no evolution data for hero " + heroDef.Name + " (id: " + heroDef.Id + ")");
                continue;
            }

            var amsId = evoDef.AttributeModifierSetId;
            var ams = AttributeModifierSetController.Instance.FindById(amsId);

            // A set Id of 0 means the hero has no evolution modifiers and is skipped quietly; any
            // other missing set is logged.
            if (ams == null)
            {
                // hero only has one evo
                if (amsId != 0)
                {
                    Debug.LogWarning("hero " + heroDef.Name + " (id: " + heroDef.Id + ") has invalid attribute modifier set def id " + amsId);
                }
                continue;
            }

            lookupTable.Add(heroDef, ams);
        }
    }
}
