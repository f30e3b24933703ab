/*
 * Seat variant that refuses every exit and never runs the exit countdown.
 */
using UnityEngine;

public class VehiclePassengerCrash : VehiclePassenger
{
    public override bool CanExit(out Vector3 exitPosition, bool force)
    {
        GetExitPosition(out exitPosition);
        return false;
    }

    public override void FixedUpdate()
    {
        return;
    }
}
