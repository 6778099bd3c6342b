/*
 * Downloads an image into the UITexture on the same GameObject, in a Start coroutine that reads
 * uriName. The extension method adds the component and sets uriName in one call, and Unity runs
 * Start on a later frame, so the URL set after AddComponent is the one used. Only absolute http,
 * https or file addresses are fetched; anything else does nothing and logs nothing. A failed
 * request, a null texture or an 8x8 image equal to the reference table is logged and not shown.
 * The component owns the downloaded texture and destroys it when it is destroyed itself.
 */
using System;
using System.Collections;
using UnityEngine;

[RequireComponent (typeof (UITexture))]
public class RenbedorDownloadTexture : MonoBehaviour
{
    /// <summary>
    /// Raised at most once per component, and only after a valid texture has been applied; the
    /// subscriber list is cleared right after the call.
    /// </summary>
    public event Action onDownloadCompleted;

    // Url to download from
    public string uriName = string.Empty;

    // For some reason at times ErrorTexture is passed as a valid texture after downloading (and isn't null).
    // To combat that I'm comparing the downloaded texture with the default 8x8 error texture grid
    // and not setting the UITexture if it's found.
    private static readonly Color32[] errorTexture = new Color32[]
    {
        new Color32() { r = 255, g = 255, b = 255, a = 255 },
        new Color32() { r = 255, g = 255, b = 255, a = 255 },
        new Color32() { r = 255, g = 255, b = 255, a = 255 },
        new Color32() { r = 255, a = 255 },
        new Color32() { r = 255, a = 255 },
        new Color32() { r = 255, g = 255, b = 255, a = 255 },
        new Color32() { r = 255, g = 255, b = 255, a = 255 },
        new Color32() { r = 255, g = 255, b = 255, a = 255 },

        new Color32() { r = 255, g = 255, b = 255, a = 255 },
        new Color32() { r = 255, g = 255, b = 255, a = 255 },
        new Color32() { r = 255, g = 255, b = 255, a = 255 },
        new Color32() { r = 255, a = 255 },
        new Color32() { r = 255, a = 255 },
        new Color32() { r = 255, g = 255, b = 255, a = 255 },
        new Color32() { r = 255, g = 255, b = 255, a = 255 },
        new Color32() { r = 255, g = 255, b = 255, a = 255 },

        new Color32() { r = 255, g = 255, b = 255, a = 255 },
        new Color32() { r = 255, g = 255, b = 255, a = 255 },
        new Color32() { r = 255, g = 255, b = 255, a = 255 },
        new Color32() { r = 255, g = 255, b = 255, a = 255 },
        new Color32() { r = 255, g = 255, b = 255, a = 255 },
        new Color32() { r = 255, g = 255, b = 255, a = 255 },
        new Color32() { r = 255, g = 255, b = 255, a = 255 },
        new Color32() { r = 255, g = 255, b = 255, a = 255 },

        new Color32() { r = 255, g = 255, b = 255, a = 255 },
        new Color32() { r = 255, g = 255, b = 255, a = 255 },
        new Color32() { r = 255, g = 255, b = 255, a = 255 },
        new Color32() { r = 255, a = 255 },
        new Color32() { r = 255, a = 255 },
        new Color32() { r = 255, g = 255, b = 255, a = 255 },
        new Color32() { r = 255, g = 255, b = 255, a = 255 },
        new Color32() { r = 255, g = 255, b = 255, a = 255 },

        new Color32() { r = 255, g = 255, b = 255, a = 255 },
        new Color32() { r = 255, g = 255, b = 255, a = 255 },
        new Color32() { r = 255, g = 255, b = 255, a = 255 },
        new Color32() { r = 255, g = 255, b = 255, a = 255 },
        new Color32() { r = 255, a = 255 },
        new Color32() { r = 255, a = 255 },
        new Color32() { r = 255, g = 255, b = 255, a = 255 },
        new Color32() { r = 255, g = 255, b = 255, a = 255 },

        new Color32() { r = 255, g = 255, b = 255, a = 255 },
        new Color32() { r = 255, a = 255 },
        new Color32() { r = 255, a = 255 },
        new Color32() { r = 255, g = 255, b = 255, a = 255 },
        new Color32() { r = 255, g = 255, b = 255, a = 255 },
        new Color32() { r = 255, a = 255 },
        new Color32() { r = 255, a = 255 },
        new Color32() { r = 255, g = 255, b = 255, a = 255 },

        new Color32() { r = 255, g = 255, b = 255, a = 255 },
        new Color32() { r = 255, a = 255 },
        new Color32() { r = 255, a = 255 },
        new Color32() { r = 255, g = 255, b = 255, a = 255 },
        new Color32() { r = 255, g = 255, b = 255, a = 255 },
        new Color32() { r = 255, a = 255 },
        new Color32() { r = 255, a = 255 },
        new Color32() { r = 255, g = 255, b = 255, a = 255 },

        new Color32() { r = 255, g = 255, b = 255, a = 255 },
        new Color32() { r = 255, g = 255, b = 255, a = 255 },
        new Color32() { r = 255, a = 255 },
        new Color32() { r = 255, a = 255 },
        new Color32() { r = 255, a = 255 },
        new Color32() { r = 255, a = 255 },
        new Color32() { r = 255, g = 255, b = 255, a = 255 },
        new Color32() { r = 255, g = 255, b = 255, a = 255 },
    };

