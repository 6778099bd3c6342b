using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Triggers/Placeable Triggerable Region")]
public class PlaceableTriggerableRegion : PlaceableEntity, IScriptingSource
{
    [SerializeField]
    private List<PlaceableEntity> targets;
		
    private BoxCollider boxCollider;

    public List<PlaceableEntity> GetTargets()
    {
        // Returns a copy, so callers can't change targets through it.
        return new List<PlaceableEntity>(targets);
    }

    void OnDrawGizmos()
    {
        DrawGizmos(false);
    }

    void OnDrawGizmosSelected()
    {
        DrawGizmos(true);
    }

    void DrawGizmos(bool isSelected)
    {
			
        // A null list draws nothing, but AddTarget would still throw on it.
        if (targets == null)
        {
            return;
        }

        Gizmos.color = Color.green;
        foreach (PlaceableEntity target in targets)
        {
            if (target != null)
            {
                Util.DrawGizmoArrow(transform.position, target.transform.position, null, 0.5f, 0.5f, isSelected);
            }
        }
    }
		
		// Requested from LDs to be able to add a target to a target list in another trigger object while in game
		public void AddTarget(PlaceableEntity target)
		{
			// Throws if targets is null.
			targets.Add(target);
		}
}
