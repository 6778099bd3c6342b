using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using Photon.MmoDemo.Common;

/// <summary>
/// Keeps the locked target chosen by clicks and a per-frame auto target picked by priority, each
/// with its own indicator object.
/// </summary>
public class PlayerTarget : MonoBehaviour
{
    [SerializeField] private GameObject TargetPrefab;
    [SerializeField] private GameObject TargetSelectPrefab;

    private Transform cachedTransform;
    private Player player;

    // the actively targeted actor, by having a value here we send it to the server to cause our local player to interact with it
    private Actor activeTargetActor;
    private GameObject activeTargetIndicator;

    // the 'hover' targeted actor, this actor will be active if the player is close enough to it
    private Actor autoTargetSelectActor;
    private GameObject autoTargetSelectIndicator;

    private List<Actor> actors;

    public bool HasActiveTarget
    {
        get { return activeTargetActor != null; }
    }

    private IEnumerable<Actor> EligibleActors
    {
        get
        {
            return GameController.Instance.Actors.GetActors()
                .Where(EligibleActorsMatch);
        }
    }

    /// <summary>
    /// Non-NPC items only need to be interactable; NPCs must also have health set and above zero.
    /// </summary>
    private static bool EligibleActorsMatch(Actor x)
    {
        return x.Item.Interactable.HasBeenSet &&
               x.Item.Interactable.Value &&
               (x.Item.Type != (byte)ItemType.NonPlayerCharacter ||
                (x.Item.Health.HasBeenSet && x.Item.Health.Value > 0));
    }

    /// <summary>
    /// This predicate is not used by the code shown here.
    /// </summary>
    private static bool EligibleAggroItemsPredicate(Photon.MmoDemo.Client.Item x)
    {
        return x.Health.HasBeenSet && x.Health.Value > 0;
    }

    // Use this for initialization
    void Start ()
    {
        cachedTransform = transform;
        player = gameObject.GetComponent<Player>();
    }

    /// <summary>
    /// The enum order matters: the carrying check in Update compares with greater than to drop Item
    /// and FriendlyNpc.
    /// </summary>
    private enum PriorityTargetType
    {
        AggroEnemy,
        NonAggroEnemy,
        Item,
        FriendlyNpc
    }

    private PriorityTargetType GetPriorityTargetTypeForItem(Photon.MmoDemo.Client.Item item)
    {
        if (item.Type == (byte)ItemType.NonPlayerCharacter)
        {
            if (item.Friendly)
            {
                return PriorityTargetType.FriendlyNpc;
            }
            else
            {
                return PriorityTargetType.NonAggroEnemy;
            }
        }
        else if (item.Type == (byte)ItemType.Resource)
        {
            return PriorityTargetType.NonAggroEnemy;
        }

        return PriorityTargetType.Item;
    }

    /// <summary>
    /// A lower score wins, so larger multipliers make a type less likely to be picked. For example,
    /// a friendly NPC needs a score four times smaller than an aggro enemy to win.
    /// </summary>
    private static float GetMultiplierForPriority(PriorityTargetType priority)
    {
        switch (priority)
        {
            case PriorityTargetType.AggroEnemy:
                return 1f;
            case PriorityTargetType.NonAggroEnemy:
                return 1.5f;
            case PriorityTargetType.Item:
                return 2f;
            case PriorityTargetType.FriendlyNpc:
            default:
                return 4f;
        }
    }

    private static float CalcAutoTargetPriority(float distSquared, float angle, PriorityTargetType priority)
    {
        // The angle is clamped to at least 0.349 radians (20 degrees), so anything within 20
        // degrees of forward is ranked by distance alone and a score never drops to zero.
        angle = Mathf.Max(angle, 0.34906584f);

        // closer to our heading with shorter distances are better targets
        var total = (distSquared) * (angle);
        var multiplier = GetMultiplierForPriority(priority);

        return total * multiplier;
    }

