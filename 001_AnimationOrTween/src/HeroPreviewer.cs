using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Photon.MmoDemo.Common;

/// <summary>
/// This class is responsible for instantiating, updating and rendering
/// a hero model into a preview (rendertexture)
/// </summary>
public class HeroPreviewer : MonoBehaviour
{
	public enum CameraMode
	{
		FullBody,
		Bust,
		BustSmall
	}

	/// <summary>
	/// Only Bust uses the default composite texture size; FullBody and BustSmall use the low size.
	/// </summary>
	private static CompositeTextureSizeEnum CompositeTextureSizeForCameraMode(CameraMode cameraMode)
	{
		switch (cameraMode)
		{
			case CameraMode.Bust:
				return CompositeTextureSizeEnum.Default;
					
			default:
				return CompositeTextureSizeEnum.Low;
		}
	}
	
	private const string heroPreviewLayer = "Model Preview UI";
	/// <summary>
	/// Both cameras draw into this one 512x512 texture, so only one camera should be active at a
	/// time.
	/// </summary>
	private const int textureWidth = 512;
	private const int textureHeight = 512;
	private const int textureDepth = 16;

	/// <summary>
	/// The preview material used for the 3D preview image
	/// </summary>
	[SerializeField]
	private Material previewMaterial;

	/// <summary>
	/// The node which contains our prevew object instance
	/// </summary>
	[SerializeField]
	private Transform previewNode;

	/// <summary>
	/// The camera rendering the preview
	/// </summary>
	[SerializeField]
	private Camera fullBodyPreviewCamera;

	/// <summary>
	/// The portrait camera rendering the preview
	/// </summary>
	[SerializeField]
	private Camera bustPreviewCamera;

	/// <summary>
	/// True once the model's equipment callback has run; CleanupPreviewer uses it to decide whether
	/// the OnSet handler still needs removing.
	/// </summary>
	private bool isEquipmentSet = false;

	public bool IsReady { get; private set; }
	public bool HasModel { get { return previewObject != null; } }
	public bool Active { get { return gameObject.activeSelf; } }

	/// <summary>
	/// WeaponPlacement rendered on the model
	/// </summary>
	public WeaponPlacement defaultWeaponPlacement = WeaponPlacement.ForceSheathed;

	/// <summary>
	/// The preview model last instantiated
	/// </summary>
	private GameObject previewObject;
	public HeroDefinition CurrHeroDef { get { return previewHeroDef; } }
	private HeroDefinition previewHeroDef;

	/// <summary>
	/// Gets the current camera mode this previewer is in
	/// </summary>
	/// <value>
	/// The current camera mode.
	/// </value>
	public CameraMode CurrCameraMode { get; private set; }

	/// <summary>
	/// Called when the hero is ready for preview.
	/// This can be used to do any Initialization that
	/// depends on the Model having finished setup
	/// </summary>
	private event System.Action HeroReadyEvent;

	#region Events

	/// <summary>
	/// Raises the awake event. Initializes logic conditions
	/// </summary>
	void Awake()
	{
		// A copy is made so that changing its mainTexture doesn't touch the serialized material
		// asset used by other previewers.
		sharedPreviewMaterial = new Material(previewMaterial);

		IsReady = false;
		isEquipmentSet = false;
		cachedHeroPreviewLayer = LayerMask.NameToLayer(heroPreviewLayer);

		// Use ARGB4444 when the device supports it, otherwise fall back on ARGB32
		RenderTextureFormat formatToUse = SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.ARGB4444) ?
			RenderTextureFormat.ARGB4444 : RenderTextureFormat.ARGB32;
		renderTexture = new RenderTexture(textureWidth, textureHeight, textureDepth,
			formatToUse, RenderTextureReadWrite.Default);

		// Both cameras see only the preview layer, which the model is moved onto after its
		// equipment is set, so the model doesn't appear in them before that.
		fullBodyPreviewCamera.cullingMask = 1 << cachedHeroPreviewLayer;
		fullBodyPreviewCamera.targetTexture = renderTexture;
		fullBodyPreviewCamera.ResetAspect();

		bustPreviewCamera.cullingMask = 1 << cachedHeroPreviewLayer;
		bustPreviewCamera.targetTexture = renderTexture;
		bustPreviewCamera.ResetAspect();

