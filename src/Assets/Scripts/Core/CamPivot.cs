/*
 * Blends the camera pivot between crouched and standing offsets and passes crouch and aiming
 * amounts down to the child camera positions. The third-person CamPosition receives both amounts,
 * while the first-person one receives only the aiming amount, and only when not running as server.
 */
using UnityEngine;

namespace Assets.Scripts.Core
{
    public class CamPivot : MonoBehaviour
    {
        public CamPosition CamPos;
        public CamPosition1stPerson CamPos1stPerson;

        public Vector3 StandingPosition;
        public Vector3 CrouchPosition;

        public float OvershootAmount = 0.1f;

        private Transform _transform;

        public void Start()
        {
            // Start caches the transform and looks up the children, so neither setter may run
            // before it.
            _transform = transform;

            CamPos1stPerson = GetComponentInChildren<CamPosition1stPerson>();
            CamPos = GetComponentInChildren<CamPosition>();
        }

        public void SetCrouchHeight(float crouchHeight)
        {
            // Overshoot widens the input range: a height of -0.1 gives CrouchPosition and 1.1
            // gives StandingPosition, so an input of 0 lands at 0.1/1.2, about 8% of the way up.
            _transform.localPosition = Vector3.Lerp(CrouchPosition, StandingPosition, (crouchHeight + OvershootAmount)/(1f + OvershootAmount *2));
            CamPos.SetCrouchHeight(crouchHeight);
        }

        public void SetSightedAmount(float sightedAmount)
        {
            CamPos.SetSightedAmount(sightedAmount);
            if (!uLink.Network.isServer)
                CamPos1stPerson.SetSightedAmount(sightedAmount);
        }
    }

}
