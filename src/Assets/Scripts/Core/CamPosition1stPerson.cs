/*
 * Drives the first-person camera offset, rotation and field of view from a single aiming amount,
 * without any crouch adjustment.
 */
using UnityEngine;

namespace Assets.Scripts.Core
{
    public class CamPosition1stPerson : CamPositionBase
    {
        public float OvershootAmount = 0.1f;

        public Vector3 SightedPosition;
        public Vector3 NormalPosition;

        public Vector3 SightedRotation;
        public Vector3 NormalRotation;

        private Transform _transform;
        private Quaternion _sightedRotationQuaternion;
        private Quaternion _normalRotationQuaternion;

        public void Start()
        {
            _transform = transform;

            _sightedRotationQuaternion = Quaternion.Euler(SightedRotation);
            _normalRotationQuaternion = Quaternion.Euler(NormalRotation);
        }

        public override void SetSightedAmount(float sightedAmount)
        {
            // With OvershootAmount 0.1, an amount of 1 gives t = 1.1/1.2 ≈ 0.917, so full sighting
            // requires 1.1; the Lerp calls clamp t, so values beyond that change nothing.
            _transform.localPosition = Vector3.Lerp(NormalPosition, SightedPosition, (sightedAmount+ OvershootAmount) / (1 + OvershootAmount *2));
            _transform.localRotation = Quaternion.Lerp(_normalRotationQuaternion, _sightedRotationQuaternion,
                (sightedAmount+ OvershootAmount) / (1 + OvershootAmount * 2));
            CurrentFOV = Mathf.Lerp(NormalFOV, SightedFOV, (sightedAmount+ OvershootAmount) / (1 + OvershootAmount * 2));
        }
    }

}
