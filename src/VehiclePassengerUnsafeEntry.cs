/*
 * Refuses a new occupant when the space at the rider's head is blocked. SetPassenger tests a
 * sphere at LocalHeadPosition, converted with the vehicle transform, and a ray from halfway there
 * toward it. Any hit denies the claim and, on a VehicleMotor2Wheel, calls ReturnToUpright.
 */
using UnityEngine;

public class VehiclePassengerUnsafeEntry : VehiclePassenger
{
    /// <summary>
    /// These static buffers are shared by all instances and cap each query at 10 results; only
    /// whether the combined count exceeds zero matters.
    /// </summary>
    private static Collider[] _colliderBuffer = new Collider[10];
    private static RaycastHit[] _hitBuffer = new RaycastHit[10];

    public Vector3 LocalHeadPosition;
    public float HeadCheckRadius;
    public LayerMask HeadCheckCollisionMask;

    public override bool SetPassenger(GameObject passenger)
    {
        int colNum = Physics.OverlapSphereNonAlloc(_vehicleTransform.position + _vehicleTransform.TransformVector(LocalHeadPosition), HeadCheckRadius, _colliderBuffer, HeadCheckCollisionMask, QueryTriggerInteraction.Ignore);
        colNum += Physics.RaycastNonAlloc(_vehicleTransform.position + _vehicleTransform.TransformVector(LocalHeadPosition) / 2f, _vehicleTransform.TransformVector(LocalHeadPosition), _hitBuffer, LocalHeadPosition.magnitude / 2f, HeadCheckCollisionMask, QueryTriggerInteraction.Ignore);
        if (colNum > 0)
        {
            if (_vehicleMotor is VehicleMotor2Wheel)
            {
                VehicleMotor2Wheel vehicle = (VehicleMotor2Wheel)_vehicleMotor;
                vehicle.ReturnToUpright(2f);
            }

            return false;
        }
        return base.SetPassenger(passenger);
    }
}
