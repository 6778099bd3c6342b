/*
 * Starts every definition loader, the stats loader and the language load at once, then waits on
 * them one after another while stepping a progress indicator through one section per coroutine.
 * Each waiting coroutine polls its controller every frame until it reports completion, then logs
 * an error or a debug message. A failed load is only logged and does not stop the remaining waits.
 * Because all the coroutines are already running, the sections advance in list order even when
 * later loads finish first.
 */
using System.Collections;
using System.Collections.Generic;
using Photon.MmoDemo.Common;
using UnityEngine;

public static class DefinitionCacheLoader
{
    public static IEnumerator LoadDefinitions(MonoBehaviour monoBehaviour, IProgressIndicator progressIndicator)
    {
        // Must equal the number of coroutines added below: one stats wait, fifteen definition
        // waits and the language load. It sizes the list and sets the indicator's section count.
        const int count = 17;
        var coroutines = new List<Coroutine>(count);

        coroutines.Add(monoBehaviour.StartCoroutine(WaitForRpgStats()));

        coroutines.Add(monoBehaviour.StartCoroutine(WaitForLoader<InventoryItemDefinition>(InventoryItemDefinitionController.Instantiate(), "Inventory Items")));
        coroutines.Add(monoBehaviour.StartCoroutine(WaitForLoader<ArmorSet>(ArmorSetDefinitionController.Instantiate(), "Armor Sets")));
        coroutines.Add(monoBehaviour.StartCoroutine(WaitForLoader<LevelDefinition>(LevelDefinitionController.Instantiate(), "Levels")));
        coroutines.Add(monoBehaviour.StartCoroutine(WaitForLoader<SpellDefinition>(SpellDefinitionController.Instantiate(), "Spells")));
        coroutines.Add(monoBehaviour.StartCoroutine(WaitForLoader<BundleDefinition>(BundleDefinitionController.Instantiate(), "Bundles")));
        coroutines.Add(monoBehaviour.StartCoroutine(WaitForLoader<VersionDefinition>(VersionDefinitionController.Instantiate(), "Versions")));
        coroutines.Add(monoBehaviour.StartCoroutine(WaitForLoader<AudioSetDefinition>(AudioSetDefinitionController.Instantiate(), "Audio Sets")));
        coroutines.Add(monoBehaviour.StartCoroutine(WaitForLoader<PassiveSpellDefinition>(PassiveSpellDefinitionController.Instantiate(), "Passives")));
        coroutines.Add(monoBehaviour.StartCoroutine(WaitForLoader<AttributeModifierSet>(AttributeModifierSetController.Instantiate(), "Attribute Modifiers")));
        coroutines.Add(monoBehaviour.StartCoroutine(WaitForLoader<EmoteDefinition>(EmoteDefinitionController.Instantiate(), "Emotes")));
        coroutines.Add(monoBehaviour.StartCoroutine(WaitForLoader<HeroDefinition>(HeroDefinitionController.Instantiate(), "Heroes")));
        coroutines.Add(monoBehaviour.StartCoroutine(WaitForLoader<HeroEvolutionDefinition>(HeroEvolutionDefinitionController.Instantiate(), "Hero Evolution")));
        coroutines.Add(monoBehaviour.StartCoroutine(WaitForLoader<IAPDefinition>(IAPDefinitionController.Instantiate(), "IAPs")));
        coroutines.Add(monoBehaviour.StartCoroutine(WaitForLoader<PremiumPackDefinition>(PremiumPackDefinitionController.Instantiate(), "Premium Packs")));
        coroutines.Add(monoBehaviour.StartCoroutine(WaitForLoader<IconDefinition>(IconDefinitionController.Instantiate(), "Icons")));
        coroutines.Add(monoBehaviour.StartCoroutine(PriroRex.Instance.LoadLanguage()));

        // The indicator is optional. A null one only skips the progress updates.
        if (progressIndicator != null)
        {
            progressIndicator.SetText(PriroRex.String("UI_CHECKING_FOR_UPDATES"));
            progressIndicator.SetTotalSections(count);
        }

        var coroutineIndex = 0;
        foreach (var co in coroutines)
        {
            if (progressIndicator != null)
            {
                progressIndicator.SetCurrentSection(coroutineIndex);
                // Progress restarts at zero for each section, and nothing here raises it
                // afterwards.
                progressIndicator.SetProgress(0.0f);
            }
            // Yielding a Coroutine handle waits until that coroutine ends. The extra null yield
            // adds one more frame before the next section starts.
            yield return co;

            yield return null;
            coroutineIndex++;
        }
    }

    private static IEnumerator WaitForLoader<T>(DefinitionController<T> definitionController, string type)
        where T : IDefinition
    {
        // Polls once per frame with no timeout, so a controller that never completes holds
        // LoadDefinitions at this section.
        while (!definitionController.Complete)
        {
            yield return null;
        }

        if (!string.IsNullOrEmpty(definitionController.Error))
        {
            Debug.LogError("Error loading definitions for " + type + ": " + definitionController.Error);
            yield break;
        }

        // A debug message is written only when a GameController exists, is online and has debug
        // logging enabled.
        if (GameController.Instance != null && !GameController.Instance.Offline && GameController.Instance.Listener.IsDebugLogEnabled)
        {
            Debug.Log(type + " definitions loaded");
        }
    }

    private static IEnumerator WaitForRpgStats()
    {
        var rpgStats = RpgStatController.Instantiate();

        while (!rpgStats.Ready)
        {
            yield return null;
        }

        if (GameController.Instance != null && !GameController.Instance.Offline && GameController.Instance.Listener.IsDebugLogEnabled)
        {
            Debug.Log("rpg stats loaded");
        }
    }
}