    // Texture that's been downloaded
    private Texture2D mTexture;

    /// <summary>
    /// Declaring Start as IEnumerator makes Unity run it as a coroutine, so it can yield until the
    /// request completes.
    /// </summary>
    private IEnumerator Start()
    {
        Uri uriResult;
        // A relative path, an empty string or any other scheme fails this test and skips the
        // download silently.
        if (!string.IsNullOrEmpty(this.uriName) 
            && Uri.TryCreate(this.uriName, UriKind.Absolute, out uriResult)
            && ((uriResult.Scheme == Uri.UriSchemeHttp) 
                || (uriResult.Scheme == Uri.UriSchemeHttps)
                || (uriResult.Scheme == Uri.UriSchemeFile)))
        {
            using (var www = new WWW(uriName)) 
            {
                yield return www;
                if(string.IsNullOrEmpty(www.error)) 
                {
                    mTexture = www.texture;
                    if (mTexture != null) 
                    {
                        // The size check comes first, so pixels are read only for 8x8 images; the
                        // table comparison is then exact in every channel.
                        if ((mTexture.width == 8) && (mTexture.height == 8) && IsErrorTexture(mTexture.GetPixels32())) 
                        {
                            Debug.LogError("An error texture was downloaded from: " + www.url);
                            // The texture is destroyed here because this component owns it;
                            // setting mTexture to null keeps OnDestroy from destroying it a second
                            // time.
                            Destroy(mTexture);
                            mTexture = null;
                        } 
                        else 
                        {
                            UITexture uiTexture = gameObject.GetComponent<UITexture>(); 
                            uiTexture.mainTexture = mTexture;
                            NGUITools.SetActive(uiTexture.gameObject, true);

                            // Once the texture has been downloaded alert interested classes.
                            if (onDownloadCompleted != null)
                            {
                                onDownloadCompleted();
                                onDownloadCompleted = null;
                            }
                        } 
                    } 
                    else 
                    {
                        Debug.LogError("Null texture was found from: " + www.url);
                    }
                } 
                else 
                {
                    Debug.LogError("WWW error from " + www.url + " | " + www.error);
                }   
            }
        }
    }

    void OnDestroy()
    {
        // Textures created at runtime are not released when the component goes away, so the kept
        // texture is destroyed here.
        if (mTexture != null)
        {
            Destroy(mTexture);
        }
    }

    /// <summary>
    /// Returns true only when data has exactly as many pixels as the reference table and every
    /// pixel matches its counterpart in r, g, b and a; the first mismatch returns false. A null
    /// array throws.
    /// </summary>
    public static bool IsErrorTexture(Color32[] data)
    {
        // Example: a 16x16 image has 256 pixels rather than the table's 64, so it returns false at
        // once.
        if (data.Length != errorTexture.Length)
        {
            return false;
        }

        for (var i = 0; i < errorTexture.Length; i++)
        {
            if ((data[i].r != errorTexture[i].r) || (data[i].g != errorTexture[i].g) || (data[i].b != errorTexture[i].b) || (data[i].a != errorTexture[i].a)) {
                return false;
            }
        }

        return true;
    }
}

public static class DownloadTextureExtension {
    /// <summary>
    /// Each call adds another downloader component, so calling it twice on the same UITexture
    /// starts two downloads. The caller can subscribe to onDownloadCompleted on the returned
    /// component before the download starts on a later frame.
    /// </summary>
    public static RenbedorDownloadTexture DownloadTexture(this UITexture uiTexture, string url) 
    {
        RenbedorDownloadTexture downloader = uiTexture.gameObject.AddComponent<RenbedorDownloadTexture>();
        downloader.uriName = url;
        return downloader;
    }
}
