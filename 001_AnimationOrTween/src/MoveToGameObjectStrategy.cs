/*
 * Walks the player to an actor carrying an item and interacts with it once within the item's
 * interaction range. The constructor picks that range and interacts at once if the player is
 * already close. Otherwise it sends a move request, and so does each DoUpdate, both only while
 * AttackTimer is not positive. Interact completes the strategy, and DoUpdate also completes it if
 * the target object is destroyed.
 */
using UnityEngine;
using System;

using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;

public class MoveToGameObjectStrategy : MoveStrategy
{
    GameObject TargetObject
    {
        get;
        set;
    }

    Item TargetItem
    {
        get;
        set;
    }

    float InteractionRangeSquared
    {
        get;
        set;
    }

    bool DidInteract
    {
        get;
        set;
    }

    public MoveToGameObjectStrategy( Player player, Actor targetActor )
        : base( player )
    {
        TargetObject = targetActor.gameObject;
        TargetItem = targetActor.Item;

        // A positive, set range is squared, so 2 becomes 4. An unset or non-positive range falls
        // back to the friendly NPC constant.
        if ( TargetItem.InteractionRange.HasBeenSet
          && TargetItem.InteractionRange.Value > 0 )
        {
            InteractionRangeSquared = TargetItem.InteractionRange.Value * TargetItem.InteractionRange.Value;
        }
        else
        {
            InteractionRangeSquared = GameConstants.SqrFriendlyNpcInteractionRange;
        }

        var targetPos = TargetObject.transform.position;
        if (Util.IsWithinRangeSquared( Player.transform.position, targetPos, InteractionRangeSquared ))
        {
            Interact();
        }
        else
        {
            if (Player.AttackTimer <= 0)
            {
                Player.NavigationController.RequestMoveTarget( Player.AgentId, TargetObject.transform.position.ToDtVector3() );
            }
        }
    }

    protected override void DoUpdate()
    {
        if (TargetObject == null)
        {
            Complete();
            return;
        }

        if (Player.AttackTimer <= 0)
        {
            var targetPos = TargetObject.transform.position;
            if (Util.IsWithinRangeSquared( Player.transform.position, targetPos, InteractionRangeSquared ))
            {
                Interact();
            }
            else
            {
                Player.NavigationController.RequestMoveTarget( Player.AgentId, targetPos.ToDtVector3() );
            }
        }
    }

    void Interact()
    {
        // Complete stops further DoUpdate calls, and this flag keeps Player.Interact from firing
        // twice for one strategy.
        if (DidInteract)
            return;

        DidInteract = true;
        Player.FaceTarget( TargetObject.transform.position );
        Player.Interact( TargetItem.Id, TargetItem.Type );
        Complete();
    }
}
