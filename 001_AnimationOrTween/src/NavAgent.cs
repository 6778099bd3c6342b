/*
 * Moves a mover object toward a target object by driving a single Detour crowd agent. Start loads
 * the scene's nav mesh and adds the agent at the origin. Move snaps both objects onto the mesh,
 * resets the agent at the mover and requests the target. Each Update steps the controller and,
 * while moving, copies the agent position onto the mover; the gizmos trace the agent's path
 * corners.
 */
using Detour;
using Detour.DetourCrowd;
using UnityEngine;

public class NavAgent : MonoBehaviour
{
    public GameObject mover, target;

    private int agentId;

    private enum State
    {
        Idle,
        Moving
    }

    private State state;

    private readonly NavigationController navController = new NavigationController();

    private void Start()
    {
        state = State.Idle;
        SetupAgent();
    }

    private void SetupAgent()
    {
        // The as-cast yields null when the scene has no NavMeshHolder, and that null is passed
        // straight to LoadNavMesh.
        NavMeshHolder navMeshHolder = FindObjectOfType(typeof(NavMeshHolder)) as NavMeshHolder;
        navController.LoadNavMesh(navMeshHolder, Application.loadedLevelName);
        dtCrowdAgentParams agentParams = new dtCrowdAgentParams();
        agentParams.radius = 0.5f;
        agentParams.height = 2.0f;
        agentParams.maxAcceleration = 11.5f;
        agentParams.maxSpeed = 1;
        // Both ranges scale with radius: with 0.5 they come to 6 and 15 units.
        agentParams.collisionQueryRange = agentParams.radius * 12.0f;
        agentParams.pathOptimizationRange = agentParams.radius * 30.0f;
        agentParams.updateFlags = 0;
        agentParams.updateFlags |= (byte) 1;
        // The origin start is temporary, because Move resets the agent to the mover's clamped
        // position.
        agentId = navController.Crowd.addAgent(Util.ToDtVector3(Vector3.zero), agentParams); // default startPos to zero
    }

    public void Move()
    {
        // State drops to Idle before any check, so a failed Move stops Update from writing the
        // agent position onto the mover.
        state = State.Idle;
        Debug.Log("Move()");
        if (!Application.isPlaying)
        {
            Debug.Log("NavAgent: Requires game to be playing.");
            return;
        }
        if (!TryClampToNavMesh(mover))
        {
            Debug.Log("NavAgent: Couldn't clamp mover to nav mesh.");
            return;
        }
        if (!TryClampToNavMesh(target))
        {
            Debug.Log("NavAgent: Couldn't clamp target to nav mesh.");
            return;
        }

        // Resetting before the request makes the path start from the mover's clamped position
        // rather than from wherever the agent last was.
        navController.Crowd.ResetAgent(agentId, Util.ToDtVector3(mover.transform.position));
        navController.RequestMoveTarget(agentId, Util.ToDtVector3(target.transform.position));
        state = State.Moving;
    }

    private void Update()
    {
        navController.Update();
        if (state == State.Moving)
        {
            dtCrowdAgent agent = navController.Crowd.getAgent(agentId);
            UpdateAgent(agent);
        }
    }

    private void OnDrawGizmos()
    {
        if (state == State.Moving)
        {
            if (mover == null)
            {
                return;
            }
            Gizmos.DrawWireSphere(mover.transform.position, 10.0f);
            dtCrowdAgent agent = navController.Crowd.getAgent(agentId);
            Vector3 prev = mover.transform.position;
            // A new Random is created on each gizmo pass, so segment colors change from one redraw
            // to the next.
            System.Random r = new System.Random();
            for (int i = 0; i < agent.ncorners; i++)
            {
                float x = agent.cornerVerts[i * 3];
                float y = agent.cornerVerts[(i * 3) + 1];
                float z = agent.cornerVerts[(i * 3) + 2];
                Vector3 cur = new Vector3(x, y, z);
                Gizmos.color = new Color((float) r.NextDouble(), (float) r.NextDouble(), (float) r.NextDouble(), 1);
                Gizmos.DrawLine(prev, cur);
                prev = cur;
            }
            Debug.Log("agent.corridor.getPathCount(): " + agent.corridor.getPathCount());
            Debug.Log("agent.ncorners: " + agent.ncorners);
        }
    }

    private void UpdateAgent(dtCrowdAgent agent)
    {
        if (mover == null)
        {
            return;
        }
        mover.transform.position = Util.ToVector3(agent.npos);
    }

    /// <summary>
    /// Snaps the object onto the nav mesh within the crowd's query extents. On failure the object
    /// is not moved and false is returned.
    /// </summary>
    private bool TryClampToNavMesh(GameObject gameObject)
    {
        dtCrowd crowd = navController.Crowd;
        dtVector3 clampPoint = Util.ToDtVector3(gameObject.transform.position);
        if (!crowd.TryGetNavMeshPosition(crowd.getQueryExtents(), ref clampPoint))
        {
            return false;
        }
        gameObject.transform.position = Util.ToVector3(clampPoint);
        return true;
    }
}
