/*
 * Moves the player toward a target actor until it is within reach, then throws a carried item at
 * it or turns to face it and halts. The constructor turns toward the target and sends a first move
 * request. Each DoUpdate checks the range again and sends another request if needed. The strategy
 * completes when the target object is gone or after a throw. Reach is the throw range while
 * carrying an item and the player's attack range otherwise.
 */
using UnityEngine;
using System;

using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;

public class AttackStrategy : MoveStrategy
{
    GameObject TargetObject;

    bool DidInteract;

    public AttackStrategy( Player player, Actor targetActor )
        : base( player )
    {
        TargetObject = targetActor.gameObject;

        Player.FaceTarget( TargetObject.transform.position );

        RequestMoveTarget( TargetObject );
    }

    void RequestMoveTarget( GameObject targetObject )
    {
        var attackRange = Player.IsCarryingItem() ? GameConstants.ThrowRange : Player.AttackRange;
        var pos = Player.transform.position;
        var dirToMove = targetObject.transform.position - pos;
        var distToMove = Vector3.Magnitude( dirToMove );
        // The move stops at the edge of reach. For a target 10 units away and a range of 3, the
        // player moves 7 units. If the target is already inside range, Math.Max clamps this to 0
        // and the requested target is the player's own position.
        dirToMove = Vector3.Normalize( dirToMove ) * Math.Max( 0f, distToMove - attackRange );

        Player.NavigationController.RequestMoveTarget( Player.AgentId, (pos + dirToMove).ToDtVector3() );
    }

    protected override void DoUpdate()
    {
        if (TargetObject == null)
        {
            Complete();
            return;
        }

        var targetPos = TargetObject.transform.position;
        var attackRange = Player.IsCarryingItem() ? GameConstants.SqrThrowRange : Player.SqrAttackRange;
        if (Util.IsWithinRangeSquared( Player.transform.position, targetPos, attackRange ))
        {
            if (Player.IsCarryingItem())
            {
                Player.ThrowItem( TargetObject.transform.position );
                Complete();
            }
            else
            {
                Player.FaceTarget( TargetObject.transform.position );
                // Stop halts the agent without completing the strategy, so it re-chases if the
                // target moves out of range.
                Stop();
            }
        }
        else
        {
            RequestMoveTarget( TargetObject );
        }
    }
}
