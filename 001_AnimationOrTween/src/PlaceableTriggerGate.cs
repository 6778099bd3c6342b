using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

[Serializable]
public class ParallelTargets
{
	public bool useRandom;
	public int randomCount;

	// these targets should be run in parallel instead of in sequence
	public List<PlaceableEntity> parallelTargets = new List<PlaceableEntity>();
}

public class PlaceableTriggerGate : PlaceableEntity, IScriptingSource
{
	[HideInInspector]
	public float delay;
	
	[HideInInspector]
	public List<ParallelTargets> targetSequence;
	
	public bool debugPrintOnFire;
	
	
	[HideInInspector]
	public int minTriggerCount = 1;
	
	[HideInInspector]
	public int targetLoopCount = 1;
	
	public List<PlaceableEntity> GetTargets()
	{
		if (targetSequence != null && targetSequence.Count > 0)
		{
			// Only the first parallel set counts as the current targets, and it is returned as a
			// copy.
			return new List<PlaceableEntity>(targetSequence[0].parallelTargets);
		}
		
		// Returns null, not an empty list, when there is no sequence, so callers must check for
		// null.
		return null;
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
		Gizmos.color = new Color(0.7f, 0.3f, 1f);

		if (targetSequence != null)
		{
			// Every parallel set is drawn, not just the first, and sets with a null list are
			// skipped.
			targetSequence.Where(x => x.parallelTargets != null).ToList().ForEach(x =>
			{
				x.parallelTargets.Where(z => z != null).ToList().ForEach(y =>
				{
					bool selected = isSelected;
					Util.DrawGizmoArrow(transform.position, y.transform.position, null, 0.5f, 0.5f, selected);
				});
			});
		}
	}

	// Requested from LDs to be able to add a target to a target list in another trigger object while in game
	// note that, only the first parallel targets set can be modified this way
	public void AddTarget(PlaceableEntity target)
	{
		// Each missing level is created in turn so that adding always succeeds, even on a gate
		// that was never set up.
		if (targetSequence == null)
		{
			targetSequence = new List<ParallelTargets>();
		}

		if (targetSequence.Count == 0)
		{
			targetSequence.Add(new ParallelTargets());
		}

		if (targetSequence[0] == null)
		{
			targetSequence[0] = new ParallelTargets();
		}

		if (targetSequence[0].parallelTargets == null)
		{
			targetSequence[0].parallelTargets = new List<PlaceableEntity>();
		}

		targetSequence[0].parallelTargets.Add(target);
	}
}
