/*
 * Groups the SpawnedEffect components under one object so they are fired, targeted, attached and
 * killed as a unit. PreProcess, run from the editor context menu, gives each direct child a
 * SpawnedEffect if it lacks one, then lists every SpawnedEffect in the hierarchy, inactive ones
 * included. At runtime Awake notifies each listed effect. Start then appends the SpawnedEffects of
 * Attachable duplicates, initialises every effect with delayAll and SpellPowerTier, and fires if
 * fireAtStart is set. For that reason SpellPowerTier must be set before Start to affect scaling.
 * Each Update destroys the whole object once every listed effect is null or reports Dead.
 */
using System.Linq;

using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Effects/Effect Complex")]
public class EffectComplex : MonoBehaviour {

    [SerializeField] private bool fireAtStart = true;
    [SerializeField] private AudioClip soundOnFire;
    [SerializeField] private float delayAll;

    [SerializeField]
    private List<SpawnedEffect> effects = new List<SpawnedEffect>();

    private Transform cachedTransform;

    public int SpellPowerTier { get; set; }

    [ContextMenu("PreProcess")]
    public void PreProcess() {
        // Starting from a new list keeps repeated PreProcess runs from adding the same effects
        // twice.
        effects = new List<SpawnedEffect>();
        foreach(Transform child in this.transform)
        {
            SpawnedEffect t = child.GetComponent<SpawnedEffect>();
            if (t == null) {
                t = child.gameObject.AddComponent<SpawnedEffect>();
                // The flag makes the added component skip power-tier scaling in
                // SpawnedEffect.DoScaling.
                t.wasComponentAdded = true;
            }
        }
        // This reaches nested descendants and inactive objects, and also a SpawnedEffect on this
        // object itself.
        SpawnedEffect[] children = GetComponentsInChildren<SpawnedEffect>(true);
        foreach (SpawnedEffect child in children) {
            effects.Add(child);
            child.PreProcess();
        }
    }

    void Awake() {
        cachedTransform = transform;
        for (int i = 0, icount = effects.Count; i < icount; ++i) {
            effects[i].OnComplexAwake();
        }
    }
    
    void Start() {
        // Must run before InitEffects so that the duplicates are also initialised and fired.
        AddDuplicatedHelpers(); // duplicated at runtime
        InitEffects();
        if (fireAtStart) {
             Fire();
        }
    }

    void Update() {
        CleanupIfNecessary();
    }

    private void CleanupIfNecessary() {
        // An empty effects list counts as all dead, so such a complex destroys itself on its first
        // Update.
        bool allDead = true;
        for (int i = 0, icount = effects.Count; i < icount; ++i) {
            if (effects[i] != null && !effects[i].Dead) {
                allDead = false;
                break;
            }
        }
        if (allDead) {
            for (int i = 0, icount = effects.Count; i < icount; ++i) {
                // Effects still parented directly to this transform are destroyed together with
                // it. Any others, such as nested ones or ones moved elsewhere, are sent Kill,
                // which detaches them.
                if (effects[i] != null && cachedTransform != effects[i].CachedTransform.parent) {
                    effects[i].Kill();
                }
                
            }
            Destroy(gameObject);
        }
    }

    //public prefab, parent MUST not be null
    public static EffectComplex InitComplex(GameObject prefab, GameObject parent) {
        // Returns null if the prefab has no EffectComplex on its root.
        GameObject go = Instantiate(prefab, parent.transform.position, parent.transform.rotation) as GameObject;  // Instantiate in same place as parent
        go.transform.parent = parent.transform;  // Maintain relative offset

        return go.GetComponent<EffectComplex>();
    }

    private void AddDuplicatedHelpers() {
        // Iterating over a copy, with its count read once, keeps the loop from visiting the
        // duplicates it appends.
        var effectsCopy = effects.ToList();
        for (int i = 0, icount = effectsCopy.Count; i < icount; ++i) {
            if (effectsCopy[i].hasAttachableComponent) {
                var duplicates = effectsCopy[i].attachableComponent.Duplicates.Select(x => {
                    return x.GetComponent<SpawnedEffect>();
                });
                effects.AddRange(duplicates);
            }
        }
    }

    private void InitEffects() {
        for (int i = 0, icount = effects.Count; i < icount; ++i) {
            effects[i].Init(delayAll, SpellPowerTier);
        }
    }
    
    public void SetTarget(GameObject target, float speed) {
        // A null target is logged and no effect is changed.
        if (target == null) {
            Debug.LogError("EffectComplex: Trying to set a null target: " + name);
            return;
        }

        for (int i = 0, icount = effects.Count; i < icount; ++i) {
            effects[i].SetTarget(target, speed);
        }
    }

    /// <summary>
    /// True as soon as any effect carries a TargetedMotion component.
    /// </summary>
    public bool ExpectsTarget() {
        for (int i = 0, icount = effects.Count; i < icount; ++i) {
            if (effects[i].ExpectsTarget()) {
                return true;
            }
        }
        return false;
    }
    
    public void SetKillTime(float killTime) {
        // Non-positive times are ignored. SpawnedEffect.KillTime only accepts a value while its
        // own is still non-positive, so the first positive time wins.
        if (killTime <= 0f) {
            return;
        }
        for (int i = 0, icount = effects.Count; i < icount; ++i) {
            effects[i].KillTime = killTime;
        }
    }

    public void AttachTo(GameObject attachToObj, bool makeChild=true) {
        for (int i = 0, icount = effects.Count; i < icount; ++i) {
            // Only effects that have an Attachable component are moved.
            if (effects[i].hasAttachableComponent) {
                effects[i].attachableComponent.AttachTo(attachToObj, makeChild, true);
            }
        }
    }

    public void Fire() {
        for (int i = 0, icount = effects.Count; i < icount; ++i) {
            effects[i].Fire();
        }
        if (soundOnFire != null) {
            AudioController.PlaySfxClip(soundOnFire, null, cachedTransform.position, 1f, false);
        }
    }

    /// <summary>
    /// This does not destroy the complex; CleanupIfNecessary does that once every effect reports
    /// Dead.
    /// </summary>
    public void Kill() {
        for (int i = 0, icount = effects.Count; i < icount; ++i) {
            effects[i].Kill();
        }
    }
    
}
