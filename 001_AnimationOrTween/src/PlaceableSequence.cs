/*
 * Holds a scripted trigger's editor-set lists of targets, fail targets, sequence steps and hints,
 * along with its delay and counts, and draws them as scene gizmos. Callers get a copy of the fail
 * targets but the live target list, which AddTarget grows at runtime. The gizmos link this object
 * to each target and each fail target, and chain the sequence entries in order back to this
 * object.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlaceableSequence : PlaceableEntity, IScriptingSource
{
    [HideInInspector]
    public List<PlaceableEntity> failTargets;
    [HideInInspector]
    public List<PlaceableEntity> sequence;
    [HideInInspector]
    public List<PlaceableEntity> hints;
    [HideInInspector]
    public float delay;

    public List<PlaceableEntity> targets;
		
		public bool debugPrintOnFire;
		
    [HideInInspector]
    public int minTriggerCount = 1;

    [HideInInspector]
    public int targetLoopCount = 1;

    public List<PlaceableEntity> GetFailTargets()
    {
        // A new list is returned so callers can change it without touching the serialized fail
        // targets.
        return new List<PlaceableEntity>(failTargets);
    }
		
		public List<PlaceableEntity> GetTargets()
		{
			// Unlike GetFailTargets, this hands back the stored list itself, so a caller's changes
			// reach this object.
			return targets;
		}

    void OnDrawGizmos()
    {
        Gizmos.color = new Color(0.7f, 0.3f, 1f);

        foreach (PlaceableEntity target in targets)
        {
            if (target != null && target != this)
            {
                Gizmos.color = Color.cyan;
                Util.DrawGizmoArrow(transform.position, target.transform.position, Color.cyan, 0.5f, 0.5f, false);
            }
        }

        if (failTargets != null)
        {
            foreach (PlaceableEntity fail in failTargets)
            {
                if (fail != null)
                {
                    Gizmos.color = Color.red;
                    Util.DrawGizmoArrow(transform.position, fail.transform.position, null, 0.5f, 0.5f, false);
                }
            }
        }

        if (sequence != null)
        {
            foreach (PlaceableEntity seq in sequence)
            {
                if (seq != null)
                {
                    Gizmos.color = Color.cyan;
                    var index = sequence.IndexOf(seq);

                    // For a sequence A, B, C the arrows run A to this, A to B, B to C and C back
                    // to this; a single entry draws only its arrow back to this.
                    if (index + 1 >= sequence.Count)
                    {
                        Util.DrawGizmoArrow(seq.transform.position, transform.position, null, 0.5f, 0.5f, false);
                    }
                    else
                    {
                        if (index == 0)
                        {
                            Util.DrawGizmoArrow(seq.transform.position, transform.position, null, 0.5f, 0.5f, false);
                        }

                        Util.DrawGizmoArrow(seq.transform.position, sequence[index + 1].transform.position, null, 0.5f, 0.5f, false);
                    }
                }
            }
        }
    }

		// Requested from LDs to be able to add a target to a target list in another trigger object while in game
		public void AddTarget(PlaceableEntity target)
		{
			targets.Add(target);
		}
}
