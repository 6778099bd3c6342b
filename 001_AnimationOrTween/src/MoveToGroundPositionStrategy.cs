/*
 * Moves the player toward a clicked ground point. The point is pulled back in front of any
 * obstacle on the way and then snapped to the nearest navmesh polygon. The constructor runs these
 * queries and sends the move request, completing at once if no polygon is found. DoUpdate
 * completes the strategy when the agent collides with an obstacle this frame or comes within
 * move-to-point range of the snapped target.
 */
using UnityEngine;
using Detour;
using Detour.DetourCrowd;

using Photon.MmoDemo.Client;
using Photon.MmoDemo.Common;

public class MoveToGroundPositionStrategy : MoveStrategy
{
    public MoveToGroundPositionStrategy( Player player, Vector3 targetPos )
        : base( player )
    {
        dtCrowd crowd = Player.NavigationController.Crowd;

        dtNavMeshQuery navMeshQueryA = crowd.getNavMeshQuery();
        dtVector3 queryExtents = crowd.getQueryExtents();
        dtQueryFilter queryFilter = crowd.getFilter();

        var touchPoint = targetPos;
        var playerPos = Player.transform.position;
        float dist = 0f;
        dtVector3 segHitNormal = new dtVector3();
        var agent = crowd.getAgent( Player.AgentId );
        if (crowd.segmentObstaclesHitPoint( crowd.m_obstacles, playerPos.ToDtVector3(), targetPos.ToDtVector3(), ref dist, ref segHitNormal ))
        {
            var segDist = Vector3.Distance( touchPoint, playerPos );
            // dist is treated as a distance along the segment. For a 10-unit segment hit at 4,
            // tLocal is 0.4, so touchPoint lies 4 units along. It is then pulled back two agent
            // radii, so a 0.5 radius gives a final point 3 units out.
            var tLocal = dist / segDist;
            var dir = touchPoint - playerPos;
            touchPoint = playerPos + (dir * tLocal);
            touchPoint -= (dir.normalized * agent.@params.radius * 2);
        }

        dtPolyRef navMeshPolyRef = 0;
        dtVector3 nearestNavPos = new dtVector3();
        dtStatus status = navMeshQueryA.findNearestPoly( touchPoint.ToDtVector3(), queryExtents, queryFilter, ref navMeshPolyRef, ref nearestNavPos );
        // Both a failed status and a zero polygon reference abandon the move. The two warnings
        // tell these cases apart.
        if (!dtStatus.dtStatusSucceed( status ) || navMeshPolyRef == 0)
        {
            if (dtStatus.dtStatusFailed( status ))
            {
                Debug.LogWarning( "dtStatusFailed in findNearestPoly", Player );
            }
            else if (navMeshPolyRef == 0)
            {
                Debug.LogWarning( "couldn't find poly in findNearestPoly", Player );
            }
            Complete();
        }
        else
        {
            // The snapped navmesh point is stored so that DoUpdate's arrival check matches where
            // the agent is actually heading.
            TargetPos = nearestNavPos.ToVector3();
            Player.NavigationController.RequestMoveTarget( Player.AgentId, navMeshPolyRef, nearestNavPos );
        }
    }

    Vector3 TargetPos
    {
        get;
        set;
    }

    protected override void DoUpdate()
    {
        dtCrowd crowd = Player.NavigationController.Crowd;
        dtCrowdAgent agent = crowd.getAgent( Player.AgentId );
        if (crowd.agentCollidesObstacles( agent, Time.deltaTime, crowd.m_obstacles ))
        {
            Complete();
        }
        else if( Util.IsWithinRangeSquared( Player.transform.position, TargetPos, GameConstants.SqrMoveToPointRange ) )
        {
            Complete();
        }
    }
}
