/*
 * Resolves integer asset ids to Unity objects through a single shared instance. LoadAsset tries,
 * in order: id 0, the runtime cache, the precached dictionary, the Resources "Precached/" folder,
 * and finally a download of the bundle that contains the asset. Requests for one bundle are
 * merged: the first creates a BundleLoader and a CoroutineHost on a hidden persistent GameObject,
 * and later ones join that bundle's request list. CoLoadBundle downloads the bundle, loads each
 * requested asset, caches it, calls the callbacks and then removes the bundle's bookkeeping.
 * UnloadAll stops the coroutines and clears every collection, so callbacks may come during
 * LoadAsset, on later frames, or never.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Text;

using UnityEngine;

public sealed class AssetLoader
{
    /// <summary>
    /// The constructor is private, so this field is the only instance and all callers share its
    /// caches.
    /// </summary>
    public static readonly AssetLoader Instance = new AssetLoader();

    /// <summary>
    /// Stays null until the first lookup needs it, then holds a list copy of the controller's
    /// definitions that CachedAssetToBundleIndices indexes into.
    /// </summary>
    private List<BundleDefinition> BundleDefinitions { get; set; }

    /// <summary>
    /// Maps an asset id to its index in BundleDefinitions. A miss is stored as -1 so the scan runs
    /// only once per id. No code here clears it, and GetBundleDefinitions only runs while the list
    /// is null, so the indices keep pointing into the same list.
    /// </summary>
    private Dictionary<int, int> CachedAssetToBundleIndices { get; set; }
    
    /// <summary>
    /// Gets one entry per finished bundle download. Only DebugSpew reads it, and UnloadAll clears
    /// it.
    /// </summary>
    private List<LoadedAssetBundleData> DebugLoadedAssetBundleData { get; set; }

    /// <summary>
    /// Every collection is created up front so no other member needs a null check, apart from
    /// BundleDefinitions, which loads lazily.
    /// </summary>
    private AssetLoader()
    {
        this.CachedAssetToBundleIndices = new Dictionary<int, int>();
        this.LoadingCoroutines = new List<MonoBehaviour>();
        this.BundleLoaders = new Dictionary<int, BundleLoader>();
        this.AssetRequests = new Dictionary<int, List<AssetLoadRequest>>();
        this.DebugLoadedAssetBundleData = new List<LoadedAssetBundleData>();
        this.CachedAssets = new Dictionary<int, UnityEngine.Object>();
        this.PrecachedAssets = new Dictionary<int, UnityEngine.Object>();
        this.LoadedAssetBundles = new List<AssetBundle>();
    }

    /// <summary>
    /// loadedAsset is null when the id is 0, when the asset cannot be found or when the download
    /// fails.
    /// </summary>
    public delegate void LoadAssetDelegate(int assetId, UnityEngine.Object loadedAsset);

    private GameObject _coroutineGO;
    
    /// <summary>
    /// a dedicated gameobject to run several coroutines on, since you cannot
    /// start a coroutine on disabled monobehaviours.
    /// </summary>
    private GameObject CoroutineGameObject
    {
        get
        {
            // Unity's overloaded == also counts a destroyed object as null, so the host is rebuilt
            // if something destroyed it. DontDestroyOnLoad keeps it, and its coroutines, alive
            // across scene loads.
            if (this._coroutineGO == null)
            {
                this._coroutineGO = new GameObject("__AssetLoader");
                UnityEngine.Object.DontDestroyOnLoad(this._coroutineGO);
            }

            return this._coroutineGO;
        }
    }


    /// <summary>list of all client-spawned coroutines</summary>
    private List<MonoBehaviour> LoadingCoroutines { get; set; }
    
    /// <summary>
    /// Having a key here means that bundle's download is in progress. LoadAsset uses this as the
    /// test for merging a request into an existing load instead of starting a second one.
    /// </summary>
    private Dictionary<int, BundleLoader> BundleLoaders { get; set; }

    /// <summary>
    /// Pending requests per bundle id, in the order they arrived. CoLoadBundle relies on that order
    /// to tell requests present when it began from ones appended later.
    /// </summary>
    private Dictionary<int, List<AssetLoadRequest>> AssetRequests { get; set; }

    /// <summary>assets loaded at runtime</summary>
    private Dictionary<int, UnityEngine.Object> CachedAssets { get; set; }

    /// <summary>assets included in the resources folder</summary>
    private Dictionary<int, UnityEngine.Object> PrecachedAssets { get; set; }

    /// <summary>contains all loaded asset bundles as they should only be loaded once</summary>
    private List<AssetBundle> LoadedAssetBundles { get; set; }

    public void DebugSpew()
    {
        // For each finished bundle, lists the assets that were requested and those in its
        // definition that were never requested. Except is a set difference based on BundledAsset
        // equality.
        StringBuilder sb = new StringBuilder();
        sb.AppendLine("loaded asset bundles:\n==========================================");
        foreach (LoadedAssetBundleData data in this.DebugLoadedAssetBundleData)
        {
            sb.AppendLine("Bundle Definition: " + data.bundleDefinition.Name + " (" + data.bundleDefinition.Id + ") loaded " + data.loadingType
                + "\nRequested assets: " + string.Join(", ", data.requestedAssets.Select(x => x.AssetName + " (" + x.Id + ")").ToArray()));
            IEnumerable<BundledAsset> loadedButNotRequestedAssets = data.bundleDefinition.Assets.Except(data.requestedAssets);
            if (loadedButNotRequestedAssets.Any())
            {
                sb.AppendLine("Assets loaded but not requested: " + string.Join(", ", loadedButNotRequestedAssets.Select(x => x.AssetName + " (" + x.Id + ")").ToArray()));
            }
            
            sb.AppendLine("==========================================");
        }

        Debug.Log(sb.ToString());
    }

    /// <summary>check if the given assetId requires a download before this item can be used. If the asset is available locally already this returns false.</summary>
    public bool DoesAssetRequireDownload(int assetId)
    {
        // Id 0 stands for no asset, which needs nothing.
        if (assetId == 0)
        {
            return false;
        }

        BundleDefinition bundleDef = this.GetBundleDefForAssetId(assetId);
        // When the definition or the bundled asset cannot be found, it answers false with a
        // warning, so the caller does not wait on a download that cannot happen.
        if (bundleDef == null)
        {
            Debug.LogWarning("couldn't get bundle def for asset id " + assetId);
            return false;
        }

        BundledAsset bundledAsset = bundleDef.GetBundledAsset(assetId);
        if (bundledAsset == null)
        {
            Debug.LogWarning("couldn't get bundled asset from the bundle def for asset id " + assetId);
            return false;
        }

        // now that we have a bundled asset, we can check the resources folder for a precached version
        string path = "Precached/" + bundledAsset.AssetName;
        // This is the same "Precached/" path LoadAsset checks, so a hit here means LoadAsset will
        // answer without a download.
        UnityEngine.Object precachedAsset = Resources.Load(path);
        if (precachedAsset != null)
        {
            return false;
        }

        // now check to see if the bundle is cached, which is more complex
        // we that the BundleDef.Name to find the corresponding version definition name
        if (VersionDefinitionController.Instance.Definitions == null)
        {
            return true;
        }

        VersionDefinition versionDef = VersionDefinitionController.Instance.Definitions.FirstOrDefault(x => x.Name == bundleDef.Name);
        if (versionDef == null)
        {
            Debug.Log("no version definition found for bundle def " + bundleDef.Name);
            return true;
        }

        // we can then check to see if the bundle is cached at that version
        string fullUrl = BundleLoader.GetFullUrlForBundleName(bundleDef.Name);
        // The URL, with its ".unityloader" suffix, and the version must match what CoLoadBundle
        // passes to LoadBundleWithVersion, or this check would test a different cache entry than
        // the one the load uses.
        bool bundleCached = Caching.IsVersionCached(fullUrl + ".unityloader", versionDef.Version);
        return !bundleCached;
    }

    public int FindAssetIdByName(string name)
    {
        // Shares the lazy definition loading with GetBundleDefForAssetId.
        if (this.BundleDefinitions == null)
        {
            this.GetBundleDefinitions();
        }

        // Scans linearly in definition order, so the first asset with that name wins. An unknown
        // name gives 0, which LoadAsset treats as no asset.
        foreach (BundleDefinition bundleDef in BundleDefinitions)
        {
            foreach (BundledAsset bundledAsset in bundleDef.Assets)
            {
                if (bundledAsset.AssetName == name)
                {
                    return bundledAsset.Id;
                }
            }
        }

        Debug.LogWarning("Unable to find asset with name: " + name + " in any asset bundle.");
        return 0;
    }

	/// <summary>
	/// Callbacks are required and are called exactly once on every early path, possibly before this
	/// method returns. overridePriority 0 keeps Unity's default priority for async loads.
	/// </summary>
	public void LoadAsset(int assetId, LoadAssetDelegate callback, LoadingType loadingType = LoadingType.Async, int overridePriority = 0)
	{
	    if (callback == null)
	    {
	        throw new ArgumentNullException("callback");
	    }

        // Asset id 0 skips every lookup and reports null immediately.
        if (assetId == 0)
        {
            callback(assetId, null);
	        return;
	    }

        UnityEngine.Object loadedAsset = null;

        // check if we already have the asset loaded
        if (this.CachedAssets.TryGetValue(assetId, out loadedAsset))
	    {
	        callback(assetId, loadedAsset);
	        return;
	    }

        if (this.PrecachedAssets.TryGetValue(assetId, out loadedAsset))
	    {
	        callback(assetId, loadedAsset);
	        return;
	    }

        // grab the asset from a bundle
        BundleDefinition bundleDef = this.GetBundleDefForAssetId(assetId);
        // A missing definition or bundled asset is reported as a null asset right away, not as an
        // error thrown to the caller.
        if (bundleDef == null)
	    {
	        callback(assetId, null);
	        return;
	    }

        BundledAsset bundledAsset = bundleDef.GetBundledAsset(assetId);
        if (bundledAsset == null)
        {
            callback(assetId, null);
            return;
        }

        // check for the asset in the resources folder
        string path = "Precached/" + bundledAsset.AssetName;
        UnityEngine.Object precachedAsset = Resources.Load(path);
        if (precachedAsset != null)
        {
            // Storing the result means later requests for this id hit the dictionary check above
            // and skip Resources.Load.
            this.PrecachedAssets[assetId] = precachedAsset;
            callback(assetId, precachedAsset);
            return;
        }

        // add the callback to our collection of AssetRequests
        var assetRequest = new AssetLoadRequest{BundledAsset = bundledAsset, LoadAssetDelegate = callback};

        // begin loading the bundle
        if (!this.BundleLoaders.ContainsKey(bundleDef.Id))
        {
            // The request list must exist before StartCoroutine below, because Unity runs the
            // coroutine at once up to its first yield, and that part already reads AssetRequests
            // for this bundle.
            this.AssetRequests.Add(bundleDef.Id, new List<AssetLoadRequest>{assetRequest});

            // Each bundle load gets its own CoroutineHost component, so UnloadAll can stop and
            // destroy exactly the hosts listed in LoadingCoroutines.
            MonoBehaviour monoBehaviour = this.CoroutineGameObject.AddComponent<CoroutineHost>();
            this.LoadingCoroutines.Add(monoBehaviour);        // track it so that we don't have lingering coroutines after unloading the scene

            BundleLoader bundleLoader = new BundleLoader();
            this.BundleLoaders.Add(bundleDef.Id, bundleLoader);

            // In the editor with BypassesBundles, the coroutine finishes before its first yield,
            // so the callback runs inside this call.
            monoBehaviour.StartCoroutine(this.CoLoadBundle(monoBehaviour, bundleLoader, bundleDef, loadingType, overridePriority));
        }
        else
        {
            this.AssetRequests[bundleDef.Id].Add(assetRequest);        
        }
	}

    public void UnloadAll()
    {
        // The coroutines are stopped first, so none of them resumes later against the dictionaries
        // cleared below. Requests still pending are dropped and their callbacks are not called.
        foreach (MonoBehaviour monoBehaviour in this.LoadingCoroutines)
        {
            if (monoBehaviour == null)
            {
                Debug.LogWarning("null behavior found in loadingcoroutines in UnloadAll");
                continue;
            }
            monoBehaviour.StopAllCoroutines();
            Util.SmartDestroy(monoBehaviour);
        }
        this.LoadingCoroutines.Clear();

        foreach (var kvp in this.BundleLoaders)
        {
            BundleLoader bundleLoader = kvp.Value;
            if (bundleLoader == null)
            {
                Debug.LogWarning("null bundle loader for id " + kvp.Key + " found in UnloadAll");
                continue;
            }
            // Each loader is unloaded before the map is cleared, so no download still points at a
            // dropped entry.
            bundleLoader.Unload();
        }
        this.BundleLoaders.Clear();
        this.AssetRequests.Clear();

        // Outside editor bypass mode, cached assets are destroyed with asset destruction allowed.
        // In bypass mode they are only dropped from the dictionary.
        if (!Application.isEditor || !Util.BypassesBundles)
        {
            foreach (var kvp in this.CachedAssets)
            {
                UnityEngine.Object asset = kvp.Value;
                if (asset == null)
                {
                    Debug.LogWarning("null asset found with id " + kvp.Key + " in cached assets in UnloadAll");
                    continue;
                }
                UnityEngine.Object.DestroyImmediate(asset, true);
            }
        }
        this.CachedAssets.Clear();
        this.PrecachedAssets.Clear();
        
        foreach (UnityEngine.AssetBundle bundle in this.LoadedAssetBundles)
        {
            if (bundle == null)
            {
                Debug.LogWarning("null asset bundle found in LoadedAssetBundles in UnloadAll");
                continue;
            }
            // Unload(true) also unloads objects already loaded from the bundle, so references to
            // them stop working after this.
            bundle.Unload(true);
        }
        this.LoadedAssetBundles.Clear();

        this.DebugLoadedAssetBundleData.Clear();
        
        // Unused resources are released only in player builds, and a full managed collection
        // follows in both cases.
        if (!Application.isEditor)
        {
            Resources.UnloadUnusedAssets();
        }
        GC.Collect();
    }

    /// <summary>
    /// Record of one finished bundle load for DebugSpew. requestedAssets is a set, so an asset
    /// requested twice is listed once.
    /// </summary>
    private class LoadedAssetBundleData
    {
        public LoadingType loadingType;
        public BundleDefinition bundleDefinition;
        public HashSet<BundledAsset> requestedAssets = new HashSet<BundledAsset>();
    }

    /// <summary>
    /// Pairs a bundled asset with the callback that must receive it. One entry is created per
    /// LoadAsset call, so duplicate calls give duplicate entries.
    /// </summary>
    private class AssetLoadRequest
    {
        public BundledAsset BundledAsset { get; set; }

        public LoadAssetDelegate LoadAssetDelegate { get; set; }
    }

    /// <summary>
    /// Links an async AssetBundleRequest to its load request. Request is null for sync loads, which
    /// have already been called back.
    /// </summary>
    private class AssetRequestHolder
    {
        public AssetBundleRequest Request { get; set; }

        public int AssetId { get; set; }

        public AssetLoadRequest LoadRequest { get; set; }
    }

    /// <summary>
    /// Runs as one coroutine per bundle. It resolves the URL and version, downloads the bundle,
    /// loads every queued request, serves requests that arrived in the meantime and then removes
    /// the bundle's entries, so a later LoadAsset for the bundle starts over.
    /// </summary>
    private IEnumerator CoLoadBundle(MonoBehaviour monoBehaviour, BundleLoader bundleLoader, BundleDefinition bundleDef, LoadingType loadingType, int overridePriority)
    {
        List<AssetRequestHolder> assetRequestHolders;
        bool loaded;
        string bundleFullUrl;
        VersionDefinition versionDef;
        int? version;
        StringBuilder sb;
        AssetBundle bundle;

        // bundle definition to bundle url
        bundleFullUrl = BundleLoader.GetFullUrlForBundleName(bundleDef.Name);

        // get the version definition for the bundle
        versionDef = VersionDefinitionController.Instance.Definitions.FirstOrDefault(x =>
        {
            return x.Name == bundleDef.Name;
        });

        // (re)load the bundle (it is guaranteed that the version definition is present through a check at login time)
        version = versionDef == null ? default(int?) : versionDef.Version;
        if (version == null)
        {
            sb = new StringBuilder();

            sb.AppendLine("No version definition for the requested asset, here are all the loaded defintions and versions:");

            if (VersionDefinitionController.Instance.Definitions != null)
            {
                foreach (VersionDefinition def in VersionDefinitionController.Instance.Definitions)
                {
                    sb.AppendLine("def name: " + def.Name + " version: " + def.Version);
                }
            }
            sb.AppendLine("requested bundle def name: " + bundleDef.Name);

            Debug.LogWarning(sb.ToString());
        }

        // Editor bypass mode clones the asset referenced by the definition instead of downloading
        // anything, and it returns before any yield.
        if (Application.isEditor && Util.BypassesBundles)
        {
            foreach (AssetLoadRequest request in this.AssetRequests[bundleDef.Id])
            {
                UnityEngine.Object loadedAsset = UnityEngine.Object.Instantiate(request.BundledAsset.Asset);

                this.CachedAssets[request.BundledAsset.Id] = loadedAsset;
                request.LoadAssetDelegate(request.BundledAsset.Id, loadedAsset);
                OnAssetLoaded(loadedAsset);
            }

            yield break;
        }

        // bundle loader starts a www request for the bundle
        if (version == null)
        {
            Debug.LogWarning("[AssetLoader] (re)loading bundle from server: " + bundleFullUrl + " version is null");
            bundleLoader.LoadBundle(bundleFullUrl + ".unityloader");
        }
        else
        {
            Debug.Log("[AssetLoader] (re)loading bundle from server: " + bundleFullUrl + " version: " + version);
            bundleLoader.LoadBundleWithVersion(bundleFullUrl + ".unityloader", version.Value);
        }

        // Polls once per frame until progress reaches 1, checking for an error before each wait.
        do
        {
            // On failure the queued callbacks are called with a null asset.
            if (!string.IsNullOrEmpty(bundleLoader.DownloadError))
            {
                Debug.LogError("Downloading " + bundleLoader.BundleFullUrl + " has failed with: " + bundleLoader.DownloadError);

                // we need to clean up the bundle request
                bundleLoader.Unload();

                // and clean up our request references to the asset
                List<AssetLoadRequest> failedRequests = this.AssetRequests[bundleDef.Id];
                this.BundleLoaders.Remove(bundleDef.Id);
                this.AssetRequests.Remove(bundleDef.Id);
                this.LoadingCoroutines.Remove(monoBehaviour);

                foreach (AssetLoadRequest failedRequest in failedRequests)
                {
                    failedRequest.LoadAssetDelegate(failedRequest.BundledAsset.Id, null);
                }

                yield break;
            }

            yield return null;
        } while (bundleLoader.DownloadProgress != 1);
        
        bundle = bundleLoader.StandardBundle;
        

        // The bundle is kept so UnloadAll can unload it together with its objects.
        this.LoadedAssetBundles.Add(bundle);
        
        // keep track of which assets we've requested for debugging purposes
        LoadedAssetBundleData loadedAssetBundleData = new LoadedAssetBundleData();
        this.DebugLoadedAssetBundleData.Add(loadedAssetBundleData);
        loadedAssetBundleData.loadingType = loadingType;
        loadedAssetBundleData.bundleDefinition = bundleDef;

        // request all of the asset requests in the bundle using AssetBundleRequests
        // loop through all of the assets requested
        int handledCount = this.AssetRequests[bundleDef.Id].Count;
        // A separate holder list is walked across yields, so appends to the live request list
        // never disturb that iteration.
        assetRequestHolders = new List<AssetRequestHolder>(this.AssetRequests[bundleDef.Id].Count);
        
        foreach (AssetLoadRequest request in this.AssetRequests[bundleDef.Id])
        {
            loadedAssetBundleData.requestedAssets.Add(request.BundledAsset);

            AssetBundleRequest assetBundleRequest;

            // load the asset in the background unless we're waiting for them all before allowing the user to move on
            if (loadingType == LoadingType.Sync)
            {
                assetBundleRequest = null;
                // In Sync mode the main asset is read first, and LoadAll is tried if it is null,
                // before the requested asset is loaded by name.
                UnityEngine.Object synchronouslyLoadedAsset = bundle.mainAsset;
                if (synchronouslyLoadedAsset == null)
                {
                    bundle.LoadAll();
                    synchronouslyLoadedAsset = bundle.mainAsset;
                    if (synchronouslyLoadedAsset == null)
                    {
                        Debug.LogError("Could not get main asset, even when preloading");
                    }
                }

                string assetName = request.BundledAsset.AssetName;

                // If a sync request fails here, or when loading below, the loop moves on to the
                // next request without adding a holder for it.
                loaded = bundle.Contains(assetName);
                if (!loaded)
                {
                    Debug.LogWarning("[AssetLoader] Attempted to load sync asset " + assetName + " but it was not found in the bundle; make sure the Unity Editor does not have it open.");
                    continue;
                }

                synchronouslyLoadedAsset = bundle.Load(assetName);
                loaded = synchronouslyLoadedAsset != null;
                if (!loaded)
                {
                    Debug.Log("[AssetLoader] Error synchronously loading: " + assetName + " asset: " + synchronouslyLoadedAsset);
                    continue;
                }

                // and immediately store it in the cached assets
                this.CachedAssets[request.BundledAsset.Id] = synchronouslyLoadedAsset;
                // Sync results are cached and called back right away, before any async request is
                // awaited.
                request.LoadAssetDelegate(request.BundledAsset.Id, synchronouslyLoadedAsset);
                OnAssetLoaded(synchronouslyLoadedAsset);
            }
            else
            {
                // Async for the rest of the world
                assetBundleRequest = bundle.LoadAsync(request.BundledAsset.AssetName, request.BundledAsset.Type);
                if (overridePriority != 0)
                {
                    // Values are clamped to 0..4 before the cast, so an override of 9 becomes 4.
                    // Negative values become 0.
                    assetBundleRequest.priority = (ThreadPriority)Mathf.Clamp(overridePriority, 0, 4);
                }
            }

            // save a reference to the request and the asset we're loading
            assetRequestHolders.Add(new AssetRequestHolder{Request = assetBundleRequest, AssetId = request.BundledAsset.Id, LoadRequest = request});
        }

        // process the assets as they become available
        foreach (AssetRequestHolder assetRequestHolder in assetRequestHolders)
        {
            // this will be null for synchronous requests
            if (assetRequestHolder.Request == null)
            {
                continue;
            }

            // Yielding an AssetBundleRequest resumes only once that load has completed, and the
            // holders are awaited in the order they were made.
            yield return assetRequestHolder.Request;
            UnityEngine.Object loadedAsset = assetRequestHolder.Request.asset;
            loaded = loadedAsset != null;
            // A null result is not cached, so a later LoadAsset for the id tries again, but the
            // callback below still receives the null.
            if (loaded)
            {
                this.CachedAssets[assetRequestHolder.AssetId] = loadedAsset;
            }

            // Each holder keeps its own request, so duplicate requests for one asset each get a
            // callback.
            AssetLoadRequest request = assetRequestHolder.LoadRequest;
            if (request == null)
            {
                Debug.LogWarning("couldn't find asset load request for asset id " + assetRequestHolder.AssetId);
            }
            else
            {
                request.LoadAssetDelegate(request.BundledAsset.Id, loadedAsset);
                // The load hook runs after the caller's callback, and only for prefabs that carry
                // a HumanoidCharacterAnimation.
                OnAssetLoaded(loadedAsset);
            }
        }

        // serve requests that were added while the loads above were awaited
        List<AssetLoadRequest> allRequests = this.AssetRequests[bundleDef.Id];
        // Count is read again on every pass, so requests that arrive while a late load is awaited
        // are also served. For example, with handledCount 2 and a third request added during a
        // wait, index 2 is loaded here.
        for (int i = handledCount; i < allRequests.Count; i++)
        {
            AssetLoadRequest lateRequest = allRequests[i];
            loadedAssetBundleData.requestedAssets.Add(lateRequest.BundledAsset);
            AssetBundleRequest lateBundleRequest = bundle.LoadAsync(lateRequest.BundledAsset.AssetName, lateRequest.BundledAsset.Type);
            yield return lateBundleRequest;
            UnityEngine.Object lateAsset = lateBundleRequest.asset;
            if (lateAsset != null)
            {
                this.CachedAssets[lateRequest.BundledAsset.Id] = lateAsset;
            }
            lateRequest.LoadAssetDelegate(lateRequest.BundledAsset.Id, lateAsset);
            OnAssetLoaded(lateAsset);
        }

        // Removing these entries marks the bundle as idle. The bundle itself stays in
        // LoadedAssetBundles until UnloadAll.
        this.BundleLoaders.Remove(bundleDef.Id);
        this.AssetRequests.Remove(bundleDef.Id);
        this.LoadingCoroutines.Remove(monoBehaviour);
    }

    private void OnAssetLoaded(UnityEngine.Object loadedAsset)
    {
        // Anything that is not a GameObject, including null, is ignored.
        GameObject loadedGameObject = loadedAsset as GameObject;
        if (loadedGameObject == null)
        {
            return;
        }

        HumanoidCharacterAnimation humanoidCharacterAnimation = loadedGameObject.GetComponent<HumanoidCharacterAnimation>();
        if (humanoidCharacterAnimation != null)
        {
            humanoidCharacterAnimation.OnPrefabLoaded();
        }
    }

    /// <summary>
    /// For example, if asset 42 lives in the third definition, the first lookup stores index 2 and
    /// later lookups skip the scan. An unknown id stores -1 and logs an error on every lookup.
    /// </summary>
    private BundleDefinition GetBundleDefForAssetId(int assetId)
    {
        if (this.BundleDefinitions == null)
        {
            this.GetBundleDefinitions();
        }

        int assetIndex;
        if (!this.CachedAssetToBundleIndices.TryGetValue(assetId, out assetIndex))
        {
            assetIndex = this.BundleDefinitions.FindIndex(x => x.Assets.Exists(y => y.Id == assetId));
            this.CachedAssetToBundleIndices[assetId] = assetIndex;
        }

        if (assetIndex == -1)
        {
            Debug.LogError("Could not get bundle definition for asset ID: " + assetId);
            return null;
        }

        return this.BundleDefinitions[assetIndex];
    }

    private void GetBundleDefinitions()
    {
        BundleDefinitionController controller = BundleDefinitionController.Instance;
        if (controller == null)
        {
            Debug.LogError("Could not get BundleDefinitionController");
            return;
        }

        // ToList makes a snapshot, so the indices cached in CachedAssetToBundleIndices stay tied
        // to this list even if the controller's own collection changes.
        this.BundleDefinitions = controller.Definitions.ToList();
    }
}
