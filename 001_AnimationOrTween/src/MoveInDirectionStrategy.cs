/*
 * Steers the player continuously in one direction, taken from joystick or pointer input. Each
 * frame, DoUpdate requests a move target one direction vector ahead of the player. With a
 * joystick, only InputDirectionChanged sets the direction. Otherwise InputPositionChanged derives
 * it from a ground hit. Failing that, it uses the mouse ray intersected with a horizontal plane at
 * the player's height.
 */
using UnityEngine;
using System;

using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;

public class MoveInDirectionStrategy : MoveStrategy
{
    Vector3 CurrentDirection
    {
        get;
        set;
    }

    public MoveInDirectionStrategy( Player player, bool usesJoystick )
        : base( player )
    {
        UsesJoystick = usesJoystick;
    }

    bool UsesJoystick
    {
        get;
        set;
    }

    public override void InputPositionChanged( Vector3 position )
    {
        if (UsesJoystick)
        {
            return;
        }

        var usedGround = false;
        var hitPos = InputController.GetGroundClickPos( position, out usedGround );
        if (usedGround)
        {
            var dir = hitPos - Player.transform.position;
            // Vectors longer than 1 are cut to unit length and shorter ones are kept, so a point
            // 0.5 away gives a half-length step.
            if (dir.sqrMagnitude > 1)
            {
                dir.Normalize();
            }
            CurrentDirection = dir;
        }
        else
        {
            var plane = new Plane( Vector3.up, Player.transform.position );
            var ray = Camera.main.ScreenPointToRay( Input.mousePosition );

            float dist;
            if (plane.Raycast( ray, out dist ))
            {
                var dir = ray.GetPoint( dist ) - Player.transform.position;
                if (dir.sqrMagnitude > 1)
                {
                    dir.Normalize();
                }
                CurrentDirection = dir;
            }
        }
    }

    public override void InputDirectionChanged( Vector3 direction )
    {
        if (UsesJoystick)
        {
            CurrentDirection = direction;
        }
    }

    protected override void DoUpdate()
    {
        var pos = Player.transform.position + CurrentDirection;
        // No request is sent while the look-ahead point is inside move-to-point range. For
        // example, a zero direction leaves the agent's current target unchanged.
        if (!Util.IsWithinRangeSquared( Player.transform.position, pos, GameConstants.SqrMoveToPointRange ))
        {
            var result = Player.NavigationController.RequestMoveTarget( Player.AgentId, pos.ToDtVector3() );
            if (!result)
            {
                Debug.LogWarning( "RequestMoveTarget failed for some reason", Player );
            }
        }
    }
}
