// Stand-in for DetourCrowd, Detour's crowd simulation: each agent moves straight toward its target at
// its maximum speed on update, on Detour's flat plane. Temporary obstacles are triangles tested in the
// ground plane (x, z).
using System;
using System.Collections.Generic;
using Detour;
using Detour.DetourCrowd;

namespace Detour.DetourCrowd
{
    /// <summary>
    /// The crowd, as files importing Detour.DetourCrowd name it. Its members sit on the base class
    /// DetourCrowd.dtCrowd, the name used by files that import only Detour.
    /// </summary>
    public class dtCrowd : global::DetourCrowd.dtCrowd
    {
    }

    public enum CrowdAgentState : byte
    {
        DT_CROWDAGENT_STATE_INVALID,
        DT_CROWDAGENT_STATE_WALKING,
        DT_CROWDAGENT_STATE_OFFMESH,
    }

    public enum MoveRequestState : byte
    {
        DT_CROWDAGENT_TARGET_NONE,
        DT_CROWDAGENT_TARGET_FAILED,
        DT_CROWDAGENT_TARGET_VALID,
        DT_CROWDAGENT_TARGET_REQUESTING,
        DT_CROWDAGENT_TARGET_WAITING_FOR_QUEUE,
        DT_CROWDAGENT_TARGET_WAITING_FOR_PATH,
        DT_CROWDAGENT_TARGET_VELOCITY,
    }

    public class dtCrowdAgentParams
    {
        public float radius;
        public float height;
        public float maxAcceleration;
        public float maxSpeed;
        public float collisionQueryRange;
        public float pathOptimizationRange;
        public byte updateFlags;
    }

    /// <summary>The agent's path; on the plane it is the target polygon alone while a target is set.</summary>
    public class dtPathCorridor
    {
        internal int pathCount;

        public int getPathCount()
        {
            return pathCount;
        }
    }

    public class dtCrowdAgent
    {
        public bool active;
        public byte state;
        public dtCrowdAgentParams @params;
        public dtVector3 npos;
        public dtVector3 vel;
        public byte targetState;
        public dtPolyRef targetRef;
        public dtVector3 targetPos;
        public dtPathCorridor corridor = new dtPathCorridor();
        /// <summary>Path corners as x, y, z triples; here the target while moving.</summary>
        public float[] cornerVerts = new float[3];
        public int ncorners;
    }

    public static class ExtensionMethods
    {
        /// <summary>Moves the target onto the plane and requests it.</summary>
        public static bool RequestMoveTarget(this global::DetourCrowd.dtCrowd crowd, int agentIndex, dtVector3 pos)
        {
            dtPolyRef polyRef = 0;
            dtVector3 nearest = new dtVector3();
            crowd.getNavMeshQuery().findNearestPoly(pos, crowd.getQueryExtents(), crowd.getFilter(), ref polyRef, ref nearest);
            return crowd.requestMoveTarget(agentIndex, polyRef, nearest);
        }
    }
}

namespace DetourCrowd
{
    /// <summary>A temporary obstacle: triangles given as vertex triples (x, y, z) and index triples.</summary>
    public class dtObstacle
    {
        internal float[] vertices;
        internal int[] triangles;
    }

    /// <summary>The crowd's members (see Detour.DetourCrowd.dtCrowd, which is what gets created).</summary>
    public class dtCrowd
    {
        public List<dtObstacle> m_obstacles = new List<dtObstacle>();

        private readonly List<dtCrowdAgent> agents = new List<dtCrowdAgent>();
        private readonly dtNavMeshQuery query = new dtNavMeshQuery();
        private readonly dtQueryFilter filter = new dtQueryFilter();
        private dtVector3 queryExtents = new dtVector3(1f, 1f, 1f);

        /// <summary>Agents are not capped; the extents follow the largest agent radius.</summary>
        public bool init(int maxAgents, float maxAgentRadius, dtNavMesh nav)
        {
            queryExtents = new dtVector3(maxAgentRadius * 2f, maxAgentRadius * 1.5f, maxAgentRadius * 2f);
            return true;
        }

        public dtNavMeshQuery getNavMeshQuery()
        {
            return query;
        }

        public dtQueryFilter getFilter()
        {
            return filter;
        }

        public dtVector3 getQueryExtents()
        {
            return queryExtents;
        }

        public int getAgentCount()
        {
            return agents.Count;
        }

        public dtCrowdAgent getAgent(int index)
        {
            return index >= 0 && index < agents.Count ? agents[index] : null;
        }

        /// <summary>Adds an agent standing on the plane at pos; returns its index.</summary>
        public int addAgent(dtVector3 pos, dtCrowdAgentParams agentParams)
        {
            var agent = new dtCrowdAgent();
            agent.active = true;
            agent.state = (byte)CrowdAgentState.DT_CROWDAGENT_STATE_WALKING;
            agent.@params = agentParams;
            agent.npos = dtNavMeshQuery.OnGround(pos);
            agents.Add(agent);
            return agents.Count - 1;
        }

        /// <summary>Puts the agent at pos on the plane, standing still with no target.</summary>
        public void ResetAgent(int index, dtVector3 pos)
        {
            dtCrowdAgent agent = getAgent(index);
            if (agent == null)
            {
                return;
            }
            agent.npos = dtNavMeshQuery.OnGround(pos);
            agent.vel = new dtVector3();
            agent.targetState = (byte)MoveRequestState.DT_CROWDAGENT_TARGET_NONE;
            agent.targetRef = 0;
            agent.corridor.pathCount = 0;
            agent.ncorners = 0;
        }

