using Photon.MmoDemo.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public sealed class BundleDefinition : IDefinition
{
    public BundleDefinition()
    {
        Name = string.Empty;
        Assets = new List<BundledAsset>();
    }

    public int Id { get; set; }

    public string Name { get; set; }

    public List<BundledAsset> Assets { get; set; }

    // whether or not this bundle should be force-loaded even if there are no active instances of it
    // should generally be reserved for bundles that contain materials and shaders
    // since these are typically used many times across bundles
    public bool ForceLoad { get; set; }

    /// <summary>
    /// Linear scan over Assets, and Count() walks the sequence again, so keep calls out of
    /// per-frame paths.
    /// </summary>
    public BundledAsset GetBundledAsset(int assetId)
    {
        // Empty and duplicate IDs are only logged; a miss returns null and duplicates resolve to
        // the first entry in list order.
        var matchedBundles = Assets.Where(x => x.Id == assetId);
        if (matchedBundles == null || matchedBundles.Any() == false)
        {
            Debug.LogError("Asset ID [" + assetId + "] could not be found in bundle def: " + Name);
            return null;
        }

        if (matchedBundles.Count() > 1)
        {
            Debug.LogWarning("Asset ID [" + assetId + "] found multiple times in bundle definition [" + Name + "] , using first");
        }

        return matchedBundles.First();
    }
}

/// <summary>
/// This is not a MonoBehaviour, take care to instantiate this somewhere.
/// </summary>
public class BundleDefinitionController : DefinitionController<BundleDefinition>
{
    private static BundleDefinitionController instance = null;

    public static BundleDefinitionController Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// Each call replaces the shared instance and starts a fresh download, so call it once during
    /// startup.
    /// </summary>
    public static BundleDefinitionController Instantiate()
    {
        return instance = new BundleDefinitionController();
    }

    /// <summary>
    /// Stays null until the definitions finish loading, so BundlesToForceLoad yields null before
    /// then rather than an empty sequence.
    /// </summary>
    private List<BundleDefinition> forceLoadedBundles;
    public IEnumerable<BundleDefinition> BundlesToForceLoad { get { return forceLoadedBundles; } }

    private BundleDefinitionController()
        : base("BundleDefinitions")
    {
    }

    protected override void OnDefinitionsLoaded()
    {
        base.OnDefinitionsLoaded();

        forceLoadedBundles = Definitions.Where(x => x.ForceLoad).ToList();
    }
}
