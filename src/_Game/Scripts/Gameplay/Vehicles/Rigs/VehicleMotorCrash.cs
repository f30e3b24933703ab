/*
 * Implements the motor interface with no drive logic: every setter ignores its value, slip and RPM
 * read as 0, grounding as false and the normal as world up. Only the transform, the rigidbody's
 * velocity and an input object created in Awake are live.
 */
using UnityEngine;

public class VehicleMotorCrash : MonoBehaviour, IVehicleMotor
{
    private Rigidbody _rigidbody;
    private VehicleInputControl _inputs;
    
    void Awake()
    {
        _rigidbody = GetComponent<Rigidbody>();
        _inputs = new VehicleInputControl();
    }
    
    public float GetLongnitudinalSlip()
    {
        return 0;
    }

    public float GetLateralSlip()
    {
        return 0;
    }

    public float GetRearRPM()
    {
        return 0;
    }

    public float GetFrontRPM()
    {
        return 0;
    }

    public void SetThrottleTorque(float value)
    {
    }

    public void SetSteerTorque(float value)
    {
    }

    public void SetTopSpeed(float value)
    {
    }

    public void SetTractionScale(float value)
    {
    }

    public void SetGearCount(int value)
    {
    }

    public bool IsGrounded()
    {
        return false;
    }

    public CustomWheelCollider GetWheel(int index)
    {
        return null;
    }

    public Vector3 GetNormal()
    {
        return Vector3.up;
    }

    /// <summary>
    /// Returns null, so callers reading output data from this motor must cope with a missing
    /// result.
    /// </summary>
    public VehicleOutputData GetOutputData()
    {
        return null;
    }

    public Transform GetTransform()
    {
        return transform;
    }

    public void OnParkClampBreak()
    {
    }

    /// <summary>
    /// The input object is only handed out; nothing in this class reads it.
    /// </summary>
    public VehicleInputControl GetInputControl()
    {
        return _inputs;
    }

    public Vector3 GetVelocity()
    {
        return _rigidbody.velocity;
    }

    public void Crash()
    {
    }

    public void StopCrash()
    {
    }

    public void SetPowered(bool powered)
    {
    }
}
