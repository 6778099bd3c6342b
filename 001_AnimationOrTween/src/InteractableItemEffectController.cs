/*
 * Shows a usable effect while an Item's Interactable value is true, and swaps it for a used effect
 * when the value turns false. InitializeWithItem subscribes to changes, and RemoveItemObservers
 * must be called with the same item to unsubscribe. Transitions are detected against the cached
 * isInteractable, which starts false, so an initial false notification spawns nothing. Effects are
 * requested from PrefabSpawner by id through a callback and parented at this object's origin. An
 * id of 0 means no effect.
 */
using UnityEngine;

using Photon.MmoDemo.Client;

[AddComponentMenu("Effects/Interactable Item Effect Controller")]

// This script controls any ember and interacted effects.
public class InteractableItemEffectController : MonoBehaviour
{
    [HideInInspector]
    public int usableEffectId;
    [HideInInspector]
    public int usedEffectId;

    bool isInteractable;
    GameObject currentInteractableEffect;

    public void InitializeWithItem(Item item)
    {
        item.Interactable.AddObserver(OnInteractableChanged);
    }

    public void RemoveItemObservers(Item item)
    {
        item.Interactable.RemoveObserver(OnInteractableChanged);
    }

    private void OnInteractableChanged(Item item)
    {
        var isInteractable = item.Interactable.Value;
        // Only a false-to-true change spawns the usable effect, so repeated true notifications do
        // not stack effects.
        var justBecameInteractable = !this.isInteractable && isInteractable;

        if (justBecameInteractable)
        {
            SpawnInteractableEffect(usableEffectId);
        }

        var justBecameNotInteractable = this.isInteractable && !isInteractable;
        if (justBecameNotInteractable)
        {
            KillInteractableEffect();
            SpawnUsedEffect(usedEffectId);
        }

        // The value is stored last so the next notification compares against this one.
        this.isInteractable = isInteractable;
    }

    private void KillInteractableEffect()
    {
        if (this.currentInteractableEffect == null)
        {
            return;
        }
        // A plain prefab is destroyed outright. An EffectComplex is told to Kill instead, so its
        // parts can finish and the complex removes itself.
        var effectControl = currentInteractableEffect.GetComponent<EffectComplex>();
        if (effectControl == null)
        {
            Destroy(currentInteractableEffect);
            currentInteractableEffect = null;
            return;
        }
        effectControl.Kill();
        currentInteractableEffect = null;
    }

    private void SpawnInteractableEffect(int effectId)
    {
        // The callback stores the spawned object, or null when the id is 0 or spawning fails, so a
        // later kill has nothing to do.
        SpawnEffect(effectId, (go) => { currentInteractableEffect = go; });
    }

    private void SpawnUsedEffect(int effectId)
    {
        SpawnEffect(effectId, null);
    }

    private void SpawnEffect(int effectId, System.Action<GameObject> onEffectSpawned)
    {
        if (effectId == 0)
        {
            if (onEffectSpawned != null)
            {
                onEffectSpawned(null);
            }
            return;
        }

        PrefabSpawner.SpawnById(effectId, (effect) =>
        {
            if (effect == null)
            {
                Debug.LogWarning("Failed to spawn effect prefab " + effectId);
                if (onEffectSpawned != null)
                {
                    onEffectSpawned(null);
                }
                return;
            }
            // A destroyed Unity object compares equal to null here; the new effect is destroyed so
            // it is not left without an owner.
            if (this == null)
            {
                Debug.LogWarning("InteractibleItemController is destroyed by the time its effect has spawned (async spawning delay issue?)");
                Destroy(effect);
                return;
            }
            effect.transform.parent = transform;
            effect.transform.localPosition = Vector3.zero;

            var complex = effect.GetComponent<EffectComplex>();
            if (complex == null)
            {
                if (onEffectSpawned != null)
                {
                    onEffectSpawned(effect);
                }
                return;
            }
            // A complex is additionally attached to this object through its Attachable parts.
            complex.AttachTo(gameObject);
            if (onEffectSpawned != null)
            {
                onEffectSpawned(effect);
            }
        });
    }
}
