// Stand-in for UnityEngine.Collider (Unity engine, absent here): base of the colliders the physics queries look at.
namespace UnityEngine
{
    public class Collider : Component
    {
        private bool m_Enabled = true;
        private PhysicMaterial m_Material;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public bool isTrigger { get; set; }
        public float contactOffset { get; set; } = 0.01f;
        public PhysicMaterial sharedMaterial { get; set; }

        public PhysicMaterial material
        {
            get
            {
                if (m_Material == null)
                {
                    m_Material = sharedMaterial != null ? new PhysicMaterial(sharedMaterial) : new PhysicMaterial();
                    sharedMaterial = m_Material;
                }
                return m_Material;
            }
            set
            {
                m_Material = value;
                sharedMaterial = value;
            }
        }

        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody rb = t.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        public Bounds bounds
        {
            get
            {
                PhysicsShape shape;
                if (TryGetShape(out shape)) return shape.bounds;
                return new Bounds(transform.position, Vector3.zero);
            }
        }

        /// <summary>
        /// A collider type that does not override this has no shape here, so queries and trigger
        /// tests pass over it and its bounds shrink to a zero-size box at its position; in Unity
        /// each collider type tests its own geometry.
        /// </summary>
        internal virtual bool TryGetShape(out PhysicsShape shape)
        {
            shape = default(PhysicsShape);
            return false;
        }

        public Vector3 ClosestPointOnBounds(Vector3 position)
        {
            return bounds.ClosestPoint(position);
        }

        public Vector3 ClosestPoint(Vector3 position)
        {
            PhysicsShape shape;
            return TryGetShape(out shape) ? shape.ClosestPoint(position) : position;
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            PhysicsShape shape;
            if (!TryGetShape(out shape)) return false;
            float distance;
            Vector3 point;
            Vector3 normal;
            if (!shape.Cast(ray.origin, ray.direction, maxDistance, 0f, out distance, out point, out normal)) return false;
            hitInfo = new RaycastHit(this, point, normal, distance);
            return true;
        }

        internal static float MaxAbs(float a, float b)
        {
            return Mathf.Max(Mathf.Abs(a), Mathf.Abs(b));
        }
    }
}
