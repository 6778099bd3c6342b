/*
 * Downloads one file from the definition content URL and hands the result to event subscribers.
 * The class is not a MonoBehaviour, so Load creates a temporary GameObject with a CoroutineHost to
 * run DownloadFile. DownloadFile reports progress every frame, then raises OnError or OnLoad.
 */
using System;
using System.Collections;
using UnityEngine;

public class FileDownloader
{
    private GameObject tmpGo;
    public event Action<float> OnProgressUpdate;
    public event Action<WWW> OnLoad;
    public event Action<string> OnError;

    /// <summary>
    /// Note: this may break in the editor since Caching could be disabled, e.g. when
    /// the test network is selected.  There are workarounds that will fix this if it's
    /// an issue.
    /// </summary>
    /// <param name="assetNameWithExtension"></param>
    /// <param name="version"></param>
    public void Load(string assetNameWithExtension, int? version = null)
    {
        if (Application.isEditor && !Application.isPlaying)
        {
            throw new InvalidOperationException("Don't do this in the editor");
        }

        tmpGo = new GameObject(assetNameWithExtension + " loader");
        var mb = tmpGo.AddComponent<CoroutineHost>();
        mb.StartCoroutine(DownloadFile(assetNameWithExtension, version));
    }

    void Unload()
    {
        Util.SmartDestroy(tmpGo);
    }

    private IEnumerator DownloadFile(string assetNameWithExtension, int? version)
    {
        string fullUrl = Util.BaseDefinitionContentUrl + assetNameWithExtension;

        if (!version.HasValue)
        {
            // Without a version, the current tick count is appended as a query string, so each
            // request gets a distinct URL, such as the file name followed by ?ts= and the ticks.
            fullUrl += "?ts=" + DateTime.Now.Ticks;
        }

        if (GameController.Instance != null && GameController.Instance.Listener.IsDebugLogEnabled)
        {
            Debug.Log("Loading [" + fullUrl + "], version=" + (version.HasValue ? version.Value.ToString() : "Latest"));
        }

        using (var www = Util.LoadFromCacheOrDownload(fullUrl, version))
        {
            while (!www.isDone)
            {
                if (OnProgressUpdate != null)
                {
                    OnProgressUpdate(www.progress);
                }
                yield return null;
            }
            if (OnProgressUpdate != null)
            {
                OnProgressUpdate(1.0f);
            }
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogError("Error loading file (" + fullUrl + ") " + www.error);
                // OnError and OnLoad are invoked without a null check, so both need a subscriber
                // before Load is called.
                OnError(www.error);
                yield break;
            }
            // The WWW is disposed when the using block ends, so OnLoad handlers must read what
            // they need during the call.
            OnLoad(www);
            Unload();
        }
    }
}
