// Stand-in for Unity's NavMeshAgent: in its Update it walks at `speed` in a straight line through the corners
// of its path, faces the way it walks, and stops `stoppingDistance` short of the end. No avoidance, no
// off-mesh link traversal (the straight paths never use links).
namespace UnityEngine.AI
{
    public struct OffMeshLinkData
    {
        public Vector3 endPos;
        public OffMeshLink offMeshLink;
    }

    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float stoppingDistance;
        public float radius = 0.5f;
        public float baseOffset;
        public int areaMask = -1;
        public bool autoTraverseOffMeshLink = true;
        public bool isStopped;
        public Vector3 velocity;

        Vector3[] corners = new Vector3[0];
        int next;
        NavMeshPathStatus status = NavMeshPathStatus.PathInvalid;

        public bool hasPath => corners.Length > 0;
        /// <summary>
        /// Always false here, since paths are built at once; in Unity it stays true for a while
        /// after SetDestination when the path is still being worked out.
        /// </summary>
        public bool pathPending => false;
        /// <summary>
        /// Any active, enabled agent counts as on the mesh here, while Unity answers true only when
        /// the agent is actually bound to a NavMesh.
        /// </summary>
        public bool isOnNavMesh => isActiveAndEnabled;
        public bool isOnOffMeshLink => false;
        public OffMeshLinkData currentOffMeshLinkData => default;
        public NavMeshPathStatus pathStatus => status;
        public Vector3 pathEndPosition => hasPath ? corners[corners.Length - 1] : transform.position;

        public Vector3 nextPosition
        {
            get => transform.position;
            set => transform.position = value;
        }

        public Vector3 destination
        {
            get => pathEndPosition;
            set => SetDestination(value);
        }

        public NavMeshPath path
        {
            get
            {
                var p = new NavMeshPath { points = (Vector3[])corners.Clone() };
                p.status = status;
                return p;
            }
        }

        public float remainingDistance
        {
            get
            {
                if (!hasPath) return 0f;
                float d = 0f;
                Vector3 from = transform.position;
                for (int i = next; i < corners.Length; i++)
                {
                    d += Vector3.Distance(from, corners[i]);
                    from = corners[i];
                }
                return d;
            }
        }

        public Vector3 desiredVelocity =>
            hasPath && !isStopped && next < corners.Length && remainingDistance > stoppingDistance
                ? (corners[next] - transform.position).normalized * speed
                : Vector3.zero;

        public bool CalculatePath(Vector3 targetPosition, NavMeshPath navPath) =>
            NavMesh.CalculatePath(transform.position, targetPosition, areaMask, navPath);

        /// <summary>
        /// There is no on-mesh check here, unlike Unity, where SetDestination on an agent that is
        /// not placed on a NavMesh logs an error and returns false.
        /// </summary>
        public bool SetDestination(Vector3 targetPosition)
        {
            var p = new NavMeshPath();
            return CalculatePath(targetPosition, p) && SetPath(p);
        }

        public bool SetPath(NavMeshPath navPath)
        {
            corners = (Vector3[])navPath.points.Clone();
            status = navPath.status;
            next = 1;
            // A path that is assigned resumes the agent's movement toward its new end, as Unity documents.
            if (hasPath) isStopped = false;
            return hasPath;
        }

        public void ResetPath()
        {
            corners = new Vector3[0];
            velocity = Vector3.zero;
        }

        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            ResetPath();
            return true;
        }

        /// <summary>
        /// Does nothing here, unlike Unity, where this finishes the agent's traversal of its
        /// current off-mesh link.
        /// </summary>
        public void CompleteOffMeshLink()
        {
        }

        void Update()
        {
            if (!hasPath || isStopped || remainingDistance <= stoppingDistance)
            {
                velocity = Vector3.zero;
                return;
            }
            Vector3 start = transform.position, pos = start;
            float step = Mathf.Min(speed * Time.deltaTime, remainingDistance - stoppingDistance);
            while (step > 0f && next < corners.Length)
            {
                Vector3 to = corners[next] - pos;
                float d = to.magnitude;
                if (d <= step)
                {
                    pos = corners[next++];
                    step -= d;
                }
                else
                {
                    pos += to / d * step;
                    step = 0f;
                }
            }
            transform.position = pos;
            velocity = Time.deltaTime > 0f ? (pos - start) / Time.deltaTime : Vector3.zero;
            Vector3 flat = new Vector3(velocity.x, 0f, velocity.z);
            if (flat.sqrMagnitude > 1e-8f) transform.rotation = Quaternion.LookRotation(flat);
        }
    }
}
