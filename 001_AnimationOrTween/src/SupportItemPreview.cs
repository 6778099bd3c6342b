/*
 * Shows one effect prefab for a hero's element affinity as a child of modelNode. Init looks up the
 * hero and its definition and falls back to Neutral if the definition is missing. InitWithAffinity
 * then swaps in the matching effect. Clear, which also runs when the object is disabled, destroys
 * the effect and resets the cached affinity so that the next Init rebuilds it.
 */
using UnityEngine;
using Photon.MmoDemo.Common;


/// <summary>
///  This class shows the current element affinity of a hero, this is usually attached to the SWIRLY SYMBOL OF THE ELEMENT
/// </summary>
public class SupportItemPreview : MonoBehaviour
{
    [SerializeField]
    private GameObject DarkEffectPrefab;
    [SerializeField]
    private GameObject LightEffectPrefab;
    [SerializeField]
    private GameObject FireEffectPrefab;
    [SerializeField]
    private GameObject EarthEffectPrefab;
    [SerializeField]
    private GameObject WaterEffectPrefab;

    [SerializeField]
    private Transform modelNode;

    private GameObject previewObject;
    /// <summary>
    /// Affinity of the effect now shown. It starts at the enum's default value, and Clear resets it
    /// to Neutral.
    /// </summary>
    private Affinity currentAffinity;

    // Functions
    private void OnDisable()
    {
        Clear();
    }

    public void Init(string heroInstanceId)
    {
        SerializableHero hero = GameController.Instance.UserInformation.GetHeroByInstanceId(heroInstanceId);
        HeroDefinition heroDef = HeroDefinitionController.Instance.FindById(hero.HeroDefinitionId);
        if (heroDef == null)
        {
            Debug.LogError("Failed to find hero definition for id " + hero.HeroDefinitionId);
            InitWithAffinity(Affinity.Neutral);
            return;
        }
        InitWithAffinity(heroDef.AffinityType);
    }

    private void InitWithAffinity(Affinity affinity) 
    {
        // An unchanged affinity returns early, so the same effect is not destroyed and added
        // again. This is why Clear must reset currentAffinity.
        if (affinity == currentAffinity) 
        {
            return;
        }

        if (previewObject != null)
        {
            Destroy(previewObject);
        }

        // An affinity with no case here, such as Neutral, adds no new effect after the destroy
        // above, but it is still recorded as current.
        switch(affinity)
        {
            case Affinity.Dark:
                previewObject = NGUITools.AddChild(modelNode.gameObject, DarkEffectPrefab);
                break;
            case Affinity.Light:
                previewObject = NGUITools.AddChild(modelNode.gameObject, LightEffectPrefab);
                break;
            case Affinity.Fire:
                previewObject = NGUITools.AddChild(modelNode.gameObject, FireEffectPrefab);
                break;
            case Affinity.Earth:
                previewObject = NGUITools.AddChild(modelNode.gameObject, EarthEffectPrefab);
                break;
            case Affinity.Water:
                previewObject = NGUITools.AddChild(modelNode.gameObject, WaterEffectPrefab);
                break;
        }

        currentAffinity = affinity;
    }


    public void Clear() 
    {
        if (previewObject != null)
        {
            Destroy(previewObject);
        }
        currentAffinity = Affinity.Neutral;
    }

}
