using System;
using UnityEngine;

using Photon.MmoDemo.Common;

/// <summary>
/// Attaches head and hair prefabs to the head bone and records the chosen ids in a
/// CharacterAppearance so they can be reattached later.
/// </summary>
public class AppearanceModifier : MonoBehaviour
{
    [SerializeField]
    private GameObject[] heads;

    [SerializeField]
    private GameObject[] hairs;

    [SerializeField]
    private Color[] skinColors;

    [SerializeField]
    private Transform headBone;

    private CharacterAppearance appearance;

    /// <summary>
    /// Created lazily so ids can be recorded before anything else sets an appearance.
    /// </summary>
    private CharacterAppearance Appearance
    {
        get
        {
            if (appearance == null)
            {
                appearance = new CharacterAppearance();
            }

            return appearance;
        }
    }

    /// <summary>Quick check if a Hair is currently attached.</summary>
    public bool IsHairAttached
    {
        get { return this.Hair != null; }
    }

    /// <summary>Count of available heads (by index).</summary>
    public int NumHeads
    {
        get { return this.heads.Length; }
    }

    /// <summary>Count of available hairs (by index).</summary>
    public int NumHairs
    {
        get { return this.hairs.Length; }
    }

    /// <summary>Count of available skin colors (by index).</summary>
    public int NumSkinColors
    {
        get { return this.skinColors.Length; }
    }


    /// <summary>Currently attached head gameobject or null.</summary>
    public GameObject Head { get; private set; }

    /// <summary>currently attached hair gameobject of null.</summary>
    public GameObject Hair { get; private set; }

    public Texture2D HeadTexture
    {
        // Throws if no head is attached; check Head first.
        get { return this.Head.renderer.material.mainTexture as Texture2D; }
    }

    public Texture2D HeadMaskTexture
    {
        get { return this.Head.renderer.material.GetTexture("_MaskTex") as Texture2D; }
    }

    public Texture2D HairTexture
    {
        get { return this.Hair.renderer.material.mainTexture as Texture2D; }
    }

    /// <summary>Attach a head to this appearance modifier.</summary>
    public void AttachHead(int index)
    {
        if (this.headBone == null)
        {
            Debug.LogError("Tried to attach a head to " + this.name + ", but it doesn't have the head bone set, skipping", this);
            return;
        }

        if (this.Head != null)
        {
            Debug.LogWarning("Head already attached to " + this.name + ", skipping", this);
            return;
        }

        if (!this.heads.IsValidIndex(index))
        {
            // Wraps the index into range even when negative, e.g. with 3 heads index 4 becomes 1
            // and index -1 becomes 2. Divides by zero when the heads array is empty.
            int newIndex = ((index % this.heads.Length) + this.heads.Length) % this.heads.Length;
            Debug.LogWarning("Tried to attach head to " + this.name + " but used an invalid index " + index + ", falling back to index " + newIndex, this);
            index = newIndex;
        }

        // Placed at the head bone's pose and then parented, so the head follows the bone.
        this.Head = (GameObject)UnityEngine.Object.Instantiate(this.heads[index], this.headBone.transform.position, this.headBone.transform.rotation);
        this.Head.transform.parent = this.headBone;
        this.Appearance.HeadId = index;
    }

    /// <summary>Attach a hair to this appearance modifier.</summary>
    public void AttachHair(int index)
    {
        if (this.headBone == null)
        {
            Debug.LogWarning("Tried to attach hair to " + this.name + ", but it doesn't have the head bone set, skipping", this);
            return;
        }

        if (this.Hair != null)
        {
            Debug.LogWarning("Trying to AttachHair when hair already exists", this);
            this.DetachHair();
        }

        // The id is stored before validation so an invalid or -1 id is still remembered; -1 means
        // no hair and is not warned about.
        this.Appearance.HairId = index;
        if (!this.hairs.IsValidIndex(index))
        {
            if (index != -1)
            {
                Debug.LogWarning("Tried to attach hair to " + this.name + " but used an invalid index " + index, this);
            }
            return;
        }

        this.Hair = (GameObject)UnityEngine.Object.Instantiate(this.hairs[index], this.headBone.transform.position, this.headBone.transform.rotation);
        this.Hair.transform.parent = this.headBone;
    }