	// Update is called once per frame
	void Update ()
    {
        // clear old dead active target
        if (activeTargetActor != null)
        {
            if (activeTargetActor.HasDied || !activeTargetActor.Item.Interactable.HasBeenSet || !activeTargetActor.Item.Interactable.Value)
            {
                SetTarget(null);
            }
        }

        // update our auto-target based on proximity
        Actor autoTargetActor = null;
        {
            // Starts at the maximum float so that the first candidate always wins.
            float priorityTotal = float.MaxValue;

            // use camera frustum planes to prune eligible actors
            // culling with frustum rejects targetting objects close to the player who are outside the viewport, which is generaly bad
            var frustumPlanes = GeometryUtility.CalculateFrustumPlanes(Camera.main);

            // clear the active target (target-lock) if it's outside the view
            if (activeTargetActor != null)
            {
                Vector3 activeTargeetPos;
                if (!GetPosition(activeTargetActor, out activeTargeetPos))
                {
                    Debug.LogError("failed to get position for active target actor " + activeTargetActor.name, activeTargetActor);
                    SetTarget(null);
                }
                else
                {
                    // Each actor is tested as a one-unit box at its position.
                    var test = GeometryUtility.TestPlanesAABB(frustumPlanes, new Bounds(activeTargeetPos, Vector3.one));
                    if (!test)
                    {
                        SetTarget(null);
                    }
                }
            }

            foreach(var actor in EligibleActors)
            {
                // get position
                Vector3 actorPos;
                if (!GetPosition(actor, out actorPos))
                {
                    Debug.LogError("PlayerTarget could not obtain a position for non-aggro'd actor ", actor);
                    continue;
                }

                // cull with camera fustrum
                var test = GeometryUtility.TestPlanesAABB(frustumPlanes, new Bounds(actorPos, Vector3.one));
                if (!test) { continue; }

                // if carrying a flag, don't bother to consider non-flag items
                var priority = GetPriorityTargetTypeForItem(actor.Item);
                if (player.IsCarryingItem() && priority > PriorityTargetType.NonAggroEnemy)
                {
                    continue;
                }

                // get distance
                var diff = actorPos - cachedTransform.position;
                var distSquared = diff.sqrMagnitude;

                // get angle from forward
                var angle = Mathf.Acos(Vector3.Dot(diff.normalized, cachedTransform.forward));

                var priorityVal = CalcAutoTargetPriority(distSquared, angle, priority);
                if (priorityVal < priorityTotal)
                {
                    priorityTotal = priorityVal;
                    autoTargetActor = actor;
                }
            }
        }

        // set the auto-target, ONLY THIS updates the UI - the client will make decisions on availible skill based on the AUTO TARGET
        // the server will then UPDATE target if the action is successfull
        SetAutoTargetedActor(autoTargetActor);

        // we need to update the ability bar to take newly valid/invalid targets into consideration
        GameController.Instance.UIManager.HUD.UpdateAbilityBar();
    }

    public Actor GetTargetActor()
    {
        // The auto target takes precedence over the locked target.
        return autoTargetSelectActor != null ? autoTargetSelectActor : activeTargetActor;
    }

    private void ClearTarget()
    {
        // always clear out any the actively locked target
        if (activeTargetActor != null)
        {
            CameraController.Instance.RemoveTarget(activeTargetActor.gameObject);

            activeTargetActor.IsTargetedByPlayer = false;
            activeTargetActor.Item.IsVisible.RemoveObserver(OnTargetItemVisibilityChanged);
            
            activeTargetActor = null;

            // Called after the field is nulled, so the HUD is told there is no active target.
            GameController.Instance.UIManager.HUD.OnActiveTargetActorChanged(activeTargetActor);
            GameController.Instance.UIManager.HUD.UpdateAbilityBar();

            Destroy(activeTargetIndicator);
            activeTargetIndicator = null;
        }

        SetAutoTargetedActor(null);
    }

    public void SetTarget(Actor targetActor, bool notifyServer = true)
    {
        // nothing to do for same target
        if (activeTargetActor == targetActor)
        {
            return;
        }

        // clear out any currently locked target
        ClearTarget();

        bool playAttackAction = true;

        // set up new target and show indicator
        if (IsValidTargetableActor(targetActor))
        {
            // track the locked Actor
            CameraController.Instance.AddTarget(targetActor.gameObject, 0.25f);

            // set up observer for visibility change
            var item = targetActor.Item;
            item.IsVisible.AddObserver(OnTargetItemVisibilityChanged);

            activeTargetActor = targetActor;
            activeTargetIndicator = InstantiateAndChild(TargetPrefab, targetActor.gameObject);
            ScaleIndicatorToModel(activeTargetIndicator, targetActor);
            activeTargetActor.IsTargetedByPlayer = true;

            GameController.Instance.UIManager.HUD.OnActiveTargetActorChanged(activeTargetActor);

            // if not friendly, no action necessary, go attack it
            if (!item.Friendly)
            {
                playAttackAction = false;
                if (notifyServer)
                {
                    // call the server and see if anything changes
                    Photon.MmoDemo.Client.Operations.SetTarget(item);
                }
            }
        }

        if (playAttackAction)
        {
            // tell the server to set us back to non-combat
            Photon.MmoDemo.Client.Operations.SetTarget(null);
        }
    }

