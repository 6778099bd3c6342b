/*
 * Builds a character's look from a dictionary of equipped items by baking their textures into one
 * atlas and merging attached meshes into the skinned mesh. SetFromEquippableDictionary starts a
 * coroutine that clears old work, prepares an off-screen camera and render texture, queues hair
 * and head parts, then starts async asset loads and waits each frame until every requested asset
 * id has called back. Loaded textures and attachment prefabs are then drawn as staging quads in
 * front of the camera and parented to body nodes. Apply reads the render texture into a Texture2D
 * and combines meshes, either at once in the editor outside play mode or on a worker path whose
 * result Update installs.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Photon.MmoDemo.Common;

using UnityEngine;

public partial class EquipmentCustomization : MonoBehaviour
{
    /// <summary>
    /// Layer given to every staging quad so they can be kept apart from the rest of the scene while
    /// the compositing camera renders them.
    /// </summary>
    private const int EquipmentLayer = 10;

    /// <summary>
    /// Must hold a SkinnedMeshRenderer: Awake, Apply, OnDestroy and Update all treat it as one when
    /// reading or replacing its mesh.
    /// </summary>
    [SerializeField]
    private Renderer Renderer;

    [SerializeField]
    private Transform mainHand;

    [SerializeField]
    private Transform offHand;

    [SerializeField]
    private Transform leftShoulder;

    [SerializeField]
    private Transform rightShoulder;

    [SerializeField]
    private Transform leftWrist;

    [SerializeField]
    private Transform rightWrist;

    [SerializeField]
    private Transform head;

    [SerializeField]
    private Transform backNode;

    [SerializeField]
    private Transform shieldNode;

    /// <summary>
    /// Instantiated once per Prepare call and aimed at compositingTexture; it is destroyed again in
    /// Apply or CleanUp.
    /// </summary>
    [SerializeField]
    private Camera cameraPrefab;

    /// <summary>
    /// Quad used for full-size layers: the skin base and the armor-set textures for Chest, Arms,
    /// Legs and Feet.
    /// </summary>
    [SerializeField]
    private GameObject baseStagingQuadPrefab;

    /// <summary>
    /// Quad used for quarter-size atlas regions such as hair, head and merged attachments.
    /// </summary>
    [SerializeField]
    private GameObject attachableStagingQuadPrefab;

    /// <summary>
    /// When false, Prepare, AddTexture, Apply and LoadArmorSetTexture all return early, so no atlas
    /// is built and armor-set pieces are skipped.
    /// </summary>
    [SerializeField]
    private bool allowBaseTextureModifications = true;

    [SerializeField]
    private Vector3 headEquipmentAttachmentScale = Vector3.one;

    [SerializeField]
    private Vector3 shoulderEquipmentAttachmentScale = Vector3.one;

    [SerializeField]
    private Vector3 wristEquipmentAttachmentScale = Vector3.one;

    [SerializeField]
    private Vector3 mainHandEquipmentAttachmentScale = Vector3.one;

    /// <summary>
    /// Every attachment instance parented to the character, including hand, back and shield items
    /// that are never merged; ClearAttachments destroys them.
    /// </summary>
    private List<GameObject> attachments = new List<GameObject>();

    /// <summary>
    /// Armor-set textures waiting for their async loads; filled by LoadArmorSetTexture and drained
    /// after all loads finish.
    /// </summary>
    private List<TextureContext> texturesToApply = new List<TextureContext>();

    /// <summary>
    /// Attachment requests whose prefabs are still loading; each is instantiated by
    /// ApplyAttachmentContext once loading ends.
    /// </summary>
    private List<AttachmentContext> attachmentsToApply = new List<AttachmentContext>();

    /// <summary>
    /// Objects to fold into the skinned mesh, each with the atlas rectangle its UVs should be moved
    /// into.
    /// </summary>
    private List<SkinnedMeshCombinerData> CombinerNodes = new List<SkinnedMeshCombinerData>();

    /// <summary>
    /// Render target of the compositing camera; Apply copies it into finalTexture and then destroys
    /// it.
    /// </summary>
    private RenderTexture compositingTexture;
    private GameObject cameraInstance;

    /// <summary>
    /// Quads placed in front of the camera; they are kept until Apply so later renders still
    /// include them.
    /// </summary>
    private List<GameObject> textureStagingQuads = new List<GameObject>();

    public Func<EquipmentSlot, int, Texture2D> LoadTextureDelegate;
    public Func<EquipmentSlot, int, Texture2D> LoadMaskDelegate;
    public Func<int, GameObject> LoadAttachmentDelegate;

    /// <summary>
    /// Mesh the renderer had at Awake; Apply puts it back before every recombine so merges never
    /// stack on an earlier merged mesh.
    /// </summary>
    private Mesh originalMesh;

    private bool isSettingEquipment;

    public event Action<EquipmentCustomization> OnSet;

    public bool DelayCompositeTexture { get; set; }
    public CompositeTextureSizeEnum CompositeTextureSize { get; set; }
    public WeaponPlacement WeaponPlacement { get; set; }
    public Weapon.AnimType WeaponAnimType { get; set; }

    /// <summary>
    /// True once the renderer shows a texture and mesh made here, which Apply and OnDestroy may
    /// then destroy; authored assets are never destroyed while it is false.
    /// </summary>
    private bool HasRenderTextureBeenApplied { get; set; }

    private bool AllowBaseTextureModification
    {
        get { return this.allowBaseTextureModifications; }
    }

    private void Awake()
    {
        // A missing or non-skinned renderer is only logged, so originalMesh stays null and Apply
        // later skips restoring it.
        SkinnedMeshRenderer skinnedMeshRenderer = this.Renderer as SkinnedMeshRenderer;
        if (skinnedMeshRenderer == null)
        {
            Debug.LogError("Equipment Customization attached to " + this.gameObject.name + " that doesn't have a Skinned Mesh Renderer attached?", this.gameObject);
        }
        else
        {
            originalMesh = skinnedMeshRenderer.sharedMesh;
        }

        this.ClearAttachments();
    }

    /// <summary>
    /// Static, so one reference is shared by every instance; OnDestroy runs CleanUp only when it
    /// refers to the object being destroyed.
    /// </summary>
    private static EquipmentCustomization lockObj;
    private Texture2D finalTexture;
    /// <summary>
    /// Set by the combiner callback and polled in Update, which finishes the mesh on the main loop
    /// and resets it.
    /// </summary>
    private bool threadedSkinnedMeshCombiningIsFinished;

    private void OnDestroy()
    {
        // CleanUp stops the coroutine and frees the camera, render texture and quads that a
        // destroyed build would otherwise leave behind.
        if (lockObj == this)
        {
            Debug.LogWarning("Component destroyed while locked, clean up resources");
            CleanUp();
        }

        // Only objects made by Apply or Update are destroyed here; when nothing has been applied,
        // the renderer still holds shared assets.
        if (Application.isPlaying && this.HasRenderTextureBeenApplied && this.Renderer != null)
        {
            var oldTexture = this.Renderer.material.mainTexture;
            Util.SmartDestroy(oldTexture);
            var oldMesh = (this.Renderer as SkinnedMeshRenderer).sharedMesh;
            Util.SmartDestroy(oldMesh);
        }
    }

    /// <summary>
    /// Undoes a build in progress: stops the coroutine, removes attachments and queues, frees
    /// compositing objects and releases lockObj.
    /// </summary>
    private void CleanUp()
    {
        this.StopAllCoroutines();

        this.ClearAttachments();

        Util.SmartDestroy(this.compositingTexture);
        Util.SmartDestroy(this.cameraInstance);

        foreach (var quad in this.textureStagingQuads)
        {
            Util.SmartDestroy(quad);
        }
        this.textureStagingQuads.Clear();

        lockObj = null;
    }

    /// <summary>
    /// Returns at once; the look changes over later frames as assets load, and OnSet fires when it
    /// is done.
    /// </summary>
    public void SetFromEquippableDictionary(IDictionary<EquipmentSlot, Equippable> equippables)
    {
        this.StartCoroutine(this.CoSetFromEquippableDictionary(equippables));
    }

    public void HideEquipment(bool hidden)
    {
        // With no main hand node the method returns before touching the off hand or shield, so
        // nothing is hidden or shown.
        if (this.mainHand == null)
        {
            return;
        }
        foreach (Transform child in this.mainHand)
        {
            child.gameObject.SetActive(!hidden);
        }

        if (this.offHand != null)
        {
            foreach (Transform child in this.offHand)
            {
                child.gameObject.SetActive(!hidden);
            }
        }

        if (this.shieldNode != null)
        {
            foreach (Transform child in this.shieldNode)
            {
                child.gameObject.SetActive(!hidden);
            }
        }
    }

    /// <summary>
    /// Changes only objects in attachments; merged parts have been destroyed and live in the
    /// skinned mesh instead.
    /// </summary>
    public void SetEquipmentLayer(int layer)
    {
        foreach (var attachment in this.attachments)
        {
            NGUITools.SetLayer(attachment, layer);
        }
    }

    private IEnumerator CoSetFromEquippableDictionary(IDictionary<EquipmentSlot, Equippable> equippables)
    {
        // Pending asset ids; each load callback removes its own id, and the wait loop below ends
        // when the list is empty.
        List<int> assetIdsToLoad = new List<int>();

        // Queues are cleared before Prepare and UpdateAppearance add to them, so items from an
        // earlier call are not applied twice.
        this.ClearAttachments();

        // Prepare must run before anything calls AddTexture, because AddTexture renders with the
        // camera Prepare creates.
        this.Prepare();

        this.UpdateAppearance(equippables);

        foreach (KeyValuePair<EquipmentSlot, Equippable> kv in equippables)
        {
            Equippable equippable = kv.Value;
            Weapon weapon = equippable as Weapon;
            Armor armor = equippable as Armor;
            // A weapon may load both a right and a left prefab; both callbacks write into the same
            // context, which is queued only when at least one id is non-zero.
            if (weapon != null)
            {
                int attachmentId = weapon.AttachmentPrefab_MainRight;
                int attachmentId2 = weapon.AttachmentPrefab_Left;
                if (attachmentId != 0 || attachmentId2 != 0)
                {
                    AttachmentContext context = new AttachmentContext
                    {
                        Slot = kv.Key,
                        Equippable = weapon,
                        TintColor = weapon.TintColor.ToColor(),
                    };

                    if (attachmentId != 0)
                    {
                        // The id is added before LoadAsset so a callback that fires at once still
                        // finds it to remove; List.Remove drops one entry, so a repeated id needs
                        // one callback per request.
                        assetIdsToLoad.Add(attachmentId);
                        AssetLoader.Instance.LoadAsset(attachmentId, (loadedAssetId, obj) =>
                            {
                                assetIdsToLoad.Remove(loadedAssetId);
                                // A failed load leaves the object null; ApplyAttachmentContext
                                // then skips that side and the item is set up without it.
                                context.RightAttachmentObject = obj as GameObject;
                                if (obj == null)
                                {
                                    Debug.LogWarning("Failed to load right attachment bundle for equipment with assetId " + loadedAssetId, this);
                                }
                            },
                                                        LoadingType.Async);
                    }
                    if (attachmentId2 != 0)
                    {
                        assetIdsToLoad.Add(attachmentId2);
                        AssetLoader.Instance.LoadAsset(attachmentId2, (loadedAssetId, obj) =>
                            {
                                assetIdsToLoad.Remove(loadedAssetId);
                                context.LeftAttachmentObject = obj as GameObject;
                                if (obj == null)
                                {
                                    Debug.LogWarning("Failed to load left attachment bundle for equipment with assetId " + loadedAssetId, this);
                                }
                            },
                                                        LoadingType.Async);
                    }
                    this.attachmentsToApply.Add(context);
                }
            }
            else if (armor != null)
            {
                // Chest, Arms, Legs and Feet armor is painted into the atlas from armor-set
                // textures; other armor slots use only their right-hand attachment prefab.
                if (!DoesSlotUseArmorSetTextures(kv.Key))
                {
                    int attachmentId = armor.AttachmentPrefab_MainRight;
                    if (attachmentId != 0)
                    {
                        AttachmentContext context = new AttachmentContext { Slot = kv.Key, Equippable = armor, TintColor = armor.TintColor.ToColor() };
                        assetIdsToLoad.Add(attachmentId);
                        AssetLoader.Instance.LoadAsset(attachmentId, (loadedAssetId, obj) =>
                            {
                                assetIdsToLoad.Remove(loadedAssetId);
                                context.RightAttachmentObject = obj as GameObject;
                                if (obj == null)
                                {
                                    Debug.LogWarning("Failed to load right attachment bundle for equipment with assetId " + loadedAssetId, this);
                                }
                            },
                                                        LoadingType.Async);
                        this.attachmentsToApply.Add(context);
                    }
                }
                else
                {
                    this.LoadArmorSetTexture(assetIdsToLoad, armor, kv.Key);
                }
            }
        }

        // Polls once per frame; the coroutine keeps waiting until every callback has removed its
        // id, even when loads fail with a null object.
        while (assetIdsToLoad.Count > 0)
        {
            yield return null;
        }

        // Armor textures are drawn before attachments, so attachment quads render after the body
        // layers.
        foreach (TextureContext context in this.texturesToApply)
        {
            this.ApplyTexture(context.Texture, context.Mask, context.EquipmentSlot, context.TintColor);
        }

        foreach (AttachmentContext context in this.attachmentsToApply)
        {
            this.ApplyAttachmentContext(context);
        }

        // Apply needs every staging quad and combiner node queued above to be in place before it
        // reads back the render texture.
        this.Apply();

        if (this.OnSet != null)
        {
            this.OnSet(this);
        }
    }

    /// <summary>
    /// Queues hair and head as merge nodes with matching atlas quads; without an AppearanceModifier
    /// on the object nothing is added.
    /// </summary>
    private void UpdateAppearance(IDictionary<EquipmentSlot, Equippable> equippables)
    {
        AppearanceModifier appearance = this.GetComponent<AppearanceModifier>();
        if (appearance == null)
        {
            return;
        }

        // hair
        if (equippables.ContainsKey(EquipmentSlot.Hair) && equippables[EquipmentSlot.Hair].RemovesHair)
        {
            // An item that removes hair detaches it, so no hair node or hair texture is queued.
            appearance.DetachHair();
        }
        else
        {
            if (!appearance.IsHairAttached)
            {
                appearance.ReAttachHair();
            }
            if (appearance.Hair != null)
            {
                // The UV rect equals the quad offset mapped by the rule used in
                // SetupAttachmentPrefab: offset (0.25, -0.25) gives x = 0.25/2 + 0.375 = 0.5 and y
                // = -0.25/2 + 0.375 = 0.25.
                SkinnedMeshCombinerData hairCombineData = new SkinnedMeshCombinerData
                {
                    childObject = appearance.Hair,
                    parentNode = appearance.Hair.transform.parent,
                    uvRect = new Rect(0.5f, 0.25f, 0.25f, 0.25f),
                };
                CombinerNodes.Add(hairCombineData);

                this.AddTexture(
                            this.attachableStagingQuadPrefab, 
                            appearance.Hair.renderer.material.mainTexture as Texture2D, 
                            null, 
                            TextureType.Opaque,
                            Color.white,
                            new Vector3(0.25f, -0.25f, -0.1f));
            }
        }

        // head
        if (appearance.Head == null)
        {
            // The block after this runs every time, so the head is always queued for merging once
            // reattached.
            appearance.ReAttachHead();
        }
        {
            // Offset (0.75, 0.75) maps to UV origin 0.75/2 + 0.375 = 0.75, matching this rect, so
            // the head's texture and remapped UVs land in the same quarter.
            SkinnedMeshCombinerData combinerData = new SkinnedMeshCombinerData
            {
                childObject = appearance.Head,
                parentNode = appearance.Head.transform.parent,
                uvRect = new Rect(0.75f, 0.75f, 0.25f, 0.25f),
            };
            CombinerNodes.Add(combinerData);

            this.AddTexture(
                this.attachableStagingQuadPrefab,
                appearance.Head.renderer.material.mainTexture as Texture2D,
                appearance.Head.renderer.material.GetTexture("_MaskTex") as Texture2D,
                TextureType.TintedOverlay,
                appearance.Head.renderer.material.color,
                new Vector3(0.75f, 0.75f, -0.1f));
        }
    }

    /// <summary>
    /// Remove all the attachments added to the equipment customization
    /// </summary>
    private void ClearAttachments()
    {
        // The list is replaced with a new one in SetupAttachmentPrefab if it is ever null, so this
        // check only guards a call that comes first.
        if (this.attachments == null)
        {
            return;
        }

        foreach (var a in this.attachments)
        {
            Util.SmartDestroy(a);
        }

        foreach (var node in CombinerNodes)
        {
            // Merge sources are destroyed too, since after a build their geometry lives in the
            // combined mesh and they are not needed.
            UnityEngine.Object.Destroy(node.childObject);
        }
        this.CombinerNodes.Clear();

        this.attachmentsToApply.Clear();
        this.texturesToApply.Clear();
    }

    /// <summary>
    /// Sets up the compositing pipeline and draws the skin base layer first; each early return
    /// leaves later steps not done.
    /// </summary>
    private void Prepare()
    {
        if (!this.AllowBaseTextureModification)
        {
            return;
        }

        if (this.Renderer == null)
        {
            Debug.LogError("Equipment customization component on " + this.name + " needs the renderer field set for texture modifications to work", this);
            return;
        }
        var compositeTextureSize = this.GetCombinedTextureSize();
        // The render texture is sized from CompositeTextureSize, the same size Apply reads back,
        // with a 16-bit depth buffer.
        this.compositingTexture = new RenderTexture((int)compositeTextureSize.x, (int)compositeTextureSize.y, 16);
        if (this.cameraPrefab == null)
        {
            Debug.LogError("camera prefab is null on " + this.name + " when preparing for equipment customization", this);
            return;
        }
        this.cameraInstance = ((Camera)GameObject.Instantiate(this.cameraPrefab, Vector3.zero, Quaternion.identity)).gameObject;
        this.cameraInstance.GetComponent<Camera>().targetTexture = this.compositingTexture;
        // The camera targets the texture before Create is called, so its first render goes into
        // the compositing texture.
        this.compositingTexture.Create();

        AppearanceModifier appMod = this.GetComponent<AppearanceModifier>();
        if (appMod == null)
        {
            Debug.LogError("No appearance modifier component");
            return;
        }

        var baseTexture = this.Renderer.material.mainTexture as Texture2D;
        var overlayTexture = this.Renderer.material.GetTexture("_MaskTex") as Texture2D;
        if (baseTexture == null)
        {
            Debug.LogWarning("baseTexture == null in Prepare on " + this.name, this);
        }
        if (overlayTexture == null)
        {
            Debug.LogWarning("overlayTexture == null in Prepare on " + this.name, this);
        }

        // No offset is passed, so AddTexture uses the default large quad for the base layer,
        // tinted with the skin color.
        this.AddTexture(this.baseStagingQuadPrefab, baseTexture, overlayTexture, TextureType.TintedOverlay, appMod.GetSkinColor());
    }

    private void ApplyTexture(Texture2D texture, Texture2D mask, EquipmentSlot equipType, Color tintColor)
    {
        // Unrecognized slots log a warning and fall back to offset zero, so the texture is still
        // drawn, at the camera's center.
        Vector3 destOffset = this.GetDestinationOffset(equipType);
        this.AddTexture(this.baseStagingQuadPrefab, texture, mask, TextureType.Transparent, tintColor, destOffset);
    }

    private Vector3 GetDestinationOffset(EquipmentSlot slot)
    {
        switch (slot)
        {
            case EquipmentSlot.Chest:
                // Chest and Arms share a position and differ only in depth by 0.01, so the two
                // overlapping quads never sit at the same depth; Legs and Feet do the same lower
                // down.
                return new Vector3(-0.5f, 0.5f, 0.0f);
            case EquipmentSlot.Arms:
                return new Vector3(-0.5f, 0.5f, -0.01f);
            case EquipmentSlot.Legs:
                return new Vector3(-0.5f, -0.5f, 0.0f);
            case EquipmentSlot.Feet:
                return new Vector3(-0.5f, -0.5f, -0.01f);
            default:
                Debug.LogWarning("Trying to get destination texture for slot " + slot + " on " + this.name + ", which isn't valid", this);
                return Vector3.zero;
        }
    }

    private void DoSetAttachments(GameObject mainRightAttachmentObj, GameObject leftAttachmentObj,
        EquipmentSlot slot, Equippable equippable, 
        Color tintColor, bool disableSheathing = false)
    {
        // Main hand is the default attach point; SetAttachmentTransforms may replace it and fill
        // in a second point, scale, offset, rotation and atlas offset through the ref arguments.
        Transform attachPoint = this.mainHand;
        Transform altAttachPoint = null;
        Vector3 localScale = Vector3.one;
        Vector3 localOffset = Vector3.zero;
        Vector3 localRotation = Vector3.zero;
        Vector3 textureOffset = Vector3.zero;
        this.SetAttachmentTransforms(slot, ref attachPoint, ref altAttachPoint, ref localScale, 
                                     ref localOffset, ref localRotation, ref textureOffset, disableSheathing);
        if (mainRightAttachmentObj != null)
        {
            this.SetupAttachmentPrefab(
                attachPoint, 
                mainRightAttachmentObj, 
                localScale, 
                equippable.AttachmentTexture_MainRight, 
                tintColor, 
                localOffset, 
                localRotation, 
                textureOffset,
                false);

        }

        // set up left attachment
        if (altAttachPoint != null)
        {
            // Mirroring makes another copy of the right-hand object and flips its X scale,
            // ignoring any left prefab.
            if (equippable.MirrorAttachmentPrefab)
            {
                if (mainRightAttachmentObj != null)
                {
                    GameObject attachmentObj = (GameObject)GameObject.Instantiate(mainRightAttachmentObj);
                    this.SetupAttachmentPrefab(
                        altAttachPoint, 
                        attachmentObj, 
                        localScale, 
                        equippable.AttachmentTexture_MainRight, 
                        tintColor, 
                        localOffset, 
                        localRotation, 
                        textureOffset,
                        true);
                }
                else
                {
                    Debug.LogWarning("DoSetAttachments: mainRightAttachmentObj is null when trying to mirror attachments", this);
                }
            }
            else if (leftAttachmentObj != null)
            {
                this.SetupAttachmentPrefab(
                    altAttachPoint, 
                    leftAttachmentObj, 
                    localScale, 
                    equippable.AttachmentTexture_Left, 
                    tintColor, 
                    localOffset, 
                    localRotation, 
                    textureOffset,
                    true);
            }
        }
    }

    /// <summary>
    /// Parents, places, tints and tracks one attachment instance; unless it hangs on a hand, back
    /// or shield node, it is also queued for merging and its texture drawn into the atlas.
    /// </summary>
    private void SetupAttachmentPrefab(
        Transform attachPoint,
        GameObject attachmentObject,
        Vector3 localScale,
        string textureName,
        Color tintColor,
        Vector3 localOffset,
        Vector3 localRotation,
        Vector3 textureOffset,
        bool flipHorizontally)
    {
        if (!string.IsNullOrEmpty(textureName))
        {
            // The named texture must be one of the prefab's AlternateTexture entries; a missing
            // match only logs a warning and keeps the prefab's own texture.
            var texture = attachmentObject.GetComponent<AlternateTexture>().AvailableTextures.Find(x => x != null && x.name == textureName);
            if (texture == null)
            {
                Debug.LogWarning("Specified alternate texture could not be found on prefab: " + textureName + "[" + attachmentObject.name + "]", attachmentObject);
            }
            else
            {
                attachmentObject.renderer.SetMainTextureOnPrimaryMaterial(texture);
            }
        }

        attachmentObject.transform.parent = attachPoint;
        attachmentObject.transform.localPosition = localOffset;
        attachmentObject.transform.localRotation = Quaternion.Euler(localRotation);
        if (flipHorizontally)
        {
            // Negative X scale mirrors the model so a right-side prefab fits the left attach
            // point.
            Vector3 newLocalScale = new Vector3(localScale.x * -1.0f, localScale.y, localScale.z);
            attachmentObject.transform.localScale = newLocalScale;
        }
        else
        {
            attachmentObject.transform.localScale = localScale;
        }

        if (attachmentObject.renderer != null && attachmentObject.renderer.material != null)
        {
            attachmentObject.renderer.material.color = tintColor;
        }

        if (this.attachments == null)
        {
            this.attachments = new List<GameObject>();
        }
        this.attachments.Add(attachmentObject);

        // Hand, back and shield attachments stay separate objects so they can still be hidden or
        // moved, and they take no atlas space.
        if (attachPoint == this.backNode || attachPoint == this.mainHand || attachPoint == this.offHand || attachPoint == this.shieldNode)
        {
            return;
        }

        float widthPercent = 0.25f;
        float heightPercent = 0.25f;

        // Atlas rect origin is textureOffset/2 + 0.375 in each axis; for example offset (-0.25,
        // 0.25) gives a rect starting at (0.25, 0.5), each side a quarter of the atlas.
        Rect uvRect = new Rect((textureOffset.x / 2.0f) + 0.375f, (textureOffset.y / 2.0f) + 0.375f, widthPercent, heightPercent);

        this.CombinerNodes.Add(new SkinnedMeshCombinerData { childObject = attachmentObject, parentNode = attachPoint, uvRect = uvRect });

        this.AddTexture(
            this.attachableStagingQuadPrefab,
            attachmentObject.renderer.material.mainTexture as Texture2D,
            attachmentObject.renderer.material.GetTexture("_MaskTex") as Texture2D,
            TextureType.Opaque,
            tintColor,
            textureOffset
        );
    }

    /// <summary>
    /// Adds one staging quad with the shader chosen by textureType and renders the camera at once;
    /// all earlier quads still exist, so each render includes them.
    /// </summary>
    private void AddTexture(
        GameObject stagingQuadPrefab, 
        Texture2D texture, 
        Texture2D mask, 
        TextureType textureType, 
        Color tintColor, 
        Vector3? offset = null)
    {
        if (!this.AllowBaseTextureModification)
        {
            Debug.LogWarning("trying to AddTexture for something that doesn't allow texture modifications", this);
            return;
        }
        if (stagingQuadPrefab == null)
        {
            Debug.LogWarning(this.name + " doesn't have the staging quad prefab set up, can't apply equipment textures", this);
            return;
        }

        GameObject quad = (GameObject)GameObject.Instantiate(stagingQuadPrefab);
        this.textureStagingQuads.Add(quad);

        // A null offset means a full layer: the quad is stretched to twice its height and placed
        // at (-0.5, 0, 0.1) from the camera point.
        if (offset == null)
        {
            quad.transform.localScale = new Vector3(1.0f, 2.0f, 1.0f);
            offset = new Vector3(-0.5f, 0.0f, 0.1f);
        }

        quad.layer = EquipmentLayer;
        switch (textureType)
        {
            case TextureType.Transparent:
                quad.renderer.material.shader = Shader.Find("Custom/Masked Tint Alpha");
                break;
            case TextureType.TintedOverlay:
                quad.renderer.material.shader = Shader.Find("Custom/Tinted Unlit Overlay");
                break;
            case TextureType.Opaque:
                quad.renderer.material.shader = Shader.Find("Custom/Masked Tint Unlit");
                break;
            default:
                Debug.LogError("unknown equipment customization texture type " + textureType, this);
                break;
        }
        // Null texture or mask values from failed loads are passed straight to the material.
        quad.renderer.material.SetTexture("_MainTex", texture);
        quad.renderer.material.SetTexture("_MaskTex", mask);
        quad.renderer.material.SetColor("_Color", tintColor);

        // Quads are placed relative to (0, 0, 2), so an offset of (-0.5, 0.5, 0) puts a quad at
        // (-0.5, 0.5, 2).
        Vector3 cameraPosition = new Vector3(0, 0, 2.0f);
        quad.transform.position = cameraPosition + offset.Value;
        // The quad is turned 180 degrees about up so its front faces back along the Z axis.
        quad.transform.Rotate(UnityEngine.Vector3.up, 180, Space.Self);


        this.cameraInstance.camera.Render();
    }

    private void Apply()
    {
        if (!this.AllowBaseTextureModification)
        {
            return;
        }

        // Textures and meshes from an earlier build are destroyed first, so repeated builds do not
        // leak them.
        if (Application.isPlaying && this.HasRenderTextureBeenApplied)
        {
            var oldTexture = this.Renderer.material.mainTexture;
            Util.SmartDestroy(oldTexture);
            var oldMesh = ((SkinnedMeshRenderer)this.Renderer).sharedMesh;
            Util.SmartDestroy(oldMesh);
            this.HasRenderTextureBeenApplied = false;
        }

        // ReadPixels reads from the active render texture, so it must be set before the read and
        // cleared right after.
        RenderTexture.active = this.compositingTexture;

        var compositeTextureSize = this.GetCombinedTextureSize();
        var writeToMipMaps = false;
        // RGB24 with no mip maps, so the baked atlas has no alpha channel.
        this.finalTexture = new Texture2D((int)compositeTextureSize.x, (int)compositeTextureSize.y, TextureFormat.RGB24, writeToMipMaps);
        this.finalTexture.ReadPixels(new Rect(0, 0, compositeTextureSize.x, compositeTextureSize.y), 0, 0);
        RenderTexture.active = null;
        // Texture2D.Apply uploads the pixels read into CPU memory to the GPU copy.
        this.finalTexture.Apply();

        this.Renderer.material.shader = Shader.Find("Custom/VertexLit ShowThrough");
        this.Renderer.material.color = Color.white; // this color was causing a tint
        // Restoring the authored mesh makes the combiner start from the original geometry, not
        // from a mesh merged earlier.
        if (this.originalMesh != null)
        {
            ((SkinnedMeshRenderer)this.Renderer).sharedMesh = this.originalMesh;
        }

        // Compositing objects are freed before combining begins, so a later Prepare starts with a
        // new camera and texture.
        Util.SmartDestroy(this.compositingTexture);
        Util.SmartDestroy(this.cameraInstance);

        foreach (var quad in this.textureStagingQuads)
        {
            quad.renderer.enabled = false;
            Util.SmartDestroy(quad);
        }
        this.textureStagingQuads.Clear();

        // the final texture is split into rects for the main body on the left 0-0.5 and the equipped parts on the right 0.5-1
        Rect originalMeshCutRect = new Rect(0f, 0f, 0.5f, 1f);

        if (Application.isEditor && !Application.isPlaying)
        {
            // Do not do threaded skinned mesh mergering if we are in the editor.  
            // It sometimes causes the editor to crash and is not needed as it is rarely slow enough
            // to get that boost.  
            this.HasRenderTextureBeenApplied = true;
            this.Renderer.SetMainTextureOnPrimaryMaterial(this.finalTexture);
            this.finalTexture = null;

            SkinnedMeshCombiner.CombineChildren(this.gameObject, originalMeshCutRect, CombinerNodes);
        }
        else
        {
            // The texture is kept in finalTexture and applied in Update with the mesh, so both
            // change on the same frame.
            SkinnedMeshCombiner.ThreadedCombineChildren(this.gameObject, originalMeshCutRect, CombinerNodes, SkinnedMeshCombinerCompletionCallback);
        }
    }

    private SkinnedMeshCombiner.MeshConstructionData newMeshConstructionData;
    /// <summary>
    /// Stores the result and raises a flag; building the Mesh is left to Update so Unity objects
    /// are created on the main loop.
    /// </summary>
    private void SkinnedMeshCombinerCompletionCallback(SkinnedMeshCombiner.MeshConstructionData meshConstructionData)
    {
        this.newMeshConstructionData = meshConstructionData;
        this.threadedSkinnedMeshCombiningIsFinished = true;
    }
    /// <summary>
    /// Finishes a threaded combine: installs the new mesh and baked texture, then destroys the
    /// merge source objects.
    /// </summary>
    private void Update()
    {
        if (this.threadedSkinnedMeshCombiningIsFinished)
        {
            // This finds the first SkinnedMeshRenderer on the object or its children, which need
            // not be the Renderer field.
            SkinnedMeshRenderer renderer = this.gameObject.GetComponentInChildren<SkinnedMeshRenderer>();
            renderer.sharedMesh = this.newMeshConstructionData.CreateMesh();
            
            this.HasRenderTextureBeenApplied = true;

            this.Renderer.SetMainTextureOnPrimaryMaterial(this.finalTexture);
            this.finalTexture = null;

            foreach (var node in CombinerNodes)
            {
                Util.SmartDestroy(node.childObject);
            }
            this.threadedSkinnedMeshCombiningIsFinished = false;
        }
    }

    /// <summary>
    /// High gives 512x512, Low 256x256; Default and any other value ask Util.UseLowResolution to
    /// pick between the two.
    /// </summary>
    private Vector2 GetCombinedTextureSize()
    {
        switch (CompositeTextureSize)
        {
            case CompositeTextureSizeEnum.High:
                return new Vector2(512, 512);
            case CompositeTextureSizeEnum.Low:
                return new Vector2(256, 256);
            case CompositeTextureSizeEnum.Default:
            default:
                return Util.UseLowResolution() ? new Vector2(256, 256) : new Vector2(512, 512);
        }
    }

    /// <summary>
    /// Queues one armor-set texture plus an optional mask for the atlas; the context goes on
    /// texturesToApply before its loads end and is filled in by their callbacks.
    /// </summary>
    private void LoadArmorSetTexture(List<int> assetIdsToLoad, Armor armor, EquipmentSlot equipSlot)
    {
        if (!this.AllowBaseTextureModification)
        {
            Debug.LogWarning(this.name + " is trying to set a texture modification armor piece but base texture modifications are disabled on this object", this);
            return;
        }

        // this is a texture-based armor piece, so find the appropriate texture and tint color and send them along to our texture list
        // for loading and subsequent merging later
        var armorSetId = armor.ArmorSetId;
        var textureId = GetEquipmentTextureAssetId(equipSlot, armorSetId);
        // A zero id means no texture for this set and slot, so nothing is queued and no mask is
        // loaded.
        if (textureId == 0)
        {
            Debug.LogError("Undefined texture path for set ID " + armorSetId + " and slot " + equipSlot, this);
            return;
        }

        TextureContext context = new EquipmentCustomization.TextureContext(equipSlot, armor.TintColor.ToColor());
        assetIdsToLoad.Add(textureId);
        this.texturesToApply.Add(context);
        AssetLoader.Instance.LoadAsset(textureId,
                                        (loadedAssetId, obj) =>
                                        {
                                            assetIdsToLoad.Remove(loadedAssetId);
                                            if (obj == null)
                                            {
                                                Debug.Log("Failed to load texture for equipment: " + loadedAssetId);
                                            }
                                            context.Texture = obj as Texture2D;
                                        },
                                        LoadingType.Async);

        var maskId = GetEquipmentMaskAssetId(equipSlot, armorSetId);

        // A zero mask id is allowed: the texture is applied with a null mask.
        if (maskId != 0)
        {
            assetIdsToLoad.Add(maskId);
            AssetLoader.Instance.LoadAsset(maskId,
                                            (loadedAssetId, obj) =>
                                            {
                                                assetIdsToLoad.Remove(loadedAssetId);
                                                context.Mask = obj as Texture2D;
                                                if (obj == null)
                                                {
                                                    Debug.Log("Failed to load texture mask for equpiment: " + loadedAssetId);
                                                }
                                            },
                                            LoadingType.Async);
        }
    }

    /// <summary>
    /// Same loading pattern as the weapon branch of the coroutine, but with the tint color and
    /// DisableSheathing passed in by the caller.
    /// </summary>
    private void LoadAttachments(List<int> assetIdsToLoad, Equippable equippable, EquipmentSlot slot, Color tintColor, bool disableSheathing = false)
    {
        int attachmentId = equippable.AttachmentPrefab_MainRight;
        int attachmentId2 = equippable.AttachmentPrefab_Left;
        if (attachmentId == 0 && attachmentId2 == 0)
        {
            return;
        }

        AttachmentContext context = new EquipmentCustomization.AttachmentContext
        {
            Slot = slot,
            Equippable = equippable,
            TintColor = tintColor,
            DisableSheathing = disableSheathing,
        };

        if (attachmentId != 0)
        {
            assetIdsToLoad.Add(attachmentId);
            AssetLoader.Instance.LoadAsset(attachmentId, (loadedAssetId, obj) =>
            {
                assetIdsToLoad.Remove(loadedAssetId);

                context.RightAttachmentObject = obj as GameObject;
                if (obj == null)
                {
                    Debug.LogWarning("Failed to load right attachment bundle for equipment with assetId " + loadedAssetId, this);
                }
            },
                                        LoadingType.Async);
        }
        if (attachmentId2 != 0)
        {
            assetIdsToLoad.Add(attachmentId2);
            AssetLoader.Instance.LoadAsset(attachmentId2, (loadedAssetId, obj) =>
            {
                assetIdsToLoad.Remove(loadedAssetId);

                context.LeftAttachmentObject = obj as GameObject;
                if (obj == null)
                {
                    Debug.LogWarning("Failed to load left attachment bundle for equipment with assetId " + loadedAssetId, this);
                }
            },
                                        LoadingType.Async);
        }

        this.attachmentsToApply.Add(context);
    }

    /// <summary>
    /// These four slots are also the only ones GetDestinationOffset and the two asset-id lookups
    /// handle.
    /// </summary>
    public static bool DoesSlotUseArmorSetTextures(EquipmentSlot equipType)
    {
        return equipType == EquipmentSlot.Chest || equipType == EquipmentSlot.Legs || equipType == EquipmentSlot.Arms || equipType == EquipmentSlot.Feet;
    }

    public static int GetEquipmentTextureAssetId(EquipmentSlot equipType, int armorSetId)
    {
        // An unknown set id returns 0, which LoadArmorSetTexture treats as no texture.
        ArmorSet armorSetDef = ArmorSetDefinitionController.Instance.FindById(armorSetId);
        if (armorSetDef == null)
        {
            Debug.LogWarning("couldn't find armor set definition " + armorSetId);
            return 0;
        }

        switch (equipType)
        {
            case EquipmentSlot.Chest:
                return armorSetDef.ChestTextureAssetId;
            case EquipmentSlot.Legs:
                return armorSetDef.LegsTextureAssetId;
            case EquipmentSlot.Arms:
                return armorSetDef.ArmsTextureAssetId;
            case EquipmentSlot.Feet:
                return armorSetDef.FeetTextureAssetId;
            default:
                Debug.LogError("Unrecognized texture-based equipment type: " + equipType);
                return 0;
        }
    }

    /// <summary>
    /// Returns 0 for an unknown set or slot; LoadArmorSetTexture then loads no mask.
    /// </summary>
    public static int GetEquipmentMaskAssetId(EquipmentSlot equipType, int armorSetId)
    {
        ArmorSet armorSetDef = ArmorSetDefinitionController.Instance.FindById(armorSetId);
        if (armorSetDef == null)
        {
            Debug.LogWarning("couldn't find armor set definition " + armorSetId);
            return 0;
        }

        switch (equipType)
        {
            case EquipmentSlot.Chest:
                return armorSetDef.ChestMaskAssetId;
            case EquipmentSlot.Legs:
                return armorSetDef.LegsMaskAssetId;
            case EquipmentSlot.Arms:
                return armorSetDef.ArmsMaskAssetId;
            case EquipmentSlot.Feet:
                return armorSetDef.FeetMaskAssetId;
            default:
                Debug.LogError("Unrecognized texture-based equipment type: " + equipType);
                return 0;
        }
    }

    private void ApplyAttachmentContext(AttachmentContext context)
    {
        // Loaded prefabs are instantiated here, so the loaded objects stay untouched and each
        // build places its own copies.
        GameObject mainRightAttachmentObj = context.RightAttachmentObject != null ? (GameObject)GameObject.Instantiate(context.RightAttachmentObject) : null;
        GameObject leftAttachmentObj = context.LeftAttachmentObject != null ? (GameObject)GameObject.Instantiate(context.LeftAttachmentObject) : null;
        this.DoSetAttachments(mainRightAttachmentObj, leftAttachmentObj, context.Slot, context.Equippable, context.TintColor, context.DisableSheathing);
    }

    /// <summary>
    /// Holds one armor-set layer while it loads; slot and tint are fixed when it is made, and the
    /// texture and mask are set by load callbacks.
    /// </summary>
    private class TextureContext
    {
        public TextureContext(EquipmentSlot equipmentSlot, Color tintColor)
        {
            this.EquipmentSlot = equipmentSlot;
            this.TintColor = tintColor;
        }

        public Texture2D Texture { get; set; }
        public Texture2D Mask { get; set; }
        public EquipmentSlot EquipmentSlot { get; private set; }
        public Color TintColor { get; private set; }
    }

    /// <summary>
    /// Holds one attachment request while its prefabs load; callbacks set the right and left
    /// objects, and a null means that side failed or was not requested.
    /// </summary>
    private class AttachmentContext
    {
        public GameObject RightAttachmentObject { get; set; }
        public GameObject LeftAttachmentObject { get; set; }
        public EquipmentSlot Slot { get; set; }
        public Equippable Equippable { get; set; }
        public Color TintColor { get; set; }
        public bool DisableSheathing { get; set; }
    }
}