    /// <summary>Reattach the previously attached head and color.</summary>
    public void ReAttachHead()
    {
        // Head comes first because SetSkinColor does nothing while Head is null.
        this.AttachHead(Appearance.HeadId);
        this.SetHairColor(Appearance.HairColorId);
        this.SetSkinColor(Appearance.SkinColorId);
    }

    /// <summary>Reattach the previously attached hair (and color).</summary>
    public void ReAttachHair()
    {
        this.AttachHair(Appearance.HairId);
        // Hair colour is only applied if the hair id was valid, since SetHairColor returns when no
        // hair is attached.
        this.SetHairColor(Appearance.HairColorId);
    }

    /// <summary>Destroy any currently attached hair.</summary>
    public void DetachHair()
    {
        Util.SmartDestroy(this.Hair);
    }

    /// <summary>
    /// Attempts to find an AlternateTexture for the given hair id and gets the number of available colors (0 if not found).
    /// </summary>
    /// <param name="hairId">Index of the hair for which to count alternate coloring.</param>
    /// <returns>Number of available hair colors or 0.</returns>
    public int GetNumHairColors(int hairId)
    {
        // -1 is the no-hair id; other out-of-range ids throw from the array index.
        if (hairId == -1)
        {
            return 0;
        }

        AlternateTexture alternateColorTexture = this.hairs[hairId].GetComponent<AlternateTexture>();
        if (alternateColorTexture != null)
        {
            return alternateColorTexture.AvailableTextures.Count;
        }
        Debug.Log("No alt texture found");
        return 0;
    }

    /// <summary>
    /// Replaces the original texture on the currently attached hair with an available AlternateTexture.
    /// If it does not find the hair texture, or the AlternateTexture, it silently fails.
    /// </summary>
    /// <param name="hairColorId"></param>
    public void SetHairColor(int hairColorId)
    {
        if (this.Hair == null)
        {
            return;
        }

        AlternateTexture hairAltTexture = this.Hair.GetComponent<AlternateTexture>();
        // Negative colour ids skip the texture swap but are still stored below.
        if (hairAltTexture != null && hairColorId >= 0)
        {
            Util.SetMainTextureOnPrimaryMaterial(this.Hair.renderer, hairAltTexture.AvailableTextures[hairColorId]);
        }

        this.Appearance.HairColorId = hairColorId;
    }

    /// <summary>
    /// Switches the texture of the head to an available skin color (flat color at the moment).
    /// </summary>
    /// <param name="skinColorId"></param>
    public void SetSkinColor(int skinColorId)
    {
        if (this.Head == null)
        {
            return;
        }

        // skinColorId is not range checked here and an invalid id throws before anything is
        // stored.
        this.Head.renderer.material.color = this.skinColors[skinColorId];
        // The body mesh is tinted with the same colour as the head so they match.
        SkinnedMeshRenderer skinMeshRenderer = this.GetComponentInChildren<SkinnedMeshRenderer>();
        if (skinMeshRenderer != null && skinMeshRenderer.material != null)
        {
            skinMeshRenderer.material.color = this.skinColors[skinColorId];
        }
        else
        {
            Debug.LogError("SetSkinColor() - couldn't find the Skinned Mesh Renderer, or the material is null! Perhaps the object is hidden?", this.gameObject);
        }
        
        this.Appearance.SkinColorId = skinColorId;
    }

    /// <summary>
    /// Get Character's skin color.
    /// </summary>
    /// <returns></returns>
    public Color GetSkinColor()
    {
        // Clamps out-of-range ids, e.g. id 7 with 4 colours returns colour 3, with a warning.
        // Throws when skinColors is empty.
        int colorId = Mathf.Clamp(Appearance.SkinColorId, 0, skinColors.Length - 1);
        if (colorId != Appearance.SkinColorId)
        {
            Debug.LogWarning("invalid skin color id " + Appearance.SkinColorId, this);
        }
        return this.skinColors[colorId];
    }

    /// <summary>
    /// Utility method for preset configuration.
    /// </summary>
    public void AutoPopulateTransforms()
    {
        // Editor-only setup; refuses to run in play mode.
        if (Application.isPlaying)
        {
            throw new InvalidOperationException("Should not call AutoPopulateTransforms() during the game");
        }

        this.headBone = Util.FindFirstChildTransformMatching(transform, "Node_Head");
    }
}