    private bool IsValidTargetableActor(Actor actor)
    {
        return actor != null && !actor.HasDied;
    }

    private void SetAutoTargetedActor(Actor autoTargetedActor)
    {
        // nothing to do if trying to set the same actor again
        if (autoTargetSelectActor == autoTargetedActor)
        {
            return;
        }

        autoTargetSelectActor = autoTargetedActor;
        // The HUD is notified before the early returns, so it sees the auto target even when no
        // indicator is created.
        GameController.Instance.UIManager.HUD.OnAutoTargetActorChanged(autoTargetSelectActor);

        // remove previous auto-target indicator
        if (autoTargetSelectIndicator != null)
        {
            Destroy(autoTargetSelectIndicator);
            autoTargetSelectIndicator = null;
        }

        // if the auto target is already the active target, we're done
        if (activeTargetActor == autoTargetedActor)
        {
            return;
        }

        // if we have no auto target actor, we're done
        if (autoTargetedActor == null)
        {
            return;
        }

        // at this point there should be a new target to select
        autoTargetSelectIndicator = InstantiateAndChild(TargetSelectPrefab, autoTargetedActor.gameObject);
        ScaleIndicatorToModel(autoTargetSelectIndicator, autoTargetedActor);
    }

    private void ScaleIndicatorToModel(GameObject indicator, Actor target)
    {
        Vector3 indicatorScale = Vector3.one;
        
        if (target != null && indicator != null)
        {
            if (target.Item.SpellInRangeRadius.HasBeenSet)
            {
                // The radius gives a uniform scale. For example, a radius of 3 gives a scale of
                // (3,3,3).
                indicatorScale = Vector3.one * target.Item.SpellInRangeRadius.Value;
                if (indicator.transform.localScale != indicatorScale)
                {
                    indicator.transform.localScale = indicatorScale;
                }
            }
            else
            {
                BoxCollider targetBoxCollider = target.transform.GetComponentInChildren<BoxCollider>();
                if (targetBoxCollider != null)
                {
                    indicatorScale = targetBoxCollider.transform.localScale;
                }

                // Collider scales below 1 on x are ignored, so the prefab's own scale is kept.
                if (indicator.transform.localScale != indicatorScale && indicatorScale.x >= 1f)
                {
                    indicator.transform.localScale = indicatorScale;
                }
            }
        }
    }

    // autotarget select technically needs to be active during any action, so that the server can be told of intent prior to the actual action being processed
    public void SetActiveTargetFromAutoTarget()
    {
        if (autoTargetSelectActor != null)
        {
            // Locks the auto target and notifies the server before the action runs.
            SetTarget(autoTargetSelectActor);
        }

        // clear out auto target container after our starting our action
        SetAutoTargetedActor(null);
    }

    // actions (currently) are canceld when the target dissapers
    private void OnTargetItemVisibilityChanged(Photon.MmoDemo.Client.Item targetItem)
    {
        // Any visibility change, in either direction, drops the lock.
        SetTarget(null);
    }

    private GameObject InstantiateAndChild(GameObject prefab, GameObject parent)
    {
        GameObject instance = Instantiate(prefab) as GameObject;
        instance.transform.parent = parent.transform;
        // The prefab's world position becomes the offset from the parent.
        instance.transform.localPosition = prefab.transform.position;

        return instance;
    }

    bool GetPosition(Actor actor, out Vector3 position)
    {
        // Falls back to the item's network position when there is no transform.
        if (actor.transform == null)
        {
            if (actor.Item.Position == null)
            {
                position = Vector3.zero;
                return false;
            }
            else
            {
                position = Util.ToVector3(actor.Item.Position);
                return true;
            }
        }
        else
        {
            position = actor.transform.position;
            return true;
        }
    }
}
