/*
 * Decides on the server, each tick, whether clients of a rigid body need a motion update, a
 * one-off rest update or nothing. Tick asks CheckSleeping, which reports rest when physics says
 * the body sleeps or when it has barely moved for over four seconds. The first tick at rest sets
 * NeedsRestUpdate and a moving tick sets NeedsProxyUpdate. Either flag snapshots the pose that
 * WriteProxyUpdate or WriteRestUpdate later sends, and each of those clears its flag.
 */
using System;
using UnityEngine;
using BitStream = uLink.BitStream;

public class NetMovementRigidBodyServer : NetworkEntityComponentBase
{
    private Transform _transform;
    private Rigidbody _rigidbody;
    private bool _sleeping;
    private Vector3 _lastVelocity;
    [NonSerialized]
    public bool NeedsProxyUpdate;

    [NonSerialized]
    public bool NeedsRestUpdate;

    /// <summary>
    /// With this set, a body that has been asleep for more than 20 seconds since its last recorded
    /// movement sends its rest pose again on every tick.
    /// </summary>
    public bool ForceReRest; //only server-less if this is set

    private Vector3 _lastUpdatePosition;
    /// <summary>
    /// This is the time of the last observed movement, and CheckSleeping measures the four-second
    /// rule from it.
    /// </summary>
    private float _positionStampTime;
    private Quaternion _lastUpdateRotation;

    public void Awake()
    {
        _transform = transform;
        _rigidbody = GetComponent<Rigidbody>();
    }



    protected override void NetworkStart()
    {
        _sleeping = false;
        NeedsProxyUpdate = false;
        _lastVelocity = Vector3.zero;
        NeedsRestUpdate = false;
        _lastUpdatePosition = _transform.position;
        _lastUpdateRotation = _transform.rotation;
        _positionStampTime = Time.time;
        base.NetworkStart();
        _rigidbody.isKinematic = false;
    }

    public void FixedUpdate()
    {
        _lastVelocity += Physics.gravity*Time.deltaTime;
    }

    public void WriteProxyUpdate(BitStream stream)
    {
        stream.WriteVector3(_lastUpdatePosition);
        stream.WriteQuaternion(_lastUpdateRotation);
        NeedsProxyUpdate = false;
    }

    public void WriteRestUpdate(BitStream stream)
    {
        stream.WriteVector3(_lastUpdatePosition);
        stream.WriteQuaternion(_lastUpdateRotation);
        NeedsRestUpdate = false;
        NeedsProxyUpdate = false; //rest takes priority as the proxy can derive rest
    }

    public void Tick(float tickSize)
    {
        
        if (!CheckSleeping())
        {
            if (_sleeping)
            {
                _sleeping = false;
            }
            NeedsProxyUpdate = true;
        }
        else if (!_sleeping)
        {
            NeedsRestUpdate = true;
            _sleeping = true;
        }
        else if(ForceReRest && Time.time - _positionStampTime > 20.0f)
        {
            NeedsRestUpdate = true;
        }

        
        if (NeedsProxyUpdate || NeedsRestUpdate)
        {
            _lastUpdatePosition = _transform.position;
            _lastUpdateRotation = _transform.rotation;
        }
    }

    public bool CheckSleeping()
    {
        /*
         * Sleeping is set to true if it's apparent there isn't much movement happening to the object.
         * Sleeping can monitor it's sate to prepare an "inheritance" of movement at any time, and will wake up
         * if the movement is interupted.
         */
        if (_rigidbody.IsSleeping())
        {
            return true;
        }
        // A change under 2 degrees in rotation and under about 0.055 units in position (squared
        // 0.003) counts as still, compared against the last stored pose.
        var angleIsntChanged = Quaternion.Angle(_lastUpdateRotation, _transform.rotation) < 2f;
        var positionIsntChanged = Vector3.SqrMagnitude(_transform.position - _lastUpdatePosition) < .003f;
        var noChange = angleIsntChanged && positionIsntChanged;
        
        if (noChange)
        {
            if (Time.time - _positionStampTime > 4f)
            {
                return true;
            }
        }
        else
        {
            // Movement resets the reference position and the time stamp, so the four seconds count
            // from the last movement.
            _lastUpdatePosition = _transform.position;
            _positionStampTime = Time.time;
        }

        // A body outside the y range -3000 to 10000 is destroyed over the network. The method
        // still returns false after that.
        if (_lastUpdatePosition.y < -3000 || _lastUpdatePosition.y > 10000)
        {
            Debug.Log("Object out of bounds, destroying " + name);
            Singleton<HNetworkManager>.Instance.NetDestroy(networkView);
        }
        return false;
    }
}
