/*
 * Four-wheel motor built on VehicleMotorBase. Awake pairs each axle's wheels as siblings, lists
 * all four in WheelArray and the rear pair as handbrake wheels, then initializes each wheel
 * against the vehicle transform. Each physics step, after the base update, both front wheels turn
 * to the same steer angle. Slip and RPM queries return the value of whichever wheel in the pair
 * has the larger magnitude, keeping its sign.
 */
using UnityEngine;

public class VehicleMotor4Wheel : VehicleMotorBase 
{
    public CustomWheelCollider WheelColFR;
    public CustomWheelCollider WheelColFL;
    public CustomWheelCollider WheelColBR;
    public CustomWheelCollider WheelColBL;

    protected override void Awake()
    {
        base.Awake();

        // Siblings are linked in both directions, so each wheel can reach the other wheel on its
        // axle.
        WheelColFR.AxleSibling = WheelColFL;
        WheelColFL.AxleSibling = WheelColFR;

        WheelColBR.AxleSibling = WheelColBL;
        WheelColBL.AxleSibling = WheelColBR;

        // collider arrays are commonly used for integrating with other systems
        WheelArray = new CustomWheelCollider[] 
        {
            WheelColFL,
            WheelColFR,
            WheelColBL,
            WheelColBR
        };

        _handBrakeWheels = new CustomWheelCollider[]
        {
            WheelColBL,
            WheelColBR
        };

        foreach (CustomWheelCollider c in WheelArray)
        {
            c.InitializeWheel(_transform);
        }
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        WheelColFR.transform.localEulerAngles = new Vector3(0, _steerRotationAmount, 0);
        WheelColFL.transform.localEulerAngles = new Vector3(0, _steerRotationAmount, 0);
    }

    /// <summary>
    /// The lateral slip of whichever rear wheel slips more.
    /// </summary>
    public override float GetLateralSlip()
    {
        float toReturn = WheelColBL.Output.TireSlip.x;
        // Example: BL -0.2 and BR 0.1 return -0.2. On a tie the left wheel's value is kept.
        if (Mathf.Abs(toReturn) < Mathf.Abs(WheelColBR.Output.TireSlip.x))
        {
            toReturn = WheelColBR.Output.TireSlip.x;
        }

        return toReturn;
    }

    public override float GetLongnitudinalSlip()
    {
        float spin = WheelColBL.Output.TireSlip.z;
        if (Mathf.Abs(spin) < Mathf.Abs(WheelColBR.Output.TireSlip.z))
        {
            spin = WheelColBR.Output.TireSlip.z;
        }

        return spin;
    }

    /// <summary>
    /// The rear wheel RPM with the larger magnitude.
    /// </summary>
    public override float GetRearRPM()
    {
        // The same larger-magnitude pick as for slip, so a wheel spinning backward fast can win
        // over a slow forward one.
        float rpm = WheelColBL.Output.RPM;
        if (Mathf.Abs(rpm) < Mathf.Abs(WheelColBR.Output.RPM))
        {
            rpm = WheelColBR.Output.RPM;
        }

        return rpm;
    }

    /// <summary>
    /// The front wheel RPM with the larger magnitude.
    /// </summary>
    public override float GetFrontRPM()
    {
        float rpm = WheelColFL.Output.RPM;
        if (Mathf.Abs(rpm) < Mathf.Abs(WheelColFR.Output.RPM))
        {
            rpm = WheelColFR.Output.RPM;
        }

        return rpm;
    }

    // recalculate rigidbody overrides from the editor
    [ContextMenu("Recalc Rigidbody overrides")]
    private void ForceRbRecalc()
    {
        // Lets the rigidbody overrides be rerun from the component's context menu.
        SetRigidbodyOverrides();
    }
}
