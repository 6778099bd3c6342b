using System.IO;
using UnityEngine;

// helper script to be added to model previewer prefabs.  
// functions can be called right from the prefab's inspector, this is easier to use than MenuItem's which require navigating through MenuItem
public class ModelPreviewerHelper : MonoBehaviour
{
    public Camera[] cameras;
    public GameObject previewModelNode;

    /// <summary>
    /// Copies this whole object under a new root placed at the world origin.
    /// </summary>
    public void DuplicateModelToScene()
    {
        GameObject parent = new GameObject("DELETE ME MODEL PREVIEW");
        GameObject preview = Instantiate(gameObject) as GameObject;
        preview.transform.parent = parent.transform;
        preview.transform.localPosition = Vector3.zero;

        parent.transform.position = Vector3.zero;
    }

    /// <summary>
    /// Saves a PNG screenshot to a file.  Call the script right from the inspector window while its selected :D
    /// </summary>
    /// <param name="filename">Full filepath on disk in which to write our PNG.  Include the .png extension, this function does not do it for you.</param>
    /// <param name="backgroundColorOverride">Optionally override the color drawn behind any transparent pixels in our render.  Alpha values are ignored here of course.  SpriteBuilder chroma key (default) is (95,85,196,255).</param>
    public void SavePng(string filename, Color? backgroundColorOverride, int cameraIndex)
    {
        if(!Util.IsValidIndex(cameras, cameraIndex))
        {
            Debug.LogWarning("camera index " + cameraIndex + " isn't valid for cameras array if size " + cameras.Length, this);
            return;
        }

        Camera cam = cameras[cameraIndex];
        if (cam == null)
        {
            Debug.LogError("camera is null at camera index " + cameraIndex, this);
            return;
        }

        // Needs cam.targetTexture to be set. RGB24 drops alpha, so the background color fills
        // transparent areas.
        Texture2D image = new Texture2D(cam.targetTexture.width, cam.targetTexture.height, TextureFormat.RGB24, false);
        // ReadPixels reads from the active RenderTexture. It is set before the read and reset to
        // null afterwards.
        RenderTexture.active = cam.targetTexture;
        
        // The camera's own background is saved and restored, so the override affects only this
        // capture.
        Color camBackgroundColor = cam.backgroundColor;
        if (backgroundColorOverride.HasValue)
        {
            cam.backgroundColor = backgroundColorOverride.Value;
        }

        // manual render
        cam.Render();

        image.ReadPixels(new Rect(0, 0, cam.targetTexture.width, cam.targetTexture.height), 0, 0);
        image.Apply();
        RenderTexture.active = null;

        if (backgroundColorOverride.HasValue)
        {
            cam.backgroundColor = camBackgroundColor;
        }

        byte[] bytes = image.EncodeToPNG();
        // The path is used exactly as given, and any existing file there is overwritten.
        File.WriteAllBytes(filename, bytes);
    }
}
