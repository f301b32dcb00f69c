// Stand-in for Unity's UnityEngine.AI.NavMesh, NavMeshHit and NavMeshPath (AIModule): the navmesh is the ground plane y = 0 and paths are straight.
namespace UnityEngine.AI
{
    public enum NavMeshPathStatus
    {
        PathComplete = 0,
        PathPartial = 1,
        PathInvalid = 2
    }

    public struct NavMeshHit
    {
        public Vector3 position;
        public Vector3 normal;
        public float distance;
        public bool hit;
    }

    public class NavMeshPath
    {
        internal Vector3[] points = new Vector3[0];

        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;

        public Vector3[] corners => (Vector3[])points.Clone();
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        public static float avoidancePredictionTime { get; set; } = 2f;

        // Nearest point of the plane y = 0, found when it lies within maxDistance.
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            // The areaMask is ignored here; Unity samples only the areas the mask includes.
            float distance = Mathf.Abs(sourcePosition.y);
            if (distance > maxDistance)
            {
                hit = new NavMeshHit { position = new Vector3(Mathf.Infinity, Mathf.Infinity, Mathf.Infinity), distance = Mathf.Infinity };
                return false;
            }
            hit = new NavMeshHit
            {
                position = OnGround(sourcePosition),
                normal = Vector3.up,
                distance = distance,
                hit = true
            };
            return true;
        }

        // The straight path [source, target].
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            // Every call succeeds with a complete path; Unity's CalculatePath returns false when
            // it finds no path.
            path.points = new[] { sourcePosition, targetPosition };
            path.status = NavMeshPathStatus.PathComplete;
            return true;
        }

        internal static Vector3 OnGround(Vector3 position)
        {
            return new Vector3(position.x, 0f, position.z);
        }
    }
}
