// Stand-in for UnityEngine.CharacterController (Unity engine, absent here): upright capsule moved without collision; grounded by a downward check.
namespace UnityEngine
{
    public class CharacterController : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public float slopeLimit { get; set; } = 45f;
        public float stepOffset { get; set; } = 0.3f;
        public float skinWidth { get; set; } = 0.08f;
        public float minMoveDistance { get; set; } = 0.001f;
        public bool detectCollisions { get; set; } = true;
        public bool enableOverlapRecovery { get; set; } = true;
        public Vector3 velocity { get; private set; }
        public bool isGrounded { get; private set; }
        public CollisionFlags collisionFlags { get; private set; }

        internal override bool TryGetShape(out PhysicsShape shape)
        {
            shape = CapsuleCollider.MakeCapsule(transform, center, radius, height, 1);
            return true;
        }

        public CollisionFlags Move(Vector3 motion)
        {
            Transform t = transform;
            // The full motion is applied with no collision or sliding, and motions shorter than
            // minMoveDistance are dropped; Unity's Move stops and slides the capsule along
            // colliders in the way.
            if (motion.magnitude >= minMoveDistance) t.position += motion;
            float dt = Time.deltaTime;
            velocity = dt > 0f ? motion / dt : Vector3.zero;
            isGrounded = CheckGround();
            collisionFlags = isGrounded ? CollisionFlags.Below : CollisionFlags.None;
            return collisionFlags;
        }

        public bool SimpleMove(Vector3 speed)
        {
            Vector3 motion = new Vector3(speed.x, 0f, speed.z) * Time.deltaTime;
            if (!isGrounded) motion += Physics.gravity * Time.deltaTime * Time.deltaTime;
            Move(motion);
            return isGrounded;
        }

        private bool CheckGround()
        {
            PhysicsShape self = CapsuleCollider.MakeCapsule(transform, center, radius, height, 1);
            Vector3 bottom = self.p0.y < self.p1.y ? self.p0 : self.p1;
            Vector3 probe = bottom + Vector3.down * (skinWidth + 0.01f);
            Collider[] hits = Physics.OverlapSphere(probe, self.radius, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore);
            Transform me = transform;
            foreach (Collider c in hits)
            {
                if (c == this || c.transform == me || c.transform.IsChildOf(me)) continue;
                return true;
            }
            return false;
        }
    }
}
