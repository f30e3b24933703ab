// Stand-in for UnityEngine.Rigidbody (Unity engine, absent here): body state and forces changing velocity; a body rests until
// a force or a non-zero velocity set on it sets it moving, then each fixed step gravity, drag and its velocity move it,
// stopped by what it runs into, and its angular velocity turns it about its centre of mass.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        private const float Skin = 0.05f;
        private static readonly HashSet<Rigidbody> s_Moving = new HashSet<Rigidbody>();
        private bool m_Sleeping;

        private Vector3 m_Velocity;

        public Vector3 velocity
        {
            get { return m_Velocity; }
            set { m_Velocity = value; if (!isKinematic && value != Vector3.zero) { m_Sleeping = false; s_Moving.Add(this); } }
        }

        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public bool detectCollisions { get; set; } = true;
        public bool freezeRotation { get; set; }
        /// <summary>
        /// Constraints do not limit the motion integrated below, unlike Unity, which locks the
        /// chosen axes.
        /// </summary>
        public RigidbodyConstraints constraints { get; set; }
        public RigidbodyInterpolation interpolation { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }
        public Vector3 centerOfMass { get; set; }
        public Vector3 inertiaTensor { get; set; } = Vector3.one;
        public Quaternion inertiaTensorRotation { get; set; } = Quaternion.identity;
        public float maxAngularVelocity { get; set; } = 7f;
        public float maxDepenetrationVelocity { get; set; } = 1e32f;
        /// <summary>
        /// Nothing here puts a moving body back to sleep, so it keeps being integrated; Unity
        /// sleeps bodies whose energy drops below this threshold.
        /// </summary>
        public float sleepThreshold { get; set; } = 0.005f;

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public Quaternion rotation
        {
            get { return transform.rotation; }
            set { transform.rotation = value; }
        }

        public Vector3 worldCenterOfMass
        {
            get { return transform.TransformPoint(centerOfMass); }
        }

        public void MovePosition(Vector3 position)
        {
            // Moves the body at once; Unity applies MovePosition during the next physics step.
            transform.position = position;
        }

        public void MoveRotation(Quaternion rot)
        {
            transform.rotation = rot;
        }

        public bool IsSleeping()
        {
            return m_Sleeping;
        }

        public void Sleep()
        {
            m_Sleeping = true;
            s_Moving.Remove(this);
            velocity = Vector3.zero;
            angularVelocity = Vector3.zero;
        }

        public void WakeUp()
        {
            // Only clears the flag and does not start integration, unlike Unity, which makes the
            // body simulate again.
            m_Sleeping = false;
        }

        public void ResetCenterOfMass()
        {
            centerOfMass = Vector3.zero;
        }

        public void ResetInertiaTensor()
        {
            inertiaTensor = Vector3.one * mass;
            inertiaTensorRotation = Quaternion.identity;
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            velocity += Change(force, mode);
            m_Sleeping = false;
            s_Moving.Add(this);
        }

        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force)
        {
            AddForce(new Vector3(x, y, z), mode);
        }

        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            AddForce(transform.TransformDirection(force), mode);
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            // Torque is scaled by mass instead of the inertia tensor, unlike Unity.
            angularVelocity += Change(torque, mode);
            m_Sleeping = false;
            s_Moving.Add(this);
        }

        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            AddTorque(transform.TransformDirection(torque), mode);
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
        }

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 center = worldCenterOfMass;
            float distance = Vector3.Distance(center, explosionPosition);
            if (explosionRadius > 0f && distance > explosionRadius) return;
            Vector3 from = explosionPosition - Vector3.up * upwardsModifier;
            Vector3 direction = (center - from).normalized;
            float falloff = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
            AddForce(direction * explosionForce * falloff, mode);
        }

        public Vector3 GetPointVelocity(Vector3 worldPoint)
        {
            return velocity + Vector3.Cross(angularVelocity, worldPoint - worldCenterOfMass);
        }

        public Vector3 GetRelativePointVelocity(Vector3 relativePoint)
        {
            return GetPointVelocity(transform.TransformPoint(relativePoint));
        }

        internal static void Simulate(float dt)
        {
            s_Moving.RemoveWhere(body => body.m_Destroyed);
            foreach (Rigidbody body in new List<Rigidbody>(s_Moving))
            {
                if (!body.isKinematic && body.gameObject.activeInHierarchy)
                {
                    body.Integrate(dt);
                }
            }
        }

        private void Integrate(float dt)
        {
            if (useGravity) velocity += Physics.gravity * dt;
            velocity *= Mathf.Clamp01(1f - drag * dt);
            Vector3 step = velocity * dt;
            // Contacts come from one ray cast from the centre of mass, so the collider's size is
            // ignored; Unity tests the full collider shapes.
            foreach (RaycastHit hit in Physics.RaycastAll(worldCenterOfMass, step.normalized, step.magnitude + Skin, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore))
            {
                if (!hit.transform.IsChildOf(transform) && hit.distance < step.magnitude + Skin)
                {
                    step = step.normalized * Mathf.Max(0f, hit.distance - Skin);
                    velocity = Vector3.ProjectOnPlane(velocity, hit.normal);
                }
            }
            transform.position += step;

            angularVelocity *= Mathf.Clamp01(1f - angularDrag * dt);
            angularVelocity = Vector3.ClampMagnitude(angularVelocity, maxAngularVelocity);
            if (freezeRotation || angularVelocity.sqrMagnitude < 1e-8f) return;
            Vector3 pivot = worldCenterOfMass;
            Quaternion turn = Quaternion.AngleAxis(angularVelocity.magnitude * dt * Mathf.Rad2Deg, angularVelocity.normalized);
            transform.rotation = turn * transform.rotation;
            transform.position = pivot + turn * (transform.position - pivot);
        }

        private Vector3 Change(Vector3 amount, ForceMode mode)
        {
            float m = mass > 0f ? mass : 1f;
            switch (mode)
            {
                case ForceMode.Force: return amount / m * Time.fixedDeltaTime;
                case ForceMode.Acceleration: return amount * Time.fixedDeltaTime;
                case ForceMode.Impulse: return amount / m;
                default: return amount;
            }
        }
    }
}
