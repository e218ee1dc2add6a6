// Stand-in for the engine's UnityEngine.AI navigation: the whole world counts as walkable, paths run straight to the goal and agents walk them with the frame loop.
using System;
using System.Collections.Generic;

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete = 0, PathPartial = 1, PathInvalid = 2 }

    public enum NavMeshBuildSourceShape { Mesh = 0, Terrain = 1, Box = 2, Sphere = 3, Capsule = 4, ModifierBox = 5 }

    public struct NavMeshBuildSource
    {
        public Matrix4x4 transform { get; set; }
        public Vector3 size { get; set; }
        public NavMeshBuildSourceShape shape { get; set; }
        public int area { get; set; }
        public Object sourceObject { get; set; }
        public Component component { get; set; }
    }

    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public bool hit { get; set; }
    }

    public sealed class NavMeshPath
    {
        internal Vector3[] m_Corners = new Vector3[0];

        public Vector3[] corners { get { return (Vector3[])m_Corners.Clone(); } }
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        static readonly float[] s_AreaCosts = CreateCosts();

        static float[] CreateCosts()
        {
            float[] costs = new float[32];
            for (int i = 0; i < costs.Length; i++) costs[i] = 1f;
            return costs;
        }

        public static void SetAreaCost(int areaIndex, float cost) { s_AreaCosts[areaIndex] = cost; }
        public static float GetAreaCost(int areaIndex) { return s_AreaCosts[areaIndex]; }

        // Every point lies on the walkable surface, so the nearest one is the point itself.
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            // Unlike Unity, which searches the baked NavMesh within maxDistance and areaMask and
            // returns false when nothing lies in reach, this stub always returns true with the
            // source position itself.
            hit = new NavMeshHit { position = sourcePosition, normal = Vector3.up, distance = 0f, hit = true };
            return true;
        }

        // The path runs straight from the start to the goal.
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            // Unlike Unity, which routes around unwalkable areas and can give a partial or invalid
            // path, this stub ignores areaMask and always gives a complete two-corner path from
            // start to goal.
            path.m_Corners = new[] { sourcePosition, targetPosition };
            path.status = NavMeshPathStatus.PathComplete;
            return true;
        }
    }

    // Walks its path one corner at a time at its speed each frame, turning to face where it goes.
    public class NavMeshAgent : Behaviour
    {
        static readonly List<NavMeshAgent> s_Agents = new List<NavMeshAgent>();
        static bool s_Hooked;

        NavMeshPath m_Path = new NavMeshPath();
        int m_Corner;

        public NavMeshAgent()
        {
            s_Agents.Add(this);
            if (s_Hooked) return;
            s_Hooked = true;
            EngineLoop.AddFrameTask(MoveAll);
        }

        public float speed { get; set; } = 3.5f;
        public float stoppingDistance { get; set; }
        public bool isStopped { get; set; }
        public bool updatePosition { get; set; } = true;
        public bool updateRotation { get; set; } = true;
        public Vector3 velocity { get; private set; }

        public bool hasPath { get { return m_Corner < m_Path.m_Corners.Length; } }
        public Vector3 destination { get { return hasPath ? m_Path.m_Corners[m_Path.m_Corners.Length - 1] : transform.position; } set { SetDestination(value); } }

        public NavMeshPath path
        {
            get
            {
                var copy = new NavMeshPath { status = m_Path.status };
                copy.m_Corners = m_Path.m_Corners;
                return copy;
            }
            set { SetPath(value); }
        }

        // The corner the agent is heading for; its own position once it has arrived.
        public Vector3 steeringTarget { get { return hasPath ? m_Path.m_Corners[m_Corner] : transform.position; } }

        public float remainingDistance
        {
            get
            {
                if (!hasPath) return 0f;
                float d = Vector3.Distance(transform.position, m_Path.m_Corners[m_Corner]);
                for (int i = m_Corner + 1; i < m_Path.m_Corners.Length; i++) d += Vector3.Distance(m_Path.m_Corners[i - 1], m_Path.m_Corners[i]);
                return d;
            }
        }

        public bool SetDestination(Vector3 target)
        {
            var p = new NavMeshPath();
            // Unlike Unity, which can compute the path over later frames while pathPending is
            // true, this stub sets the path at once.
            NavMesh.CalculatePath(transform.position, target, NavMesh.AllAreas, p);
            return SetPath(p);
        }

        public bool SetPath(NavMeshPath path)
        {
            m_Path = new NavMeshPath { status = path.status };
            m_Path.m_Corners = path.m_Corners;
            m_Corner = m_Path.m_Corners.Length > 1 ? 1 : m_Path.m_Corners.Length;
            return path.status != NavMeshPathStatus.PathInvalid;
        }

        public void ResetPath()
        {
            m_Path = new NavMeshPath();
            m_Corner = 0;
            velocity = Vector3.zero;
        }

        public bool Warp(Vector3 newPosition)
        {
            // Unlike Unity, which returns false when the new position is not near the NavMesh,
            // this stub always moves the agent and returns true.
            transform.position = newPosition;
            ResetPath();
            return true;
        }

        void Move(float deltaTime)
        {
            velocity = Vector3.zero;
            if (isStopped || !hasPath) return;
            // Unlike Unity's agent, which speeds up by its acceleration and turns at its
            // angularSpeed, this stub moves at full speed from the first frame and faces its
            // direction of travel at once.
            float step = speed * deltaTime;
            Vector3 position = transform.position;
            while (hasPath && step > 0f)
            {
                Vector3 corner = m_Path.m_Corners[m_Corner];
                bool last = m_Corner == m_Path.m_Corners.Length - 1;
                Vector3 delta = corner - position;
                float toGo = delta.magnitude - (last ? stoppingDistance : 0f);
                if (toGo <= step)
                {
                    position += delta.normalized * Math.Max(0f, toGo);
                    step -= Math.Max(0f, toGo);
                    m_Corner++;
                }
                else
                {
                    position += delta.normalized * step;
                    step = 0f;
                }
            }
            Vector3 moved = position - transform.position;
            velocity = deltaTime > 0f ? moved / deltaTime : Vector3.zero;
            if (updatePosition) transform.position = position;
            Vector3 flat = new Vector3(moved.x, 0f, moved.z);
            if (updateRotation && flat.sqrMagnitude > 1e-8f) transform.rotation = Quaternion.LookRotation(flat);
        }

        static void MoveAll()
        {
            s_Agents.RemoveAll(a => a.m_Destroyed);
            foreach (NavMeshAgent agent in s_Agents.ToArray())
                if (agent.isActiveAndEnabled) agent.Move(Time.deltaTime);
        }
    }
}
