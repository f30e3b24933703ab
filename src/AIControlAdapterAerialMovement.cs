/*
 * Turns AI movement commands into input flags for an aerial motor. Command methods set or clear
 * flags on one shared InputControls, and flags persist until cleared. Each frame, Update
 * normalises the direction, hands the controls to the motor and simulates it. Start must run first
 * because it creates the controls and finds the motor. Ground-style commands throw
 * NotSupportedException.
 */
using System;
using UnityEngine;


public class AIControlAdapterAerialMovement : HurtMonoBehavior, IAIControlAdapter
{
    
    public EGroundMovementState State { get; set; }
    public TargetKilledEvent TargetKilled { get; set; }
    private InputControls _controls;
    private CharacterMotorAerialSimple _motor;

    public AIControlAdapterAerialMovement()
    {
    }
    public void Start()
    {
        _motor = gameObject.GetComponent<CharacterMotorAerialSimple>();
        _controls = new InputControls();
        _controls.DirectionVector = Vector3.forward;
        _motor.AimTarget = Vector3.forward;
    }

    public void SetAimTarget(Vector3 targetPosition)
    {
        // AimTarget receives a unit direction from this object toward the point, not the point
        // itself.
        _motor.AimTarget = (targetPosition - transform.position).normalized;
    }

    public void ResetControls()
    {
        _controls.Forward = false;
        _controls.Backward = false;
        _controls.StrafeLeft = false;
        _controls.StrafeRight = false;
        _controls.Jump = false;
        _controls.Sprint = false;
        _controls.Crouch = false;
    }

    public void FlyForward()
    {
        _controls.Forward = true;
    }

    public bool MoveTowards(Vector3 targetPosition, EAIIntentionUrgency urgency)
    {
        throw new NotSupportedException();
    }

    public void AttackTarget(GameObject target)
    {
        throw new NotSupportedException();
    }

    public void Flee(GameObject fromObject)
    {
        throw new NotSupportedException();
    }

    public void Flee(Vector3 fromPosition)
    {
        throw new NotSupportedException();
    }

    public void Stop()
    {
        // Stop clears the same flags as ResetControls except Sprint.
        _controls.Jump = false; 
        _controls.Forward = false;
        _controls.Backward = false; 
        _controls.StrafeLeft = false; 
        _controls.StrafeRight = false;
        _controls.Crouch = false;
    }

    public void Flap()
    {
        // Flap and Drop each clear the other's flag, so only one of Jump and Crouch is set.
        _controls.Crouch = false;
        _controls.Jump = true;
    }

    public void Update()
    {
        _controls.DirectionVector.Normalize();
        _motor.InputControls = _controls;
        _motor.Simulate(Time.deltaTime);
    }

    public void Drop()
    {
        _controls.Jump = false;
        _controls.Crouch = true;
    }

    public void Slow()
    {
        _controls.Backward = true;
    }
}
