/*
 * Places the third-person camera between its normal and sighted offsets and rotations and sets its
 * field of view from the aiming amount. The stored crouch amount bends the sighted position toward
 * a crouched variant.
 */
using UnityEngine;

namespace Assets.Scripts.Core
{
    public class CamPosition : CamPositionBase
    {
        public float OvershootAmount = 0.1f;

        public Vector3 SightedPosition;
        public Vector3 NormalPosition;

        public Vector3 SightedRotation;
        public Vector3 NormalRotation;

        public Vector3 SightedRotationCrouched;
        public Vector3 SightedPositionCrouched;

        private Transform _transform;
        private Quaternion _sightedRotationQuaternion;
        private Quaternion _normalRotationQuaternion;
        private float _crouchedAmount;

        public void Start()
        {
            _transform = transform;

            // Euler angles are converted once here, so later edits to SightedRotation or
            // NormalRotation have no effect until Start runs again.
            _sightedRotationQuaternion = Quaternion.Euler(SightedRotation);
            _normalRotationQuaternion = Quaternion.Euler(NormalRotation);
        }

        public override void SetSightedAmount(float sightedAmount)
        {
            // Crouch amount 0 aims at SightedPositionCrouched and 1 at SightedPosition; the outer
            // t uses the same overshoot remap, where -0.1 maps to normal, 1.1 maps to fully
            // sighted and 0.5 stays at 0.5.
            _transform.localPosition = Vector3.Lerp(NormalPosition, Vector3.Lerp(SightedPositionCrouched, SightedPosition, _crouchedAmount),
                (sightedAmount + OvershootAmount) / (1 + OvershootAmount * 2));
            _transform.localRotation = Quaternion.Lerp(_normalRotationQuaternion, _sightedRotationQuaternion,
                (sightedAmount + OvershootAmount) / (1 + OvershootAmount * 2));
            CurrentFOV = Mathf.Lerp(NormalFOV, SightedFOV, (sightedAmount + OvershootAmount) / (1 + OvershootAmount * 2));
        }

        internal void SetCrouchHeight(float crouchHeight)
        {
            // This only stores the value; position changes on the next SetSightedAmount call, so
            // set crouch before sighting in a frame.
            _crouchedAmount = crouchHeight;
        }
    }

}
