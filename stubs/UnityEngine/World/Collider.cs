// Stand-in for Unity's UnityEngine.Collider, SphereCollider and MeshCollider (PhysicsModule): a sphere at the transform, registered with Physics while active.
namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField]
        private bool m_Enabled = true;

        public bool isTrigger;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        // World-space sphere used by the Physics stand-in; a radius of 0 takes no part.
        internal virtual float SphereRadius => 0f;

        internal virtual Vector3 SphereCenter => transform.position;

        protected internal override void OnEngineEnable()
        {
            Physics.Register(this);
        }

        protected internal override void OnEngineDisable()
        {
            Physics.Unregister(this);
        }
    }

    public class SphereCollider : Collider
    {
        // Set by the scene (host): world-space radius; scale is not applied.
        public float radius = 0.5f;

        // Offset from the transform position, in world axes.
        public Vector3 center;

        internal override float SphereRadius => radius;

        internal override Vector3 SphereCenter => transform.position + center;
    }

    // Tiles' mesh colliders: they keep their mesh; the ground itself is the navmesh plane, so they take no part in rays or triggers.
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
    }
}
