/*
 * Downloads a compressed file through FileDownloader and raises OnLoad with its inflated text. It
 * raises OnError instead when decompression throws or yields no text, passing on the download's
 * own errors as well.
 */
using System;
using UnityEngine;

public class ZipLoader
{
    public event Action<float> OnProgressUpdate;
    public event Action<string> OnLoad;
    public event Action<string> OnError;
    private string AssetName { get; set; }

    public void Load(string assetNameWithExtension, int? version = null)
    {
        AssetName = assetNameWithExtension;
        FileDownloader loader = new FileDownloader();
        // This forwards only the handlers subscribed to this class's OnProgressUpdate and OnError
        // when Load runs. Handlers added later are not passed on, and a null event adds nothing.
        loader.OnProgressUpdate += OnProgressUpdate;
        loader.OnError += OnError;
        loader.OnLoad += OnLoaded;

        loader.Load(assetNameWithExtension, version);
    }

    private void OnLoaded(WWW www)
    {
        var bytes = www.bytes;

        string text = null;
        try
        {
            text = Zipper.UnzipString(bytes);
        }
        catch (Exception e)
        {
            Debug.LogError("Decompression error: " + e.Message);
            OnError(e.Message);
            return;
        }

        if (text == null)
        {
            var msg = "No uncompressed text found in " + AssetName;
            Debug.LogError(msg);
            OnError(msg);
            return;
        }

        OnLoad(text);
    }
}
