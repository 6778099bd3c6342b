using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Photon.MmoDemo.Common;
using UnityEngine;

/// <summary>
/// The 3D side of a summon or evolution, living in the gacha scene that NGUIManager loads
/// additively (GachaPullVisualizerHUD is its panel). Init loads the hero models and raises
/// OnReadyForFirstSummon; each GoToNextHero charges a crystal (coloured by the source crystal's
/// affinity, for the hero rarity's charge time), then reveals the hero and raises
/// OnHeroFanfareComplete. An evolution plays its fanfare by itself once the model is loaded.
/// </summary>
public class GachaPullVisualizer : MonoBehaviour
{
    [SerializeField] private GameObject sceneRoot;
    [SerializeField] private GachaPullVisualizerCamera visualizerCamera;
    [SerializeField] private GachaSummoningCrystal crystal;
    [SerializeField] private Transform heroNode;
    [SerializeField] private GachaVisualizerModelController modelController;
    [SerializeField] private List<GachaSummonEffectSetting> effectSettings = new List<GachaSummonEffectSetting>();
    [SerializeField] private float defaultChargeTime = 1f;
    [SerializeField] private float evolutionTime = 2f;

    private readonly List<HeroDefinition> heroes = new List<HeroDefinition>();
    private readonly List<GameObject> models = new List<GameObject>();
    private List<int> crystalIds;
    private int pendingModels;
    /// <summary>Bumped by CleanUp so models of an earlier Init that arrive late are dropped.</summary>
    private int loadGeneration;

    public static GachaPullVisualizer Instance { get; private set; }

    public event Action OnHeroFanfareComplete;
    public event Action OnReadyForFirstSummon;

    /// <summary>Index of the hero shown; -1 before the first.</summary>
    public int CurrentHeroIndex { get; private set; }

    public int HeroCount
    {
        get { return heroes.Count; }
    }

    private void Awake()
    {
        Instance = this;
        CurrentHeroIndex = -1;
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void ShowVisualizer(bool show)
    {
        NGUITools.SetActive(sceneRoot, show);
    }

    /// <summary>sourceCrystalIds are the crystals the heroes came from (null or empty: a cycling crystal).</summary>
    public void InitForSummons(List<HeroDefinition> heroDefinitions, List<int> sourceCrystalIds)
    {
        CleanUp();
        crystalIds = sourceCrystalIds;
        LoadModels(heroDefinitions, RaiseReadyForFirstSummon);
    }

    public void InitForEvolution(HeroDefinition heroToEvolve)
    {
        CleanUp();
        LoadModels(new List<HeroDefinition> { heroToEvolve }, () =>
        {
            RaiseReadyForFirstSummon();
            CurrentHeroIndex = 0;
            StartCoroutine(PlayFanfare(0, true));
        });
    }

    /// <summary>Starts the next hero's reveal and returns that hero, or null when all were shown.</summary>
    public HeroDefinition GoToNextHero()
    {
        if (CurrentHeroIndex + 1 >= heroes.Count)
        {
            return null;
        }

        SetModelShown(CurrentHeroIndex, false);
        CurrentHeroIndex++;
        StopAllCoroutines();
        StartCoroutine(PlayFanfare(CurrentHeroIndex, false));
        return heroes[CurrentHeroIndex];
    }

    /// <summary>Drops the heroes and their models and resets crystal and camera.</summary>
    public void CleanUp()
    {
        StopAllCoroutines();
        loadGeneration++;
        foreach (GameObject model in models)
        {
            if (model != null)
            {
                Destroy(model);
            }
        }
        models.Clear();
        heroes.Clear();
        crystalIds = null;
        pendingModels = 0;
        CurrentHeroIndex = -1;
        NGUITools.SetActive(crystal.gameObject, false);
        visualizerCamera.ResetToDefaultState();
    }

    private void LoadModels(List<HeroDefinition> heroDefinitions, Action onLoaded)
    {
        int generation = loadGeneration;
        heroes.AddRange(heroDefinitions.Where(x => x != null));
        pendingModels = heroes.Count;
        for (int i = 0; i < heroes.Count; i++)
        {
            models.Add(null);
        }

        if (pendingModels == 0)
        {
            onLoaded();
            return;
        }

        for (int i = 0; i < heroes.Count; i++)
        {
            int index = i;
            PrefabSpawner.SpawnById(heroes[i].Appearance.ModelId, model =>
            {
                if (this == null || generation != loadGeneration)
                {
                    if (model != null)
                    {
                        Destroy(model);
                    }
                    return;
                }

                // A hero whose model failed to load is revealed without one.
                if (model != null)
                {
                    model.transform.parent = heroNode;
                    model.transform.localPosition = Vector3.zero;
                    model.transform.localRotation = Quaternion.identity;
                    model.SetActive(false);
                    models[index] = model;
                }

                if (--pendingModels == 0)
                {
                    onLoaded();
                }
            });
        }
    }

    private IEnumerator PlayFanfare(int index, bool evolution)
    {
        while (pendingModels > 0)
        {
            yield return null;
        }

        float chargeTime;
        if (evolution)
        {
            chargeTime = evolutionTime;
            visualizerCamera.ZoomToHero(chargeTime);
        }
        else
        {
            GachaSummonEffectSetting setting = effectSettings.FirstOrDefault(x => x.rarity == heroes[index].Rarity);
            chargeTime = setting != null ? setting.chargeTime : defaultChargeTime;
            NGUITools.SetActive(crystal.gameObject, true);
            crystal.InitializeForAffinity(GetCrystalAffinity(index));
            visualizerCamera.ZoomToCrystal(chargeTime);
        }

        yield return new WaitForSeconds(chargeTime);

        NGUITools.SetActive(crystal.gameObject, false);
        SetModelShown(index, true);
        if (models[index] != null)
        {
            modelController.InitWithModel(models[index]);
        }
        if (!evolution)
        {
            visualizerCamera.ResetToDefaultState();
        }

        if (OnHeroFanfareComplete != null)
        {
            OnHeroFanfareComplete();
        }
    }

    /// <summary>The affinity of the crystal the hero came from (the last one when there are fewer crystals than heroes).</summary>
    private Affinity GetCrystalAffinity(int heroIndex)
    {
        if (crystalIds == null || crystalIds.Count == 0)
        {
            return Affinity.None;
        }

        InventoryItemDefinition crystalDef = InventoryItemDefinitionController.Instance.FindById(crystalIds[Mathf.Min(heroIndex, crystalIds.Count - 1)]);
        return crystalDef != null ? crystalDef.AffinityType : Affinity.None;
    }

    private void SetModelShown(int index, bool shown)
    {
        if (index >= 0 && index < models.Count && models[index] != null)
        {
            models[index].SetActive(shown);
        }
    }

    private void RaiseReadyForFirstSummon()
    {
        if (OnReadyForFirstSummon != null)
        {
            OnReadyForFirstSummon();
        }
    }
}
