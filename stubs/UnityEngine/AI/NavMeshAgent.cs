// Stand-in for UnityEngine.AI.NavMeshAgent: no navmesh; the agent walks straight to its destination at
// its speed each frame, turns toward the walking direction at angularSpeed, and stops within stoppingDistance.
namespace UnityEngine.AI
{
    /// <summary>
    /// Keeps its own position, reread from the transform before each step while updatePosition is
    /// on; velocity is the distance actually moved per second.
    /// </summary>
    public class NavMeshAgent : Behaviour
    {
        Vector3 m_Position, m_Destination;
        bool m_UpdatePosition = true;

        public float speed { get; set; } = 3.5f;
        public float angularSpeed { get; set; } = 120f;
        public float stoppingDistance { get; set; }
        public bool autoRepath { get; set; } = true;
        public bool updateRotation { get; set; } = true;
        public bool isStopped { get; set; }
        public bool hasPath { get; private set; }
        public Vector3 velocity { get; private set; }


        /// <summary>Turning it back on moves the transform to the simulated position, as documented.</summary>
        public bool updatePosition
        {
            get => m_UpdatePosition;
            set { if (value && !m_UpdatePosition && transform != null) transform.position = m_Position; m_UpdatePosition = value; }
        }

        public Vector3 destination { get => hasPath ? m_Destination : m_Position; set => SetDestination(value); }

        public bool SetDestination(Vector3 target)
        {
            SyncFromTransform();
            m_Destination = target;
            hasPath = true;
            // Always true here; Unity gives false when it cannot request a path, as off the
            // navmesh.
            return true;
        }

        public void ResetPath() { hasPath = false; velocity = Vector3.zero; }

        public bool Warp(Vector3 newPosition)
        {
            m_Position = newPosition;
            if (m_UpdatePosition) transform.position = newPosition;
            ResetPath();
            return true;
        }

        void SyncFromTransform() { if (m_UpdatePosition && transform != null) m_Position = transform.position; }

        void OnEnable() => m_Position = transform.position;
        void OnDisable() => ResetPath();

        void Update()
        {
            SyncFromTransform();
            var dt = Time.deltaTime;
            velocity = Vector3.zero;
            if (!hasPath || isStopped || dt <= 0f) return;
            var toTarget = m_Destination - m_Position;
            var distance = toTarget.magnitude;
            if (distance <= stoppingDistance || distance < 1e-4f)
            {
                if (distance < 1e-4f) hasPath = false;
                return;
            }
            var from = m_Position;
            // Full speed at once; Unity accelerates.
            m_Position = Vector3.MoveTowards(m_Position, m_Destination, speed * dt);
            velocity = (m_Position - from) / dt;
            var flat = new Vector3(toTarget.x, 0f, toTarget.z);
            if (updateRotation && flat.sqrMagnitude > 1e-8f)
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(flat), angularSpeed * dt);
            if (m_UpdatePosition) transform.position = m_Position;
        }
    }
}
