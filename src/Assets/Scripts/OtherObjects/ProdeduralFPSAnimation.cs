/*
 * Gives a first-person view procedural sway. Each frame, the change in this transform's rotation
 * since the last frame is added into clamped x and y accumulators. These move the transform up and
 * sideways and roll it, and are then damped back toward zero. The Animator's SightedAmount float
 * scales down the sideways offset while aiming.
 */
using UnityEngine;

public class ProdeduralFPSAnimation : HurtMonoBehavior
{
    public float DampSpeed = 0.001f;
    public float PositionSway = 1.0f;
    public float PositionSwayMax = 1.0f;
    public float RollSway = 1.0f;
    public float SightedMultiplier = 0.5f;

    public Transform TargetTransform;

    private float _currentRollSpeed;
    private float _currentSwayMax;
    private float _currentSwaySpeed;
    private Vector3 _lastRotation;

    private float xDeltaAccum;
    private float yDeltaAccum;

    private float DampVelocityX;
    private float DampVelocityY;
    private float DampVelocityZ;

    private Animator _animator;
    private int _sightedHash;

    public void Awake()
    {
        TargetTransform = transform;
        _animator = GetComponentInChildren<Animator>();
        _sightedHash = Animator.StringToHash("SightedAmount");
    }

    public void Update()
    {
        // While the animator is inactive, _lastRotation is not updated, so the first active frame
        // sees all rotation changed since.
        if (!_animator.isActiveAndEnabled)
        {
            return;
        }

        Vector3 currentWorldRotation = TargetTransform.rotation.eulerAngles;
        float sightedAmount = _animator.GetFloat(_sightedHash);

        //Scale factors
        _currentSwayMax = 0.035f * PositionSwayMax;
        _currentSwaySpeed = 0.00015f * PositionSway;
        _currentRollSpeed = 0.025f * RollSway;

        //Calculate the direction the position of the gun should be depending on the rotational input
        xDeltaAccum += Mathf.DeltaAngle(currentWorldRotation.x, _lastRotation.x) * _currentSwaySpeed;
        yDeltaAccum += Mathf.DeltaAngle(currentWorldRotation.y, _lastRotation.y) * _currentSwaySpeed;

        xDeltaAccum = Mathf.Clamp(xDeltaAccum, -_currentSwayMax, _currentSwayMax);
        yDeltaAccum = Mathf.Clamp(yDeltaAccum, -_currentSwayMax, _currentSwayMax);

        //Set momentum
        TargetTransform.localPosition = new Vector3(yDeltaAccum*Mathf.Lerp(1, SightedMultiplier, sightedAmount), -xDeltaAccum, 0);
        TargetTransform.localEulerAngles = new Vector3(0, 0, yDeltaAccum*_currentRollSpeed);

        //Damp the rotation back to neutral

        xDeltaAccum = Mathf.SmoothDampAngle(xDeltaAccum, 0, ref DampVelocityX, DampSpeed, Mathf.Infinity, Time.deltaTime);
        yDeltaAccum = Mathf.SmoothDampAngle(yDeltaAccum, 0, ref DampVelocityY, DampSpeed, Mathf.Infinity, Time.deltaTime);
        //Store the last rotation
        _lastRotation = currentWorldRotation;
    }
}
