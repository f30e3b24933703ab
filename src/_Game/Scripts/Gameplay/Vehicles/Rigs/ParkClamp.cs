/*
 * Holds a parked vehicle against motion in one direction given in the motor's local space. After
 * Init and SetClamp, each physics step pushes back against velocity along that direction. Above
 * BreakSpeed it calls the motor's OnParkClampBreak instead.
 */
using UnityEngine;

public class ParkClamp : MonoBehaviour
{
    public float BreakSpeed = 2f;

    private VehicleMotorBase _motor;
    private Rigidbody _rigidbody;
    private Vector3 _direction;
    private float _massRatio;
    private bool _clamped;

    public void Init(VehicleMotorBase motor)
    {
        _motor = motor;
        _rigidbody = motor.GetComponent<Rigidbody>();
    }

    public void SetClamp(Vector3 dir, float massRatio)
    {
        _direction = dir;
        _massRatio = massRatio;
        _clamped = true;
        transform.position = _motor.transform.position;
    }

    public void Break()
    {
        _clamped = false;
    }

    private void FixedUpdate()
    {
        if (!_clamped || _rigidbody == null)
        {
            return;
        }

        Vector3 worldDir = _motor.transform.TransformDirection(_direction);
        float along = Vector3.Dot(_rigidbody.velocity, worldDir);
        if (along <= 0f)
        {
            return;
        }

        if (along > BreakSpeed)
        {
            _motor.OnParkClampBreak();
            return;
        }

        // 1 per second, mass 1000, ratio 1 and dt 0.02 gives 50000, which cancels that speed in
        // one step.
        _rigidbody.AddForce(-worldDir * along * _rigidbody.mass * _massRatio / Time.fixedDeltaTime);
    }
}
