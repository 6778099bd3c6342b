/*
 * Owns the visual model of a game item and drives its animation, sound, spell effects and floating
 * combat text from item property changes and server events. SpawnModel loads a prefab by id
 * through PrefabSpawner, whose callback may run later; OnSpawn then parents the model, caches its
 * components, initialises them with Item and registers observers, which RemoveModelObservers takes
 * off again when DestroyModelObject tears the model down. Item must be assigned by a subclass
 * before the model spawns, since OnSpawn reads it throughout. While online, Start subscribes to
 * spell-cast and passive-spell events and OnDestroy unsubscribes under the same condition. Most
 * public reaction methods do nothing until a model exists, and subclasses supply DoOnDeath and may
 * extend the virtual hooks.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;

public abstract class ItemModelResponder : MonoBehaviour
{
    #region Constants
    /// <summary>
    /// Compared against Time.time in OnDamageTaken, so the unit is seconds; because Awake seeds the
    /// timer, no pain reaction can play in the first 1.5 seconds after this component wakes.
    /// </summary>
    const float minimumTimeBetweenPainReactions = 1.5f; // Minimum time between certain events, like taking damage, that can cause pain reactions
    #endregion

    #region Configuration
    /// <summary>
    /// Instantiated lazily by AddCombatTextObject, which uses the CombatText component on it
    /// without a null check, so the prefab must carry one.
    /// </summary>
    [SerializeField] GameObject combatTextPrefab;
    #endregion

    #region Properties
    /// <summary>
    /// Set by OnSpawn and cleared by DestroyModelObject; ModelSpawned is simply a non-null test on
    /// it.
    /// </summary>
    public GameObject ModelObject { get; private set; }
    public Item Item { get; protected set; }
    /// <summary>
    /// Pairs OnDeath with OnRevive: OnDeath sets it and OnRevive clears it, and each logs a warning
    /// and returns when called in the wrong state.
    /// </summary>
    public bool HasDied { get; private set; }
    public CharacterSoundController CharacterSounds { get; protected set; }

    /// <summary>
    /// Created on first access so it can be reached before any model exists; OnSpawn assigns its
    /// Value only as its last step, after the model is parented and all its components are
    /// initialised.
    /// </summary>
    BroadcastingProperty<GameObject, ItemModelResponder> modelObjectProperty;
    public BroadcastingProperty<GameObject, ItemModelResponder> ModelObjectProperty
    {
        get
        {
            if (modelObjectProperty == null)
            {
                modelObjectProperty = new BroadcastingProperty<GameObject, ItemModelResponder>(this);
            }

            return modelObjectProperty;
        }
    }

    protected CharacterEffectController CharacterEffects { get; private set; }
    protected CharacterAnimation CharacterAnimation { get; private set; }
    /// <summary>
    /// Null both when there is no animation component and when the animation is not the humanoid
    /// kind; the pickup, throw and cancel-carry paths check for this.
    /// </summary>
    HumanoidCharacterAnimation HumanoidCharacterAnimation
    {
        get { return CharacterAnimation as HumanoidCharacterAnimation; }
    }
    AffinityMaterialSwapper AffinityMaterialSwapper { get; set; }
    #endregion

    // Member variables
    GameObject carriedThrowableItem;
    /// <summary>
    /// The carried throwable hangs from the right hand node; on throw it moves into this field, is
    /// detached from the hand and lives until the tween completes.
    /// </summary>
    GameObject thrownThrowableItem;
    /// <summary>
    /// Parented to the back node by SpawnCarriableItem and released by OnCarriableItemDropped.
    /// </summary>
    GameObject carriedCarriableItem;
    CombatText combatText;
    /// <summary>
    /// Falls back to the enum's default value when no animation component exists, so
    /// PlayAttackSound always receives a value.
    /// </summary>
    Weapon.AnimType CurrentWeaponAnimType { get { return CharacterAnimation != null ? CharacterAnimation.CurrentWeaponAnimType : default(Weapon.AnimType); } }

    /// <summary>
    /// Time.time of the last pain reaction that actually played; skipped hits do not update it.
    /// </summary>
    float timeOfLastPainReact = 0;
    /// <summary>
    /// Instance ids of the renderers switched to the loading shader in OnSpawn, so OnEquipmentReady
    /// restores exactly those; the list is only created when the model has an
    /// EquipmentCustomization.
    /// </summary>
    List<int> modifiedShaderInstanceIds;

    protected bool ModelSpawned { get { return ModelObject != null; } }

    protected abstract void DoOnDeath();

    protected virtual void Awake()
    {
        // Seeding with the current time rather than zero makes the first damage reaction wait the
        // full cooldown.
        timeOfLastPainReact = Time.time;
    }

    protected virtual void Start()
    {
        // Server events exist only online; OnDestroy tests the same Offline flag, so subscription
        // and unsubscription stay matched.
        if (!GameController.Instance.Offline)
        {
            GameController.Instance.Game.ServerEvents.SpellCast += OnSpellCast;
            GameController.Instance.Game.ServerEvents.PassiveSpellCast += OnPassiveSpellCast;
        }
    }

    protected virtual void OnDestroy()
    {
        // The model is torn down before the event unsubscription, and its observers are removed
        // while ModelObject is still set.
        DestroyModelObject();

        if (!GameController.Instance.Offline)
        {
            GameController.Instance.Game.ServerEvents.SpellCast -= OnSpellCast;
            GameController.Instance.Game.ServerEvents.PassiveSpellCast -= OnPassiveSpellCast;
        }
    }

    /// <summary>
    /// Safe to call repeatedly: with no model it returns at once, and after a teardown ModelObject
    /// is null.
    /// </summary>
    protected void DestroyModelObject()
    {
        if (ModelObject == null)
        {
            return;
        }

        // Only remote players' models are reported, keyed by Item.Id, matching the spawn report in
        // OnSpawn.
        if (IsRemotePlayer && GameController.Instance.PlayerComponent != null)
        {
            GameController.Instance.PlayerComponent.POIController.OnRemotePlayerModelDestroyed(Item.Id);
        }

        DestroyCombatText();

        // Must run before ModelObject is cleared, because RemoveModelObservers calls GetComponent
        // on it.
        RemoveModelObservers();

        Destroy(ModelObject);
        // Unity destroys the object at the end of the frame, so the reference is cleared
        // immediately to make ModelSpawned false right away.
        ModelObject = null;
    }

    /// <summary>
    /// Runs after the frame's animation updates, so each held item follows its bone's position
    /// while its world rotation is forced back to identity every frame.
    /// </summary>
    void LateUpdate()
    {
        if (carriedThrowableItem != null)
        {
            carriedThrowableItem.transform.rotation = Quaternion.identity;
        }

        if (carriedCarriableItem != null)
        {
            carriedCarriableItem.transform.rotation = Quaternion.identity;
        }
    }

    /// <summary>
    /// Blocks a second load while one is pending; the load callback clears it, including when the
    /// load fails, so a retry is then possible.
    /// </summary>
    bool isSpawningModel = false;
    protected void SpawnModel(int modelId)
    {
        if (isSpawningModel)
        {
            Debug.LogWarning("Trying to spawn a model twice?", this);
            return;
        }
        isSpawningModel = true;

        // A replacement model is requested only after the current one and its observers are gone.
        if (ModelObject != null)
        {
            // if we already have one object, destroy it
            DestroyModelObject();
        }

        // Captured at call time: GetPos and GetRot return the live transform, but fall back to
        // these values once this component is destroyed, which Unity's overloaded == reports as
        // this == null.
        Vector3 pos = transform.position;
        Quaternion rot = transform.rotation;
        Func<Vector3> GetPos = delegate()
        {
            if (this == null || transform == null)
            {
                return pos;
            }

            return transform.position;
        };

        Func<Quaternion> GetRot = delegate()
        {
            if (this == null || transform == null)
            {
                return rot;
            }

            return transform.rotation;
        };

        // The callback may run after this component is gone, so its first step checks this == null
        // before touching any member.
        PrefabSpawner.SpawnById(modelId,
                                delegate(GameObject spawnedObject)
                                {
                                    // Destroying the freshly loaded object keeps it from being
                                    // left behind in the scene with no owner.
                                    if (this == null)
                                    {
                                        Debug.Log("Seems like the model was loaded async but the " +
                                                  "object was destroyed before then, bailing");
                                        Destroy(spawnedObject);
                                        return;
                                    }
                                    // Cleared before the null check, so a failed load still allows
                                    // another SpawnModel call.
                                    isSpawningModel = false;

                                    if (spawnedObject == null)
                                    {
                                        // Item.Text may not have arrived yet, so the warning uses
                                        // a placeholder instead of reading an unset value.
                                        string text = Item.Text.HasBeenSet ? Item.Text.Value : "UNKNOWN";
                                        Debug.LogWarning("couldn't load model " + modelId + " for " + text + " (" + name + ")", this);
                                        return;
                                    }

                                    OnSpawn(spawnedObject);
                                },
                                GetPos,
                                GetRot);
    }

    /// <summary>
    /// Mirrors OnSpawn: each observer is removed under the same condition that added it, such as
    /// the equipment observers only when the model has an EquipmentCustomization and the audio
    /// observer only when CharacterSounds exists. ModelObject must be non-null; DestroyModelObject
    /// only calls this after its own null check. Overrides should call the base method so no
    /// observer outlives the model.
    /// </summary>
    protected virtual void RemoveModelObservers()
    {
        if (CharacterAnimation != null)
        {
            CharacterAnimation.RemoveItemObservers(Item);
        }

        if (AffinityMaterialSwapper != null)
        {
            AffinityMaterialSwapper.RemoveItemObservers(Item);
        }

        InteractableItemEffectController interactableItemEffectController = ModelObject.GetComponent<InteractableItemEffectController>();
        if (interactableItemEffectController != null)
        {
            interactableItemEffectController.RemoveItemObservers(Item);
        }

        EquipmentCustomization equipment = ModelObject.GetComponent<EquipmentCustomization>();
        if (equipment != null)
        {
            Item.Equippables.RemoveObserver(OnEquipmentChanged);
            Item.WeaponAnimType.RemoveObserver(OnWeaponAnimTypeChanged);
        }

        if (CharacterSounds != null)
        {
            Item.AudioSet.RemoveObserver(OnAudioSetChanged);
        }

        Item.ThrowableModelGuid.RemoveObserver(OnThrowableModelGuidChanged);
        Item.CarriableModelGuid.RemoveObserver(OnCarriableModelGuidChanged);
    }

    /// <summary>
    /// Subscribed to the equipment's OnSet in OnSpawn. It swaps the finished shader onto every
    /// renderer recorded while loading; renderers under this object that were not in that list keep
    /// their materials.
    /// </summary>
    public void OnEquipmentReady(EquipmentCustomization equipment)
    {
        Shader doneShader = Shader.Find("Custom/VertexLit ShowThrough");
        Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
        foreach(Renderer r in renderers)
        {
            // only modify the armor pieces
            if (modifiedShaderInstanceIds.Contains(r.GetInstanceID()))
            {
                r.material.shader = doneShader;
            }
        }
    }

    /// <summary>
    /// Order matters here: ModelObject is assigned first because helpers such as
    /// SetModelObjectAppearance read it, and the model property is assigned last so the value only
    /// changes once setup is complete.
    /// </summary>
    protected virtual void OnSpawn(GameObject modelObject)
    {
        ModelObject = modelObject;
        // Parenting makes the model move with this object; the throwable and carriable nodes are
        // later searched for under this transform for the same reason.
        ModelObject.transform.parent = transform;

        CharacterAnimation = ModelObject.GetComponent<CharacterAnimation>();
        CharacterSounds = ModelObject.GetComponent<CharacterSoundController>();
        CharacterEffects = ModelObject.GetComponent<CharacterEffectController>();
        AffinityMaterialSwapper = ModelObject.GetComponent<AffinityMaterialSwapper>();

        if (CharacterAnimation != null)
        {
            CharacterAnimation.InitializeWithItem(Item);
        }

        if (AffinityMaterialSwapper != null)
        {
            AffinityMaterialSwapper.InitializeWithItem(Item);
        }

        InteractableItemEffectController interactableItemEffectController = ModelObject.GetComponent<InteractableItemEffectController>();
        if (interactableItemEffectController != null)
        {
            interactableItemEffectController.InitializeWithItem(Item);
        }

        // Appearance is applied only if it has already arrived; no Appearance observer is
        // registered in this method.
        if (Item.Appearance.HasBeenSet)
        {
            SetModelObjectAppearance(Item.Appearance.Value);
        }

        // With equipment present, every renderer under this object, now including the new model,
        // gets the loading shader and has its id recorded until OnEquipmentReady switches it back.
        EquipmentCustomization equipment = ModelObject.GetComponent<EquipmentCustomization>();
        if (equipment != null)
        {
            modifiedShaderInstanceIds = new List<int>();
            Shader loadingShader = Shader.Find("Custom/VertexLit Loading");
            Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
            foreach (Renderer r in renderers)
            {
                modifiedShaderInstanceIds.Add(r.GetInstanceID());
                r.material.shader = loadingShader;
            }
            equipment.OnSet += OnEquipmentReady;
            equipment.WeaponPlacement = WeaponPlacement.DetermineFromWorldType;
            // Both observers feed UpdateEquipmentCustomization, which waits until equippables and
            // weapon animation type are both known.
            Item.Equippables.AddObserver(OnEquipmentChanged);
            Item.WeaponAnimType.AddObserver(OnWeaponAnimTypeChanged);
        }

        if (CharacterSounds != null)
        {
            Item.AudioSet.AddObserver(OnAudioSetChanged);
        }

        // HasBeenSet is tested first, so an unset flag counts as false and adds no transition.
        if (Item.UsesSpawnTransition.HasBeenSet && Item.UsesSpawnTransition.Value)
        {
            gameObject.AddComponent<TransitionIn>();
        }

        // Registered whatever components the model has; RemoveModelObservers removes these two
        // without conditions as well.
        Item.ThrowableModelGuid.AddObserver(OnThrowableModelGuidChanged);
        Item.CarriableModelGuid.AddObserver(OnCarriableModelGuidChanged);

        if (IsRemotePlayer && GameController.Instance.PlayerComponent != null)
        {
            GameController.Instance.PlayerComponent.POIController.OnRemotePlayerModelSpawned(modelObject, Item.Id);
        }

        ModelObjectProperty.Value = ModelObject;
    }

    /// <summary>
    /// A remote player is an avatar item whose responder is not a Player instance; death, revive
    /// and model spawn or destroy are reported only for these.
    /// </summary>
    public bool IsRemotePlayer
    {
        get { return IsAvatar && !IsPlayer; }
    }

    bool IsAvatar
    {
        get { return Item.Type == (int)ItemType.Avatar; }
    }

    bool IsPlayer
    {
        get { return this is Player; }
    }

    /// <summary>
    /// Creates the combat text at most once; later calls return early. The object is parented under
    /// the HUD's combat text parent rather than this object, so DestroyCombatText has to destroy it
    /// explicitly.
    /// </summary>
    public void AddCombatTextObject()
    {
        if (combatText != null)
        {
            return;
        }

        GameObject combatTextObject = Instantiate(combatTextPrefab) as GameObject;
        combatText = combatTextObject.GetComponent<CombatText>();
        combatText.Target = this;

        Util.AddExistingChild(GameController.Instance.UIManager.HUD.CombatTextParent, combatTextObject);
    }

    void OnAudioSetChanged(Item item)
    {
        int audioSetId = item.AudioSet.Value;
        if (audioSetId == 0)
        {
            return; // no audio set has been set on this object
        }

        // The id is set on the sound controller before the set is loaded through the shared
        // controller.
        CharacterSounds.AudioSetId = audioSetId;
        AudioSetDefinitionController.Instance.LoadAudioSet(audioSetId);
    }

    /// <summary>
    /// Virtual so subclasses can react to equipment changes too; the base only refreshes the
    /// customization.
    /// </summary>
    protected virtual void OnEquipmentChanged(Item item)
    {
        UpdateEquipmentCustomization(item);
    }

    protected void OnWeaponAnimTypeChanged(Item item)
    {
        UpdateEquipmentCustomization(item);
    }

    /// <summary>
    /// Either observer may fire first, so each missing prerequisite just returns and the later
    /// notification completes the update. For example, if Equippables arrives first the call stops
    /// at the weapon type check, and when WeaponAnimType arrives the second call applies both. It
    /// throws when no model exists, since these observers are only registered while one does.
    /// </summary>
    void UpdateEquipmentCustomization(Item item)
    {
        if (ModelObject == null)
        {
            throw new InvalidOperationException("ModelObject shouldn't be null if OnEquipmentChanged is getting called");
        }

        if (!item.Equippables.HasBeenSet)
        {
            // item hasn't gotten a full data response yet, we'll trigger again later
            return;
        }

        if (item.Equippables.Value == null)
        {
            // item hasn't gotten a full data response yet, we'll trigger again later
            return;
        }

        if (!item.WeaponAnimType.HasBeenSet)
        {
            // we haven't gotten a weapon anim type yet, so lets skip this until the weapon type is set
            return;
        }

        EquipmentCustomization equipment = ModelObject.GetComponent<EquipmentCustomization>();
        if (equipment == null)
        {
            Debug.LogError("Expecting the model object " + ModelObject.name + " to have an EquipmentCustomization component for equipment changes", ModelObject);
            return;
        }

        equipment.WeaponAnimType = item.WeaponAnimType.Value;
        equipment.SetFromEquippableDictionary(item.Equippables.Value);
    }

    /// <summary>
    /// Requires ModelObject to be non-null; a model without an AppearanceModifier is left
    /// unchanged.
    /// </summary>
    protected void SetModelObjectAppearance(CharacterAppearance appearance)
    {
        AppearanceModifier appearanceModifier = ModelObject.GetComponent<AppearanceModifier>();
        if (appearanceModifier != null)
        {
            appearanceModifier.AttachHead(appearance.HeadId);
            appearanceModifier.AttachHair(appearance.HairId);
            appearanceModifier.SetHairColor(appearance.HairColorId);
            appearanceModifier.SetSkinColor(appearance.SkinColorId);
        }
    }

    #region Spell System

    /// <summary>
    /// Every responder receives every cast event, so each one ignores casts whose caster is not its
    /// own Item.
    /// </summary>
    void OnSpellCast(SpellCastEventArgs eventArgs)
    {
        if (this.Item != eventArgs.caster)
        {
            return;
        }

        SpellDefinition spellDefinition = SpellDefinitionController.Instance.FindById(eventArgs.spellId);
        if (spellDefinition == null)
        {
            Debug.LogWarning("invalid spell def " + eventArgs.spellId, this);
            return;
        }

        // add a combat text to everyone, since it's combat related
        if (!eventArgs.caster.Friendly && spellDefinition.DisplayCombatText)
        {
            AddCombatText(Util.GetLocalizedName(spellDefinition) + "!", (eventArgs.caster.Friendly) ? CombatText.Style.Enhancement : CombatText.Style.Negative, CombatText.Severity.Normal);
        }

        // The default attack sound plays even without a spawned model, while the animation below
        // requires one.
        if (spellDefinition.Id == (int)WellknownActionId.DefaultAttack && CharacterSounds != null)
        {
            CharacterSounds.PlayAttackSound(CurrentWeaponAnimType);
        }

        // animate this character
        if (ModelSpawned)
        {
            if (CharacterAnimation != null)
            {
                if (spellDefinition.Id == (int)WellknownActionId.DefaultAttack)
                {
                    CharacterAnimation.DoAttack();
                }
                else
                {
                    CharacterAnimation.CastSpell(spellDefinition);
                }
            }
            else
            {
                Debug.LogWarning("item " + name + " has a model and cast a spell (" + spellDefinition.Name + ") but has no character animation component?", this);
            }
        }

        // Base spells spawn no cast effects; for the others each cast component gets its own
        // coroutine, using the spell's DelayMs when MirrorSpellDelay is set and the component's
        // own DelayMs otherwise.
        if (spellDefinition.Type != SpellType.Base)
        {
            // spawn spell effects on all clients
            foreach (SpellCastComponent component in spellDefinition.SpellCastComponents)
            {
                StartCoroutine(SpawnSpellEffect(eventArgs.caster, component.CastModelId, component.MirrorSpellDelay ? spellDefinition.DelayMs : component.DelayMs, eventArgs.spellPowerTier));
            }
        }

        // flourish the camera for the player
        if (Item.IsMine)
        {
            CameraController.Instance.DoSpellFlourish(spellDefinition.CameraFlourishInitialDelay, spellDefinition.CameraFlourishZoomInDuration, spellDefinition.CameraFlourishZoomIntensity, spellDefinition.CameraFlourishZoomedInWaitTime, spellDefinition.CameraFlourishZoomOutDuration);
        }
    }

    void OnPassiveSpellCast(PassiveSpellCastEventArgs eventArgs)
    {
        // As with active casts, each responder handles only passive casts aimed at its own Item.
        if (Item != eventArgs.target)
        {
            return;
        }

        // we only want to show passive effects to the player with the passive effect
        if (!Item.IsMine)
        {
            return;
        }

        PassiveSpellDefinition passiveSpellDefinition = PassiveSpellDefinitionController.Instance.FindById(eventArgs.spellId);
        if (passiveSpellDefinition == null)
        {
            Debug.LogWarning("invalid passive spell def " + eventArgs.spellId, this);
            return;
        }

        AddCombatText(Util.GetLocalizedName(passiveSpellDefinition) + "!", CombatText.Style.Information, CombatText.Severity.Normal);

        foreach (SpellCastComponent component in passiveSpellDefinition.SpellCastComponents)
        {
            // Passive effects always use spell power tier 0.
            StartCoroutine(SpawnSpellEffect(eventArgs.target, component.CastModelId, component.MirrorSpellDelay ? passiveSpellDefinition.DelayMs : component.DelayMs, 0));
        }
    }

    /// <summary>
    /// Delay is in milliseconds: 250 waits 0.25 seconds, while 0 skips the wait so the effect
    /// spawns in the same frame. Unity stops the coroutine if this object is destroyed or
    /// deactivated first, and then no effect is spawned.
    /// </summary>
    IEnumerator SpawnSpellEffect(Item caster, int castModelId, float delay, int spellPowerTier)
    {
        if (delay != 0)
        {
            yield return new WaitForSeconds(delay * 0.001f);
        }

        GameController.Instance.Listener.OnSpawnEffect(caster, castModelId, 0, spellPowerTier);
    }
    #endregion

    /// <summary>
    /// Turns an actor toward the local player; other responders keep their facing.
    /// </summary>
    public virtual void FacePlayer()
    {
    }

    /// <summary>
    /// Lets an actor turned by FacePlayer rotate freely again.
    /// </summary>
    public virtual void EndFacePlayer()
    {
    }

    #region CombatText Passthroughs

    /// <summary>
    /// Creates the combat text object on demand, so callers need not call AddCombatTextObject
    /// first.
    /// </summary>
    public void AddCombatText(string text, CombatText.Style style, CombatText.Severity severity = CombatText.Severity.Normal)
    {
        if (combatText == null)
        {
            AddCombatTextObject();
        }

        combatText.AddCombatText(text, style, severity);
    }

    public void AddAggroText(string aggroTextKey)
    {
        if (combatText == null)
        {
            AddCombatTextObject();
        }

        combatText.AddAggroText(aggroTextKey);
    }

    /// <summary>
    /// Clearing the field lets a later AddCombatText build a fresh object.
    /// </summary>
    protected void DestroyCombatText()
    {
        if (combatText != null)
        {
            Destroy(combatText.gameObject);
            combatText = null;
        }
    }

    #endregion

    #region GameResponder

    /// <summary>
    /// The dictionary must hold a string under the "action" key: a missing key makes the indexer
    /// throw, and a non-string value makes the cast throw. Only "loot" is accepted; any other
    /// action throws NotImplementedException.
    /// </summary>
    public void DoItemAction(Dictionary<object, object> properties)
    {
        string action = (string)properties["action"];
        if (GameController.Instance.Listener.IsDebugLogEnabled)
        {
            Debug.Log(Item.Id + " OnItemActionPerformed: " + action);
        }

        switch (action)
        {
            case "loot":
                // trigger some animation playback etc.
                break;
            default:
                throw new NotImplementedException("unknown action performed: " + action);
        }
    }

    /// <summary>
    /// Does nothing until a model exists; animation and sound are handled separately, so a missing
    /// component only logs and the other still plays.
    /// </summary>
    public virtual void DoAttack(int timeStamp, int currentTimeStamp)
    {
        if (!ModelSpawned)
        {
            return;
        }

        if (CharacterAnimation != null)
        {
            CharacterAnimation.DoAttack();
        }
        else
        {
            Debug.LogWarning("item " + name + " did an attack and has a model but doesn't have a character animation component?", this);
        }

        if (CharacterSounds != null)
        {
            CharacterSounds.PlayAttackSound(CurrentWeaponAnimType);
        }
        else
        {
            Debug.LogWarning("item " + name + " doesn't have a CharacterSoundController hooked up, fix this!", this);
        }
    }


    /// <summary>
    /// A nonzero guid means the item now holds a throwable and starts a pickup; zero drops whatever
    /// throwable is held.
    /// </summary>
    protected void OnThrowableModelGuidChanged(Item item)
    {
        if (item.ThrowableModelGuid.Value != 0)
        {
            DoThrowableItemPickup(item.ThrowableModelGuid.Value);
        }
        else if (carriedThrowableItem != null)
        {
            Destroy(carriedThrowableItem.gameObject);
            carriedThrowableItem = null;
        }
    }

    /// <summary>
    /// The held throwable is destroyed as soon as the load returns, before the null check, so a
    /// failed load leaves the hand empty.
    /// </summary>
    void SpawnThrowableItem(int modelGuid)
    {
        PrefabSpawner.SpawnById(modelGuid,
            delegate(GameObject spawnedObject)
            {
                if (this == null)
                {
                    Debug.Log("Seems like the model was loaded async but the " +
                              "object was destroyed before then, bailing");
                    Destroy(spawnedObject);
                    return;
                }
                isSpawningModel = false;

                if (carriedThrowableItem != null)
                {
                    Destroy(carriedThrowableItem);
                    carriedThrowableItem = null;
                }

                if (spawnedObject == null)
                {
                    string text = Item.Text.HasBeenSet ? Item.Text.Value : "UNKNOWN";
                    Debug.LogWarning("couldn't load model " + modelGuid + " for " + text + " (" + name + ")", this);
                    return;
                }

                carriedThrowableItem = spawnedObject;

                // Found by name under this transform, which includes the model because OnSpawn
                // parented it here; the offset is in the hand node's local space.
                Transform hand = Util.FindFirstChildTransformMatching(transform, "Node_R_Hand");
                if (hand != null)
                {
                    Transform itemTransform = spawnedObject.transform;
                    itemTransform.parent = hand;
                    itemTransform.localPosition = new Vector3(-0.15f, -0.15f, 0.25f);
                }
                else
                {
                    Debug.LogWarning("Failed to find node Node_R_Hand when attempting to pick up an item.", this);
                    return;
                }
            });
    }

    /// <summary>
    /// Sound and animation start immediately, while the item model loads through PrefabSpawner and
    /// appears in the hand when its callback runs.
    /// </summary>
    public virtual void DoThrowableItemPickup(int modelGuid)
    {
        if (!ModelSpawned)
        {
            return;
        }

        if (CharacterSounds != null)
        {
            CharacterSounds.PlayClipForContext(AudioContext.PickUpItem, 1.0f, false, false);
        }

        SpawnThrowableItem(modelGuid);

        HumanoidCharacterAnimation anim = HumanoidCharacterAnimation;
        if (anim == null)
        {
            Debug.LogWarning("No humanoid animation controller on " + name + ", can't play item pickup anim");
            return;
        }

        anim.PickUpItem();
    }

    /// <summary>
    /// The held throwable becomes the thrown one, is detached, follows a three-point path for
    /// duration seconds, and is destroyed by OnThrowableItemThrown at the end.
    /// </summary>
    public virtual void DoThrowableItemThrow(Vector3 targetPos, float duration, int serverTimeStamp)
    {
        if (!ModelSpawned)
        {
            return;
        }

        if (CharacterSounds != null)
        {
            CharacterSounds.PlayClipForContext(AudioContext.ThrowItem, 1.0f, false, false);
        }

        HumanoidCharacterAnimation anim = HumanoidCharacterAnimation;
        if (anim == null)
        {
            Debug.LogWarning("No humanoid animation controller on " + name + ", can't play item throw anim", this);
            return;
        }

        anim.ThrowItem();

        // Only one thrown item is tracked, so one still in flight is destroyed before the new
        // throw takes its place.
        if (thrownThrowableItem != null)
        {
            Debug.LogWarning(name + " has a thrown item already in the air in DoThrowableItemThrow?", this);
            Destroy(thrownThrowableItem);
            thrownThrowableItem = null;
        }
        // If the hand is empty, the throw animation above has still played, then the method stops
        // with a warning.
        thrownThrowableItem = carriedThrowableItem;
        carriedThrowableItem = null;

        if (thrownThrowableItem == null)
        {

            Debug.LogWarning("Tried to throw an item but this.carriedThrowableItem was null", this);
            return;
        }

        // Unparenting keeps the item's flight independent of the character's hand and body
        // movement.
        thrownThrowableItem.transform.parent = null;

        // iTween Path Move
        float arcHeight = 0.5f;
        // The midpoint lies halfway in x and z but arcHeight above the start height: from (0,1,0)
        // to (4,1,2), mid is (4,0,2) and midPoint is (2,1.5,1).
        Vector3 start = thrownThrowableItem.transform.position;
        Vector3 mid = targetPos - start;
        Vector3 midPoint = new Vector3(start.x + mid.x / 2, start.y + arcHeight, start.z + mid.z / 2);

        Vector3[] path = new Vector3[3] 
        {
            start,
            midPoint,
            targetPos
        };

        // The item is placed at the target before MoveFrom is called with the path start as its
        // from-position.
        thrownThrowableItem.transform.position = targetPos; // just put it here

        // iTween calls the completion method by its string name on this GameObject, so renaming
        // OnThrowableItemThrown would silently stop thrown items being cleaned up.
        iTween.MoveFrom(thrownThrowableItem,
                iTween.Hash("position", start,
                            "path", path,
                            "movetopath", false,
                            "time", duration,
                            "easeType", iTween.EaseType.linear,
                            "oncompletetarget", gameObject,
                            "oncomplete", "OnThrowableItemThrown"));
    }

    /// <summary>
    /// Drops the held throwable without throwing it and cancels the carry pose when the animation
    /// is humanoid.
    /// </summary>
    protected virtual void OnThrowingNothing()
    {
        if (carriedThrowableItem != null)
        {
            Destroy(carriedThrowableItem);
            carriedThrowableItem = null;
        }

        HumanoidCharacterAnimation anim = HumanoidCharacterAnimation;
        if (anim != null)
        {
            anim.CancelCarry();
        }
    }

    /// <summary>
    /// Reached only through iTween's oncomplete by name, which is why it can be private.
    /// </summary>
    void OnThrowableItemThrown()
    {
        if (thrownThrowableItem != null)
        {
            Destroy(thrownThrowableItem.gameObject);
            thrownThrowableItem = null;
        }
    }

    protected void OnCarriableModelGuidChanged(Item item)
    {
        // Nonzero means pick up a carriable model; zero removes the one on the back.
        if (item.CarriableModelGuid.Value != 0)
        {
            DoCarriableItemPickup(item.CarriableModelGuid.Value);
        }
        else if (carriedCarriableItem != null)
        {
            Destroy(carriedCarriableItem.gameObject);
        }
    }

    /// <summary>
    /// Ignored until the character model exists, because the back node is searched for under the
    /// model.
    /// </summary>
    public virtual void DoCarriableItemPickup(int modelGuid)
    {
        if (!ModelSpawned)
        {
            return;
        }

        SpawnCarriableItem(modelGuid);
    }

    public void OnCarriableItemDropped()
    {
        Destroy(carriedCarriableItem);
        carriedCarriableItem = null;
    }

    /// <summary>
    /// Unlike the throwable path, the old carriable is destroyed only after a successful load, so a
    /// failed load keeps it. The new one sits 0.5 units along the back node's local z axis.
    /// </summary>
    void SpawnCarriableItem(int modelGuid)
    {
        PrefabSpawner.SpawnById(modelGuid,
            delegate(GameObject spawnedObject)
            {
                if (this == null)
                {
                    Debug.Log("Seems like the model was loaded async but the " +
                              "object was destroyed before then, bailing");
                    Destroy(spawnedObject);
                    return;
                }
                isSpawningModel = false;

                if (spawnedObject == null)
                {
                    string text = Item.Text.HasBeenSet ? Item.Text.Value : "UNKNOWN";
                    Debug.LogWarning("couldn't load model " + modelGuid + " for " + text + " (" + name + ")", this);
                    return;
                }

                if (carriedCarriableItem != null)
                {
                    Destroy(carriedCarriableItem);
                }

                carriedCarriableItem = spawnedObject;

                Transform back = Util.FindFirstChildTransformMatching(transform, "Node_Back");
                if (back != null)
                {
                    Transform itemTransform = spawnedObject.transform;
                    itemTransform.parent = back;
                    itemTransform.localPosition = new Vector3(0.0f, 0.0f, 0.5f);
                }
                else
                {
                    Debug.LogWarning("Failed to find node Node_Back when attempting to carry an item.", this);
                    return;
                }
            });
    }

    /// <summary>
    /// Two filters apply: at least 1.5 seconds since the last reaction, then a 50% random roll.
    /// With hits at t=10.0 (reacts), t=11.0 (skipped, 1.0 is below 1.5) and t=11.6 (passes the time
    /// check but may lose the roll), only reactions that play reset the timer, so a lost roll can
    /// retry on the next hit.
    /// </summary>
    public void OnDamageTaken(CombatResult combatResult)
    {
        if (!ModelSpawned)
        {
            return;
        }

        // don't react to every damage taken, have a limiter so that we don't too
        // frantically react
        if (Time.time - timeOfLastPainReact < minimumTimeBetweenPainReactions)
        {
            return;
        }

        // only react to some damage taken
        if (UnityEngine.Random.value > 0.5f)
        {
            return;
        }

        timeOfLastPainReact = Time.time;

        if (CharacterSounds != null)
        {
            CharacterSounds.PlayClipForContext(AudioContext.Pain, 1.0f, false, true);
        }


        if (CharacterAnimation != null)
        {
            CharacterAnimation.Pain();
        }
    }

    /// <summary>
    /// The restore sound plays only in a dungeon; a missing sound controller is logged either way.
    /// </summary>
    public void OnHealthRestored()
    {
        if (!ModelSpawned)
        {
            return;
        }

        if (CharacterSounds != null)
        {
            if (GameController.IsInDungeon)
            {
                CharacterSounds.PlayClipForContext(AudioContext.HealthRestored, 1.0f, true, false);
            }
        }
        else
        {
            Debug.LogWarning("item " + name + " doesn't have a CharacterSoundController hooked up, fix this!", this);
        }
    }

    /// <summary>
    /// HasDied is set before any effect, so a second call returns at the guard. The model collider
    /// is disabled until OnRevive re-enables it, and the subclass hook DoOnDeath runs last.
    /// </summary>
    public void OnDeath()
    {
        if (HasDied)
        {
            Debug.LogWarning("OnDeath on an item " + name + "(" + Item.Text + ") that has already died?", this);
            return;
        }

        HasDied = true;

        if (CharacterSounds != null)
        {
            CharacterSounds.PlayClipForContext(AudioContext.Death, 1.0f, false, false);
        }

        if (combatText != null)
        {
            combatText.OnParentDeath();
        }

        if (ModelObject != null)
        {
            Collider modelCollider = ModelObject.GetComponent<Collider>();
            if (modelCollider != null)
            {
                modelCollider.enabled = false;
            }
        }

        if (IsRemotePlayer)
        {
            GameController.Instance.UIManager.HUD.Messages.AddMessage(PriroRex.String("PARTY_MEMBER_DEATH", Item.Text.Value), false, CombatText.Style.Negative);
        }

        DoOnDeath();
    }

    protected virtual void DoOnRevive()
    {
    }

    /// <summary>
    /// Without a model only the flag is cleared and DoOnRevive runs; with one, animation, combat
    /// text, collider and the party message are restored first.
    /// </summary>
    public void OnRevive()
    {
        if (!HasDied)
        {
            Debug.LogWarning("OnRevive on an item " + name + "(" + Item.Text + ") that hasn't died?", this);
            return;
        }
        HasDied = false;

        if (!ModelSpawned)
        {
            DoOnRevive();
            return;
        }

        if (CharacterAnimation != null)
        {
            CharacterAnimation.Revive();
        }

        if (combatText != null)
        {
            combatText.OnParentRevive();
        }

        // ModelObject is known non-null here because ModelSpawned was checked above.
        Collider modelCollider = ModelObject.GetComponent<Collider>();
        if (modelCollider != null)
        {
            modelCollider.enabled = true;
        }

        if (IsRemotePlayer)
        {
            GameController.Instance.UIManager.HUD.Messages.AddMessage(PriroRex.String("PARTY_MEMBER_REVIVE", Item.Text.Value), false, CombatText.Style.Heal);
        }

        DoOnRevive();
    }

    public void OnAggro()
    {
        if (!ModelSpawned)
        {
            return;
        }

        if (CharacterSounds != null)
        {
            CharacterSounds.PlayClipForContext(AudioContext.Aggro, 2.0f, false, false);
        }
    }

    /// <summary>
    /// The animation receives only the x component, so a non-uniform scale is represented by x
    /// alone.
    /// </summary>
    public void SetModelScale(Vector3 scale)
    {
        if (!ModelSpawned)
        {
            Debug.LogWarning("Cannot set scale on " + name + ", model not yet spawned", this);
            return;
        }

        ModelObject.transform.localScale = scale;

        if (CharacterAnimation != null)
        {
            CharacterAnimation.VisualScale = scale.x;
        }
    }

    /// <summary>
    /// Only box colliders are resized; any other collider type is logged by type and left
    /// unchanged.
    /// </summary>
    public void SetModelBoundsSize(Vector3 boundsSize)
    {
        if (!ModelSpawned)
        {
            return;
        }

        BoxCollider modelCollider = ModelObject.collider as BoxCollider;
        if (modelCollider == null)
        {
            Debug.LogWarning("Setting Model Bounds size on " + name + " which doesn't have a box collider.  Actual collider is of type " + ModelObject.collider.GetType(), this);
            return;
        }

        modelCollider.size = boundsSize;
    }

    /// <summary>
    /// Only a sound is played here, with the audio context derived from the emote's Animation
    /// value.
    /// </summary>
    public void Emote(EmoteDefinition emoteDef)
    {
        AudioContext emoteContext = Util.GetEmoteAudioContext(emoteDef.Animation);

        if (CharacterSounds != null)
        {
            CharacterSounds.PlayClipForContext(emoteContext, 1.0f, true, false);
        }
    }
    #endregion
}
