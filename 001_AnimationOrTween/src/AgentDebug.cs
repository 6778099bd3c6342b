/*
 * Draws editor gizmos for one Detour crowd agent stored by Init. A line from the agent to its
 * target is colored by movement state, and a sphere above the agent is colored by move-request
 * state. Each path corner also gets a sphere. Init must be called before the first gizmo pass,
 * because OnDrawGizmos reads agent directly.
 */
using UnityEngine;
using Detour;
using Detour.DetourCrowd;

public class AgentDebug : MonoBehaviour
{
    private dtCrowdAgent agent;

    public void Init(dtCrowdAgent agent)
    {
        this.agent = agent;
    }

    private void OnDrawGizmos()
    {
        // The caller's gizmo color is restored after the two state-colored shapes, so the corner
        // spheres draw in that restored color.
        Color lastColor = Gizmos.color;
        Gizmos.color = GetColorForAgentState(agent.state);
        Gizmos.DrawLine(Util.ToVector3(agent.npos), Util.ToVector3(agent.targetPos));
        Gizmos.color = GetColorForAgentTargetState(agent.targetState);
        Vector3 sphereOffset = Util.ToVector3(agent.npos);
        sphereOffset.y += 3.0f;
        Gizmos.DrawSphere(sphereOffset, 0.25f);
        Gizmos.color = lastColor;

        // cornerVerts is a flat xyz array, so corner i uses indices 3i to 3i+2; corner 2 reads 6,
        // 7 and 8.
        for (int i = 0; i < agent.ncorners; ++i)
        {
            Vector3 p = new Vector3(agent.cornerVerts[i * 3],
                                    agent.cornerVerts[i * 3 + 1],
                                    agent.cornerVerts[i * 3 + 2]);
            Gizmos.DrawSphere(p, 0.25f);
        }
    }

    private Color GetColorForAgentState(byte agentState)
    {
        CrowdAgentState state = (CrowdAgentState)agentState;
        switch (state)
        {
            case CrowdAgentState.DT_CROWDAGENT_STATE_INVALID:
                return Color.red;
            case CrowdAgentState.DT_CROWDAGENT_STATE_WALKING:
                return Color.green;
            case CrowdAgentState.DT_CROWDAGENT_STATE_OFFMESH:
                return Color.yellow;
            default:
                break;
        }

        // Any byte that matches none of the three listed cases also draws red, including values
        // that name no enum member after the cast.
        return Color.red; // Invalid
    }

    private Color GetColorForAgentTargetState(byte agentTargetState)
    {
        MoveRequestState state = (MoveRequestState)agentTargetState;
        switch (state)
        {
            case MoveRequestState.DT_CROWDAGENT_TARGET_FAILED:
                return Color.red;
            case MoveRequestState.DT_CROWDAGENT_TARGET_VALID:
                return Color.green;
            case MoveRequestState.DT_CROWDAGENT_TARGET_REQUESTING:
                return Color.blue;
            case MoveRequestState.DT_CROWDAGENT_TARGET_WAITING_FOR_QUEUE:
                // Shares green with VALID, so these two states look the same in the gizmo.
                return Color.green;
            case MoveRequestState.DT_CROWDAGENT_TARGET_WAITING_FOR_PATH:
                return Color.yellow;
            case MoveRequestState.DT_CROWDAGENT_TARGET_VELOCITY:
                return Color.cyan;
            default:
                break;
        }

        return Color.white; // DT_CROWDAGENT_TARGET_NONE
    }
}
