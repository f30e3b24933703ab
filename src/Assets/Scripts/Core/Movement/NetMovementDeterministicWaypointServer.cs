/*
 * Drives the waypoint walker on the server once per physics step. Each FixedUpdate advances the
 * path to Time.time, and while a path is active it copies the resulting position and heading to
 * the transform and to each sensor found at NetworkStart. OnDead stops the path and moves the
 * object to the origin.
 */
using Pathfinding.Util;
using UnityEngine;

public class NetMovementDeterministicWaypointServer : NetMovementDeterministicWaypointCommon
{
    private ISensor[] _sensors;

	protected override void NetworkStart()
    {
        base.NetworkStart();
        _pathState.Position = Transform.position;
        _sensors = gameObject.GetComponentsByInterface<ISensor>();
    }

    public void OnDead()
    {
        Stop();
        Transform.position = Vector3.zero;
    }

    public void FixedUpdate()
    {
        float assumedTickTime = Time.time;
        
       if (UpdateToTime(assumedTickTime))
        {
            Transform.position = _pathState.Position;
            CalculateAngle(assumedTickTime);
            Transform.rotation = _pathState.Rotation;
            for (int i = 0; i < _sensors.Length; ++i)
            {
                _sensors[i].SetRotation(_pathState.Rotation);
            }
        }
    }
}
