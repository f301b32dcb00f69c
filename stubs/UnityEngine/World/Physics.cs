// Stand-in for Unity's UnityEngine.Physics and RaycastHit (PhysicsModule): colliders are spheres; rays hit the nearest solid one, triggers send enter/exit between layers the collision matrix lets meet.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;

        public Transform transform => collider == null ? null : collider.transform;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        private static readonly List<Collider> colliders = new List<Collider>();
        private static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        // The layer collision matrix (project settings): bit b of ignored[a] set means layers a and b never meet.
        private static readonly int[] ignored = new int[32];

        // Counts frames (one per UpdateTriggers); ParticleSystem uses it for "the frame after".
        internal static int FrameCount { get; private set; }

        internal static void Register(Collider collider)
        {
            if (!colliders.Contains(collider))
            {
                colliders.Add(collider);
            }
        }

        internal static void Unregister(Collider collider)
        {
            colliders.Remove(collider);
        }

        internal static void Reset()
        {
            colliders.Clear();
            touching.Clear();
            System.Array.Clear(ignored);
            FrameCount = 0;
        }

        public static void IgnoreLayerCollision(int layer1, int layer2)
        {
            ignored[layer1] |= 1 << layer2;
            ignored[layer2] |= 1 << layer1;
        }

        private static bool LayersMeet(Collider a, Collider b)
        {
            return (ignored[a.gameObject.layer] & (1 << b.gameObject.layer)) == 0;
        }

        private static bool IsLive(Collider c)
        {
            return c != null && c.enabled && c.gameObject.activeInHierarchy;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            float best = maxDistance;
            foreach (Collider c in colliders)
            {
                float radius = c.SphereRadius;
                if (!IsLive(c) || c.isTrigger || radius <= 0f)
                {
                    continue;
                }
                Vector3 center = c.SphereCenter;
                Vector3 toCenter = center - ray.origin;
                // As in Unity, a ray starting inside a collider does not hit it.
                if (toCenter.sqrMagnitude <= radius * radius)
                {
                    continue;
                }
                float along = Vector3.Dot(toCenter, ray.direction);
                float offAxisSqr = toCenter.sqrMagnitude - along * along;
                if (along < 0f || offAxisSqr > radius * radius)
                {
                    continue;
                }
                float distance = along - Mathf.Sqrt(radius * radius - offAxisSqr);
                if (distance > best)
                {
                    continue;
                }
                best = distance;
                found = true;
                hitInfo.collider = c;
                hitInfo.distance = distance;
                hitInfo.point = ray.GetPoint(distance);
                hitInfo.normal = (hitInfo.point - center).normalized;
            }
            return found;
        }

        public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity)
        {
            return Raycast(ray, out _, maxDistance);
        }

        // Called by the engine once a frame after EngineFrame: OnTriggerEnter/Exit to both objects of
        // each pair (at least one trigger, on layers that meet) that starts or stops touching. As in
        // Unity, a pair that ends because a collider was disabled, deactivated or destroyed gets no exit.
        internal static void UpdateTriggers()
        {
            colliders.RemoveAll(c => c == null);
            var live = colliders.FindAll(c => IsLive(c) && c.SphereRadius > 0f);
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider a = live[i];
                    Collider b = live[j];
                    if ((!a.isTrigger && !b.isTrigger) || !LayersMeet(a, b) || SameBody(a, b))
                    {
                        continue;
                    }
                    float reach = a.SphereRadius + b.SphereRadius;
                    if ((a.SphereCenter - b.SphereCenter).sqrMagnitude <= reach * reach)
                    {
                        now.Add(Order(a, b));
                    }
                }
            }

            var previous = touching;
            touching = now;
            foreach (var pair in previous)
            {
                if (!now.Contains(pair) && IsLive(pair.Item1) && IsLive(pair.Item2))
                {
                    Send("OnTriggerExit", pair.Item1, pair.Item2);
                }
            }
            foreach (var pair in now)
            {
                if (!previous.Contains(pair))
                {
                    Send("OnTriggerEnter", pair.Item1, pair.Item2);
                }
            }
            FrameCount++;
        }

        private static void Send(string message, Collider a, Collider b)
        {
            if (a != null && b != null)
            {
                a.gameObject.SendMessage(message, b, SendMessageOptions.DontRequireReceiver);
            }
            if (a != null && b != null)
            {
                b.gameObject.SendMessage(message, a, SendMessageOptions.DontRequireReceiver);
            }
        }

        private static (Collider, Collider) Order(Collider a, Collider b)
        {
            return a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
        }

        // Colliders of one object or of an object and its children act as one body and never touch each other.
        private static bool SameBody(Collider a, Collider b)
        {
            return IsSelfOrAncestor(a.transform, b.transform) || IsSelfOrAncestor(b.transform, a.transform);
        }

        private static bool IsSelfOrAncestor(Transform ancestor, Transform t)
        {
            for (; t != null; t = t.parent)
            {
                if (t == ancestor)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