        public bool requestMoveTarget(int index, dtPolyRef polyRef, dtVector3 pos)
        {
            dtCrowdAgent agent = getAgent(index);
            if (agent == null || polyRef == 0)
            {
                return false;
            }
            agent.targetRef = polyRef;
            agent.targetPos = pos;
            agent.targetState = (byte)MoveRequestState.DT_CROWDAGENT_TARGET_VALID;
            agent.corridor.pathCount = 1;
            return true;
        }

        /// <summary>Clamps pos onto the plane; always succeeds.</summary>
        public bool TryGetNavMeshPosition(dtVector3 extents, ref dtVector3 pos)
        {
            pos = dtNavMeshQuery.OnGround(pos);
            return true;
        }

        /// <summary>Moves every agent with a target straight toward it at its maximum speed.</summary>
        public void update(float dt, object agentsToUpdate, object debug)
        {
            foreach (dtCrowdAgent agent in agents)
            {
                agent.ncorners = 0;
                if (!agent.active || agent.targetState != (byte)MoveRequestState.DT_CROWDAGENT_TARGET_VALID)
                {
                    agent.vel = new dtVector3();
                    continue;
                }
                float dx = agent.targetPos.x - agent.npos.x;
                float dy = agent.targetPos.y - agent.npos.y;
                float dz = agent.targetPos.z - agent.npos.z;
                float distance = (float)Math.Sqrt(dx * dx + dy * dy + dz * dz);
                float step = Math.Max(agent.@params.maxSpeed, 0f) * dt;
                if (distance <= step || distance < 1e-4f)
                {
                    agent.npos = agent.targetPos;
                    agent.vel = new dtVector3();
                    continue;
                }
                float speed = step > 0f ? agent.@params.maxSpeed : 0f;
                agent.vel = new dtVector3(dx / distance * speed, dy / distance * speed, dz / distance * speed);
                agent.npos = new dtVector3(agent.npos.x + agent.vel.x * dt, agent.npos.y + agent.vel.y * dt, agent.npos.z + agent.vel.z * dt);
                agent.cornerVerts[0] = agent.targetPos.x;
                agent.cornerVerts[1] = agent.targetPos.y;
                agent.cornerVerts[2] = agent.targetPos.z;
                agent.ncorners = 1;
            }
        }

        /// <summary>Adds an obstacle made of triangles (vertices: x, y, z triples; triangles: index triples).</summary>
        public dtObstacle addObstacle(float[] vertices, int[] triangles)
        {
            var obstacle = new dtObstacle();
            obstacle.vertices = vertices ?? new float[0];
            obstacle.triangles = triangles ?? new int[0];
            m_obstacles.Add(obstacle);
            return obstacle;
        }

        public void removeObstacle(dtObstacle obstacle)
        {
            m_obstacles.Remove(obstacle);
        }

        /// <summary>
        /// Whether the segment start-end crosses an obstacle edge in the ground plane; if so, dist is
        /// the distance from start to the first crossing and hitNormal that edge's normal.
        /// </summary>
        public bool segmentObstaclesHitPoint(List<dtObstacle> obstacles, dtVector3 start, dtVector3 end, ref float dist, ref dtVector3 hitNormal)
        {
            float rx = end.x - start.x;
            float rz = end.z - start.z;
            float best = float.MaxValue;
            foreach (dtObstacle obstacle in obstacles)
            {
                int[] tris = obstacle.triangles;
                float[] v = obstacle.vertices;
                for (int t = 0; t + 2 < tris.Length; t += 3)
                {
                    for (int e = 0; e < 3; e++)
                    {
                        int a = tris[t + e] * 3;
                        int b = tris[t + (e + 1) % 3] * 3;
                        if (a + 2 >= v.Length || b + 2 >= v.Length)
                        {
                            continue;
                        }
                        float sx = v[b] - v[a];
                        float sz = v[b + 2] - v[a + 2];
                        float denom = rx * sz - rz * sx;
                        if (Math.Abs(denom) < 1e-6f)
                        {
                            continue;
                        }
                        float qx = v[a] - start.x;
                        float qz = v[a + 2] - start.z;
                        float tHit = (qx * sz - qz * sx) / denom;
                        float uHit = (qx * rz - qz * rx) / denom;
                        if (tHit >= 0f && tHit <= 1f && uHit >= 0f && uHit <= 1f && tHit < best)
                        {
                            best = tHit;
                            float length = (float)Math.Sqrt(sx * sx + sz * sz);
                            hitNormal = new dtVector3(-sz / length, 0f, sx / length);
                        }
                    }
                }
            }
            if (best == float.MaxValue)
            {
                return false;
            }
            dist = best * (float)Math.Sqrt(rx * rx + rz * rz);
            return true;
        }

        /// <summary>Whether the agent's next step (its velocity over dt) crosses an obstacle edge.</summary>
        public bool agentCollidesObstacles(dtCrowdAgent agent, float dt, List<dtObstacle> obstacles)
        {
            var next = new dtVector3(agent.npos.x + agent.vel.x * dt, agent.npos.y + agent.vel.y * dt, agent.npos.z + agent.vel.z * dt);
            float dist = 0f;
            var normal = new dtVector3();
            return segmentObstaclesHitPoint(obstacles, agent.npos, next, ref dist, ref normal);
        }
    }
}
