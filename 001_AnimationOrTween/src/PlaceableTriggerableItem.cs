using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A placeable object that is triggerable by either an interaction or another trigger
/// </summary>
public class PlaceableTriggerableItem : PlaceableEntity, IScriptingSource
{
    private const float defaultInteractionRange = 3.0f;
    [SerializeField, HideInInspector]
    private int modelGuid;
    [HideInInspector]
    public int usedModelGuid;

    public bool overrideInteractionRange;
    public float interactionRange = 2f;

    [SerializeField]
    private List<PlaceableEntity> targets;

    public List<PlaceableEntity> GetTargets()
    {
        // Returns a copy; throws if the serialized list is null.
        return new List<PlaceableEntity>(targets);
    }

    public int ModelGuid
    {
        get
        {
            return modelGuid;
        }
        set
        {
            // Runtime writes are refused and logged, so the value only changes in the editor.
            if (Application.isEditor == false)
            {
                Debug.LogError("PlaceableTriggerableItem shouldn't be able to have NpcDefinition set anywhere but the editor", this);
                return;
            }
            modelGuid = value;
        }
    }

    private float GetInteractionRange()
    {
        // For example, with override off the range is always 3, whatever interactionRange holds.
        return overrideInteractionRange ? interactionRange : defaultInteractionRange;
    }

    void OnDrawGizmosSelected()
    {
        DrawGizmos(true);
    }

    void OnDrawGizmos()
    {
        DrawGizmos(false);
    }

    void DrawGizmos(bool isSelected)
    {
        //If our GameObject is selected we can assume it's asking to be used so we'll display it's interact range
        if (isSelected)
        {
            Gizmos.DrawWireSphere(transform.position, GetInteractionRange());
        }

        Util.DrawTargetLinks(targets, this.gameObject, Color.cyan, isSelected);
    }

    // Requested from LDs to be able to add a target to a target list in another trigger object while in game
    public void AddTarget(PlaceableEntity target)
    {
        // Changes the serialized list itself; throws if it is null.
        targets.Add(target);
    }
}
