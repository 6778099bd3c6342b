using System.Collections;
using UnityEngine;
using Photon.MmoDemo.Common;

/// <summary>
/// Downloads one asset bundle through the cache and holds it until Unload is called.
/// </summary>
public sealed class BundleLoader
{
	public string Error { get; private set; }

    /// <summary>
    ///  You MUST call Unload when finished with asset bundle
    /// </summary>
	public AssetBundle Bundle { get; private set; }

	private bool Unloaded { get; set; }

    public void Unload()
    {
        // Set first so that a download still in flight sees it and drops its result instead of
        // keeping a bundle nobody will free.
        Unloaded = true;
        // While a level is loading, the bundle is not unloaded here; it is queued on
        // GameController.bundlesToUnload.
        if (Application.isLoadingLevel)
        {
            Debug.LogWarning("Application.isLoadingLevel == true while BundleLoader.Unload was called for bundle " + (Bundle == null ? "(null)" : Bundle.name));
            if (Bundle != null)
            {
                GameController.bundlesToUnload.Add(Bundle);
            }
        }
        else if (Bundle != null)
        {
            // Passing true also destroys the objects that were loaded from the bundle.
            Bundle.Unload(true);
        }
    }

    /// <summary>
    /// The download started by LoadBundle(url) or LoadBundleWithVersion, polled through
    /// DownloadProgress, DownloadError and StandardBundle.
    /// </summary>
    private WWW download;

    public string BundleFullUrl { get; private set; }

    /// <summary>
    /// Null while the download runs and once it has succeeded.
    /// </summary>
    public string DownloadError
    {
        get { return download == null ? Error : download.error; }
    }

    /// <summary>
    /// From 0 to 1; 1 once the download has finished.
    /// </summary>
    public float DownloadProgress
    {
        get { return download == null ? 0f : download.progress; }
    }

    /// <summary>
    /// The downloaded bundle, null until the download is done. It is kept as Bundle, so Unload
    /// frees it.
    /// </summary>
    public AssetBundle StandardBundle
    {
        get
        {
            if (Bundle == null && !Unloaded && download != null && download.isDone)
            {
                Bundle = download.assetBundle;
            }
            return Bundle;
        }
    }

    /// <summary>
    /// Starts downloading the latest bundle at a full URL.
    /// </summary>
    public void LoadBundle(string bundleFullUrl)
    {
        StartDownload(bundleFullUrl, null);
    }

    /// <summary>
    /// Starts downloading the bundle at a full URL through the cache, at the given version.
    /// </summary>
    public void LoadBundleWithVersion(string bundleFullUrl, int version)
    {
        StartDownload(bundleFullUrl, version);
    }

    private void StartDownload(string bundleFullUrl, int? version)
    {
        BundleFullUrl = bundleFullUrl;
        download = Util.LoadFromCacheOrDownload(bundleFullUrl, version);
    }

    public static string GetFullUrlForBundleName(string bundleName)
    {
	    // Only spaces are escaped; other characters in a bundle name go into the URL unchanged.
	    string bundleUrl = Util.BundleUrl + bundleName.Replace(" ", "%20") + ".assetbundle";
		return bundleUrl;
    }

    /// <summary>
    /// Note: this may break in the editor since Caching could be disabled, e.g. when
    /// the test network is selected.  There are workarounds that will fix this if it's
    /// an issue.
    /// </summary>
    /// <param name="bundleName"></param>
    /// <param name="version"></param>
    public IEnumerator LoadBundle(string bundleName, int? version, ThreadPriority threadPriority)
    {
        if (Application.isEditor && !Application.isPlaying)
        {
            throw new System.InvalidOperationException("Don't do this in the editor");
        }

        string fullUrl = GetFullUrlForBundleName(bundleName);

        if (GameController.Instance.Listener.IsDebugLogEnabled)
        {
            Debug.Log("Loading [" + fullUrl + "], version=" + (version.HasValue ? version.Value.ToString() : "Latest"));
        }

        //if caching is on but not "ready", then we need to wait for it to be ready
        if (Caching.enabled && !Caching.ready)
        {
            Debug.LogWarning("Caching not ready yet, waiting....");
            // Counts frames so that the "still waiting" warning appears every 30 frames instead of
            // every frame.
            int i = 0;
            while (!Caching.ready)
            {
                i++;
                if (i % 30 == 0)
                {
                    Debug.LogWarning("Still waiting...");
                }
                yield return null;
            }
        }
        //if caching is off, warn...
        else if (!Caching.enabled)
        {
            Debug.LogError("Caching system is disabled!");
            //we probably want to warn the player here to re-enable caching, as it's an
            //extremely performance affecting matter.
        }

        using (var www = Util.LoadFromCacheOrDownload(fullUrl, version))
        {
            www.threadPriority = threadPriority;

            while (!www.isDone)
            {
                yield return null;
            }
            if (www.error != null)
            {
                Error = www.error;
                Debug.LogError("Failed to load bundle " + bundleName + " with error: " + Error);
                yield break;
            }

            // Unload may be called while the download is running; the check comes after the
            // download because it cannot be cancelled part way through.
            if (Unloaded)
            {
                string error =  "Trying to load asset bundle " + bundleName + " after Unload has been called";
                Debug.LogError(error);
                Error = error;
                yield break;
            }

            Bundle = www.assetBundle;

            if (Bundle == null)
            {
                // The download succeeded but gave no bundle, which is reported the same way as a
                // network error.
                Error = "Failed to load asset bundle for " + bundleName;
                Debug.LogError(Error);
                yield break;
            }
        } //using www
    } //LoadBundle
}