		CurrCameraMode = CameraMode.FullBody;
		// Initially deactivate to save performance
		bustPreviewCamera.gameObject.SetActive(false);
		
		sharedPreviewMaterial.mainTexture = renderTexture;
	}

	void OnDestroy()
	{
		// The render texture is unbound from the cameras and the material before it is destroyed.
		CleanupPreviewer();

		fullBodyPreviewCamera.targetTexture = null;
		bustPreviewCamera.targetTexture = null;
		sharedPreviewMaterial.mainTexture = null;

		if (renderTexture != null)
		{
			Util.SmartDestroy(renderTexture);
			renderTexture = null;
		}
	}

	#endregion

	#region Public API

	/// <summary>
	/// Initialize the previewer.
	/// Sets up the previewer to use the given material with the given camera.
	/// Previewed models will be put on the "Model Preview UI" Layer.
	/// </summary>
	/// <param name="cameraMode">Which camera to use when previewing</param>
	public void Initialize(CameraMode cameraMode, UITexture uiTexture, bool makePixelPerfect)
	{
		// A destroyed component compares equal to null in Unity, so this guards calls that arrive
		// after destruction.
		if (this == null || gameObject == null)
		{
			return;
		}

		CleanupPreviewer();

		gameObject.SetActive(true);

		CurrCameraMode = cameraMode;

		// Activate only necessary camera to save performance
		fullBodyPreviewCamera.gameObject.SetActive(cameraMode == CameraMode.FullBody);
		// BustSmall uses the bust camera too; the two modes differ only in the composite texture
		// size.
		bustPreviewCamera.gameObject.SetActive(cameraMode == CameraMode.Bust || cameraMode == CameraMode.BustSmall);

		uiTexture.material = sharedPreviewMaterial;
		uiTexture.mainTexture = renderTexture;
		if (makePixelPerfect)
		{
			uiTexture.MakePixelPerfect();
		}
	}

	public void Disable()
	{
		if (this == null || gameObject == null)
		{
			return;
		}

		gameObject.SetActive(false);
		// This would destroy all that has been loaded e.g. audios
		SpawnModel(null, null);
	}
    
	/// <summary>
	/// Cleanups the resources owned by the previewer (but doesn't destroy the rendertexture).
	/// </summary>
	private void CleanupPreviewer()
	{
		// The OnSet handler is still attached only while the model is waiting for its equipment,
		// so it is removed only in that state.
		if (previewObject != null && !IsReady && !isEquipmentSet)
		{
			var customization = previewObject.GetComponent<EquipmentCustomization>();
			if (customization != null)
			{
				customization.OnSet -= OnPreviewModelEquipmentSet;
			}
		}

		if (previewObject != null)
		{
			Util.SmartDestroy(previewObject);
			previewObject = null;
		}

		// Stops any pending OnTextureSet so an earlier model can't mark the previewer ready or run
		// an old callback.
		StopAllCoroutines();

		IsReady = false;
		isEquipmentSet = false;
		previewObject = null;
		previewHeroDef = null;
		HeroReadyEvent = null;
	}

	/// <summary>
	/// Spawns the model for a Hero Definition
	/// </summary>
	/// <param name="previewReadycallback">Called when the model is loaded for preview.</param>
	public void SpawnModel(HeroDefinition heroDef, System.Action previewReadycallback)
	{
		// Asking for the hero that is already shown and ready calls the callback at once without
		// respawning. A hero that is still loading goes through cleanup and loads again.
		if (IsReady && heroDef == previewHeroDef)
		{
			// Equipment already loaded for the same model
			if(previewReadycallback != null)
			{
				previewReadycallback();
			}
			return;
		}
		CleanupPreviewer();

		// A null definition only clears the previewer; Disable relies on this.
		if (heroDef == null)
		{
			return;
		}
		previewHeroDef = heroDef;
		HeroReadyEvent = previewReadycallback;

		PrefabSpawner.SpawnById(heroDef.Appearance.ModelId, OnPreviewModelSpawn);
	}

	/// <summary>
	/// Called when the model for a given definition has been spawned
	/// </summary>
	/// <param name="spawnedObject">Spawned model.</param>
	private void OnPreviewModelSpawn(GameObject spawnedObject)
	{
		if (this == null || gameObject == null)
		{
			return;
		}

		if (spawnedObject == null)
		{
			Debug.LogError("Failed to spawn preview object", this);
			return;
		}

		if (previewHeroDef == null)
		{
			Util.SmartDestroy(spawnedObject);
			return;
		}

		previewObject = spawnedObject;

		CharacterSoundController characterSoundController = spawnedObject.GetComponent<CharacterSoundController>();
		if (characterSoundController != null)
		{
			// The sound controller is given the hero's audio set and that set is loaded so emotes
			// can play sounds.
			characterSoundController.AudioSetId = previewHeroDef.AudioSet;
			AudioSetDefinitionController.Instance.LoadAudioSet(previewHeroDef.AudioSet);
		}

		// We need to attach custom items after the model is instantiated so the model's "awake" function
		// has been called.
		var appearance = previewHeroDef.Appearance;
		Transform t = previewObject.transform;
		t.parent = previewNode;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;

		// AppearanceModifier is used without a null check, so every hero model prefab is expected
		// to have one.
		var appearanceModifier = previewObject.GetComponent<AppearanceModifier>();
		appearanceModifier.AttachHead(appearance.HeadId);
		appearanceModifier.AttachHair(appearance.HairId);
		appearanceModifier.SetHairColor(appearance.HairColorId);
		appearanceModifier.SetSkinColor(appearance.SkinColorId);

		var equipmentCustomization = previewObject.GetComponent<EquipmentCustomization>();
		if (equipmentCustomization != null)
		{
			equipmentCustomization.CompositeTextureSize = CompositeTextureSizeForCameraMode(CurrCameraMode);
			equipmentCustomization.OnSet += OnPreviewModelEquipmentSet;
			equipmentCustomization.WeaponAnimType = previewHeroDef.WeaponAnimType;
			equipmentCustomization.WeaponPlacement = defaultWeaponPlacement;
			equipmentCustomization.SetFromEquippableDictionary(previewHeroDef.Equippables);
		}

		// Without equipment customization there is nothing to wait for
		if (equipmentCustomization == null)
		{
			OnPreviewModelEquipmentSet(null);
		}
	}

	/// <summary>
	/// Called when the preview model's equipment has been set.
	/// Moves the model onto the preview layer and marks the previewer ready at the end of the frame.
	/// </summary>
	/// <param name="equipment">Equipment.</param>
	void OnPreviewModelEquipmentSet(EquipmentCustomization equipment)
	{
		if (this == null || gameObject == null || previewObject == null)
		{
			return;
		}

		this.isEquipmentSet = true;
		NGUITools.SetLayer(previewObject, cachedHeroPreviewLayer);

		if (equipment != null)
		{
			equipment.SetEquipmentLayer(cachedHeroPreviewLayer);
		}

		// A disabled component can't start coroutines, so in that case IsReady stays false and the
		// callback doesn't run.
		if (enabled)
		{
			StartCoroutine(OnTextureSet());
		}
	}

	/// <summary>
	/// Waits until the end of the frame before reporting ready, and drops out if the model was
	/// cleaned up meanwhile.
	/// </summary>
	private IEnumerator OnTextureSet()
	{
		yield return new WaitForEndOfFrame();

		if (this == null || gameObject == null || previewObject == null)
		{
			yield break;
		}

		IsReady = true;
		if (HeroReadyEvent != null)
		{
			HeroReadyEvent();
			// Cleared after calling so each callback runs at most once per spawn.
			HeroReadyEvent = null;
		}
	}

	/// <summary>
	/// Looks for an emote animation and uses it to emote the preview hero
	/// </summary>
	/// <param name="emote">Emote.</param>
	public void EmoteHero(EmoteAnimation emote)
	{
		if (previewObject == null)
		{
			return; 
		}

		var charAnimation = previewObject.GetComponent<HumanoidCharacterAnimation>();

		if (charAnimation != null)
		{
			charAnimation.Emote(emote);
		}

		CharacterSoundController charSoundController = previewObject.GetComponent<CharacterSoundController>();
		if (charSoundController != null)
		{
			charSoundController.PlayClipForContext(Util.GetEmoteAudioContext(emote));
		}
	}
	#endregion

	private int cachedHeroPreviewLayer;
	private RenderTexture renderTexture;
	private Material sharedPreviewMaterial;
}
