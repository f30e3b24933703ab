/*
 * Plays back a rigid body that the server simulates. ReadServerUpdate stores each tick's position,
 * rotation and rest flag in the history. UpdateToTick interpolates between the snapshots around
 * the current fractional tick, and when no bounding pair is found and the last one is a rest
 * snapshot, it pins the body there and sets IsResting, which stops further interpolation. A moving
 * snapshot that arrives during rest calls UnRest, which moves the older bounding snapshot's time
 * stamp forward so motion resumes without stretching across the whole rest period.
 */
using System;
using UnityEngine;
using uLink;
using BitStream = uLink.BitStream;
using NetworkMessageInfo = uLink.NetworkMessageInfo;

public class NetMovementRigidBodyProxyState : IResetable
{
    public Vector3 Position;
    public Quaternion Rotation;
    public bool IsResting;

    public void Reset()
    {
        Position = Vector3.zero;
        Rotation = Quaternion.identity;
        IsResting = false;
    }
}

public class NetMovementRigidBodyProxy : NetworkEntityComponentBase
{
    private Transform _transform;

    public HistoryBufferNonSeq<NetMovementRigidBodyProxyState> _history;

    public bool IsResting;

    private Vector3 _correctionOffset;

    public void Awake()
    {
        _history = new HistoryBufferNonSeq<NetMovementRigidBodyProxyState>();
        _transform = GetComponent<Transform>();
    }

    protected override void NetworkStart()
    {
        base.NetworkStart();
        IsResting = false;
        _history.Clear();
        _correctionOffset = Vector3.zero;
    }

    public void ReadServerUpdate(int time, bool restFrame, BitStream stream, NetworkMessageInfo info)
    {
        var position = stream.ReadVector3();
        var rotation = stream.ReadQuaternion();
        // A NaN in any position component drops the snapshot.
        if (Single.IsNaN(position.x) || Single.IsNaN(position.y) || Single.IsNaN(position.z)) {  
            return; //straggler or destroyed
        }
        // When GetForSave gives null, the snapshot is dropped.
        NetMovementRigidBodyProxyState state = _history.GetForSave(time);
        if (state == null)
        {
            //outdated
            return;
        }

        state.Position = position;
        state.Rotation = rotation;
        state.IsResting = restFrame;
        // The snapshot is already stored by this point; only a change from resting to moving calls
        // UnRest.
        if (IsResting && !restFrame)
        {
            UnRest(time);
        }
    }

    private void UnRest(int unRestTime)
    {
        IsResting = false;
        HistoryBufferTimeContainerNonSeq<NetMovementRigidBodyProxyState> stateFrom;
        HistoryBufferTimeContainerNonSeq<NetMovementRigidBodyProxyState> stateTo;
        // The older snapshot around the current time gets a new stamp: the later of 6 ticks before
        // the waking update and the current entity time. Waking at 200 with entity time 150 gives
        // 194, so the next blend runs over 194–200.
        _history.FindTime(networkManager.EntityTimeFluid, out stateTo, out stateFrom);
        if (stateFrom != null)
        {
            stateFrom.Time = Math.Max(unRestTime - 6f, (float)networkManager.EntityTime);
            // this is "fake history"
            // this is an acceptable time to shorten the movement curve.
            // Disturbance causing object lift-off is subtle compared to the alternative.
        }
    }

    public void UpdateToTick(double EntityTimeFluid)
    {
         int time = (int)EntityTimeFluid;
        double fraction = EntityTimeFluid - time;

        // A resting body stays where the rest snapshot placed it until UnRest clears the flag.
        if (IsResting)
        {
            return;
        }
        
        HistoryBufferTimeContainerNonSeq<NetMovementRigidBodyProxyState> stateFrom, stateTo;
        bool validRebase = _history.FindTime(EntityTimeFluid, out stateTo, out stateFrom);
        bool fuck = stateTo != null && stateFrom != null;

        if (validRebase || fuck)
        {
            // A single bounding snapshot is applied as it is, without blending.
            if (stateTo == stateFrom)
            {
                _transform.position = stateFrom.Data.Position;
                _transform.rotation = stateFrom.Data.Rotation;
            }
            else 
            {
                // If either position lies within 1 unit of the origin, the frame is skipped and
                // the transform keeps its last value.
                if (stateFrom.Data.Position.sqrMagnitude < 1f
                    || stateTo.Data.Position.sqrMagnitude < 1f) //crazy
                {
                    return; 
                }
                // The blend factor is ticks since the older snapshot divided by the gap. Snapshots
                // at 100 and 104 with time 101.5 give 1.5 / 4 = 0.375.
                var distance = stateTo.Time - stateFrom.Time;
                var elapsedTime = time - stateFrom.Time;
                var overshootTime = elapsedTime
                                    + fraction;

                float value = (float)(overshootTime / distance);
                Vector3 newPos = Vector3.Lerp(stateFrom.Data.Position, stateTo.Data.Position, value);
                _transform.position = newPos + _correctionOffset;
                _transform.rotation = Quaternion.Lerp(stateFrom.Data.Rotation, stateTo.Data.Rotation, value);
                return; 
            }

        }
        else if(stateFrom != null && stateFrom.Data != null && stateFrom.Data.IsResting)
        {
            //i presume since the series of interpolation is complete..
            _transform.position = stateFrom.Data.Position;
            _transform.rotation = stateFrom.Data.Rotation;
            IsResting = true;
            return; 
        }
    }

    /// <summary>
    /// Scales a rotation's angle about its own axis. Angles above 180 are first turned negative so
    /// the shorter way round is scaled: 270 becomes -90, and a factor of 0.5 gives -45.
    /// </summary>
    private Quaternion ScaleQuaternion(Quaternion input, float scaleFactor)
    {
        float angle;
        Vector3 axis;
        input.ToAngleAxis(out angle, out axis);

        if (angle > 180.0f){angle -= 360.0f;}

        angle *= scaleFactor;

        return Quaternion.AngleAxis(angle, axis);

    }

    public bool IsReady()
    {
        return _history.HeadIndex() > 1 || IsResting;
    }
}
