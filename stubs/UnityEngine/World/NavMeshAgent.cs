// Stand-in for Unity's UnityEngine.AI.NavMeshAgent (AIModule): walks its transform straight to the destination on the ground plane each frame.
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float stoppingDistance;

        private Vector3 target;
        private bool hasTarget;
        private bool stopped;
        private Vector3 currentVelocity;

        public bool isStopped
        {
            get { return stopped; }
            set
            {
                stopped = value;
                if (value)
                {
                    currentVelocity = Vector3.zero;
                }
            }
        }

        public Vector3 velocity
        {
            get { return currentVelocity; }
            set { currentVelocity = value; }
        }

        // The destination on the ground plane; the agent's own position until one is set.
        public Vector3 destination
        {
            get { return hasTarget ? target : transform.position; }
            set { SetDestination(value); }
        }

        public NavMeshPath path
        {
            get
            {
                var result = new NavMeshPath();
                if (hasTarget)
                {
                    NavMesh.CalculatePath(transform.position, target, NavMesh.AllAreas, result);
                }
                return result;
            }
            set
            {
                if (value == null || value.points.Length == 0)
                {
                    ResetPath();
                    return;
                }
                SetDestination(value.points[value.points.Length - 1]);
            }
        }

        public bool SetDestination(Vector3 position)
        {
            target = NavMesh.OnGround(position);
            hasTarget = true;
            return true;
        }

        public void ResetPath()
        {
            hasTarget = false;
            currentVelocity = Vector3.zero;
        }

        // Moves the agent at once; its path is dropped.
        public bool Warp(Vector3 newPosition)
        {
            transform.position = NavMesh.OnGround(newPosition);
            ResetPath();
            return true;
        }

        // As in Unity, an agent disabled comes back fresh: no path, not stopped.
        protected internal override void OnEngineDisable()
        {
            ResetPath();
            stopped = false;
        }

        internal override void EngineFrame()
        {
            float dt = Time.deltaTime;
            if (!hasTarget || stopped || dt <= 0f)
            {
                currentVelocity = Vector3.zero;
                return;
            }
            Vector3 position = transform.position;
            float remaining = Vector3.Distance(position, target);
            // As in Unity, whole steps until within the stopping distance, not a stop exactly on it.
            float step = remaining > stoppingDistance ? Mathf.Min(speed * dt, remaining) : 0f;
            if (step <= 0f)
            {
                currentVelocity = Vector3.zero;
                return;
            }
            Vector3 next = Vector3.MoveTowards(position, target, step);
            transform.position = next;
            currentVelocity = (next - position) / dt;
        }
    }
}
