/*
 * Keeps an entity on a path where each node has a fixed arrival time, so its placement comes from
 * a time value alone. SetNewPath snaps the nodes to the ground and, when there are more than two,
 * runs radius and smoothing passes. AppendPath then splices the current position into the path and
 * opens the first time window. UpdateToTime walks windows forward through LoadNewNode while the
 * given time is past the window end, and interpolates inside the current one. Every step reads and
 * writes the _pathState struct, where CurrentPathNode -2 means idle, and BackupState and LoadState
 * copy that struct out and back.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Core;
using UnityEngine;
using Pathfinding;
using Pathfinding.Util;
using uLink;
using MonoBehaviour = UnityEngine.MonoBehaviour;
using Transform = UnityEngine.Transform;
using Vector3 = UnityEngine.Vector3;

/**
 * Path-Constant speed is the new strategy here.
 * This removes the need for the traveller to know it's past or
 * future state along the path, making it deterministic.
 * 
 * First, Radius Modification & Smoothing are carried out.
 * 
 * Then, the path is translated into a velocity & time along.
 * Knowing how long the object has been traversing, it can deterministically solve
 * for the current placement of the object on the path.
 */

[Serializable]
public class RadiusModifierParameters
{
    /// <summary>
    /// Both values go unchanged to RadiusModifier.Apply in SetNewPath. The instance used there is
    /// RModParameters, which is NonSerialized, so Unity does not create it; it must be assigned
    /// from code before a path with more than two nodes arrives.
    /// </summary>
    public float Radius = 1f;
    public float Detail = 5f;
}

/// <summary>
/// SetNewPath passes these to SimpleSmoothModifier.SmoothSimple in the order UniformLength,
/// MaxSegmentLength, Strength, Iterations, Subdivisions. SSModParameters is NonSerialized, so it
/// needs the same assignment from code as RModParameters.
/// </summary>
[Serializable]
public class SimpleSmoothModifierParameters
{
    public int Subdivisions = 2;
    public float TangentLength = 0.4f;
    public int Iterations = 2;
    public float Strength = 0.5f;
    public float MaxSegmentLength = 2.0f;
    public bool UniformLength = true;
}

public class NetMovementDeterministicWaypointCommon : NetworkEntityComponentBase
{
    /// <summary>
    /// SmoothPath is the list that is actually walked; it comes from ListPool and goes back through
    /// ReleasePath. RawPath holds the caller's list as given, and ReleasePath compares against it
    /// so that list is never released.
    /// </summary>
    public List<Vector3> SmoothPath;
    public List<Vector3> RawPath;
    /// <summary>
    /// When set, CalculateAngle uses this rotation and ignores the path heading.
    /// </summary>
    public Quaternion? DirectionLock;
    public EAIIntentionUrgency Urgency;
    public Transform TargetLock;
    public delegate void PathCompletedEvent(bool success);
    /// <summary>
    /// UpdateToTime invokes this with true when the last segment has been passed; nothing here
    /// invokes it with false.
    /// </summary>
    public PathCompletedEvent PathCompleted;
    protected Vector3 _groundNormal;

    /// <summary>
    /// CurrentPathNode is the start index of the segment being walked, and PrevNodeTime and
    /// NextNodeTime are the times at which the entity stands on that node and the next. A value of
    /// -2 means idle, and -1 lets the first LoadNewNode step onto node 0.
    /// </summary>
    protected State _pathState;
    public int CurrentPathNode { 
		get { return _pathState.CurrentPathNode; }
		set { _pathState.CurrentPathNode = value; }
	}

    /// <summary>
    /// Path speed in units per second, equal to ConstantSpeed times the urgency multiplier.
    /// LoadNewNode, AppendPath and SetNewPath divide distances by it, so a ConstantSpeed of zero
    /// makes every node time infinite.
    /// </summary>
    private float _currentFullSpeed;

    /// <summary>
    /// The pooled path nodes are snapped against _pathMask, and the live position is snapped
    /// against _alignMask.
    /// </summary>
    private int _pathMask;

    private int _alignMask;

    protected Transform Transform;

	/// <summary>
	/// CalculateSpeed multiplies ConstantSpeed by one of these values. With the defaults, Lazy
	/// gives 0.03 × 3 = 0.09 units per second, Urgent gives 9 and Leap gives 10.5.
	/// </summary>
	public float LeapSpeedMultipler = 3.5f;
    public float UrgentSpeedMultipler = 3f;
    public float LazySpeedMultiplier = 0.03f;
    public float ConstantSpeed = 3f;
    /// <summary>
    /// Only AppendPath reads this. It tests whether an early node can be reached in time, and the
    /// test does not depend on the urgency speed.
    /// </summary>
    public float MaxMoveSpeed = 8f;

    [NonSerialized]
    public RadiusModifierParameters RModParameters;
    [NonSerialized]
    public SimpleSmoothModifierParameters SSModParameters;
    
    /// <summary>
    /// Because State is a value type, BackupState, LoadState and GetState copy it whole. Only
    /// AlignToSurface writes SnappedPosition.
    /// </summary>
    public struct State
    {
        public int CurrentPathNode;
        public float PrevNodeTime;
        public float NextNodeTime;
        public Vector3 Position;
        public Vector3 SnappedPosition;
        public Quaternion Rotation;
    }

    private State _backupState;

    public virtual void Start()
    {
        
    }

    /// <summary>
    /// Stop following the path, whether it be because of GOAP intention switching
    /// or it ending.
    /// </summary>
    public void Stop()
    {
		// Setting -2 makes UpdateToTime return false from then on. The path list itself is kept as
		// it is.
		_pathState.CurrentPathNode = -2;
    }

    public virtual void Awake()
    {
        Transform = transform;
        _pathMask = (int)LayerMaskManager.TerrainAndConstructions;
        _alignMask = (int)LayerMaskManager.TerrainConstructionsMachines;
    }

    protected override void NetworkStart()
    {
        base.NetworkStart();
        // Puts the component into the idle state so a reused object starts with no path. A
        // NextNodeTime of -1 is the same value LoadNewNode writes when a path ends.
        SmoothPath = null;
        RawPath = null;
        DirectionLock = null;
        _pathState.PrevNodeTime = 0;
		_pathState.CurrentPathNode = -2;
        _pathState.NextNodeTime = -1f;
        Urgency = EAIIntentionUrgency.Lazy;
        _pathState.Position = Vector3.zero;
        _pathState.Rotation = Quaternion.identity;
        _currentFullSpeed = 0f;
    }

    /*
     * Only acts if there is a new path being navigated, if it's not set 
     * or below -1, implying start of path, don't try to load a node.
     * 
     * Then, whilst the current time is past the end of the path length, load the new node
     * (which will include marching ahead current node by one.)
     * 
     * Last, interpolate the path by one if it is, otherwise leave it at it's arbitrary path position.
     * We have stuck at the end of the path, so this represents the idle frames where there is nothing to do.
     */
    public bool UpdateToTime(float time)
    {	
        // Values of -1 and above fall through. With -1, the loop below loads node 0 first,
        // provided the time is already past NextNodeTime.
        if (_pathState.CurrentPathNode <= -2)
        {
            return false;
        }

        // Catches up over as many segments as the time covers, so one call can skip several nodes.
        // Example at speed 3: window 10–11 on node 0 with a 6-unit next segment; at t = 12
        // LoadNewNode moves to node 1 with window 11–13, and the blend below is 0.5.
        while (time > _pathState.NextNodeTime)
        {
            // Once no segment is left, the entity is placed on the last node, goes idle and
            // reports success. The method returns true so the caller still applies this final
            // position.
            if (!LoadNewNode())
            {
                _pathState.Position = SmoothPath[SmoothPath.Count - 1];
                _pathState.CurrentPathNode = -2;
                if (PathCompleted != null)
                { 
                    PathCompleted(true);
                }
                return true;
            }
        }

        // InverseLerp clamps to the 0–1 range, so a time before PrevNodeTime holds the entity at
        // the segment start.
        float value = Mathf.InverseLerp(_pathState.PrevNodeTime, _pathState.NextNodeTime, time);
        _pathState.Position = LerpPositions(SmoothPath[_pathState.CurrentPathNode],
                                                 SmoothPath[_pathState.CurrentPathNode + 1], value);
        return true;
    }

	protected void CalculateAngle(float time)
	{
        if (DirectionLock != null)
        {
            _pathState.Rotation = DirectionLock.Value;
            return;
        }

		// Only a valid segment index gives a heading; in any other case the previous Rotation is
		// kept.
		if (_pathState.CurrentPathNode >= SmoothPath.Count - 1 || _pathState.CurrentPathNode < 0)
		{
			return;
		}
		var change = SmoothPath [_pathState.CurrentPathNode + 1] - SmoothPath [_pathState.CurrentPathNode];
		// Segments that Mathfx.Approx treats as zero length at tolerance 0.01 keep the previous
		// rotation, because LookRotation needs a non-zero direction.
		if (!Mathfx.Approx (change, Vector3.zero, 0.01f)) {
			_pathState.Rotation = Quaternion.LookRotation (SmoothPath [_pathState.CurrentPathNode + 1] - SmoothPath [_pathState.CurrentPathNode]);
		}
	}

    protected void AlignToSurface(bool overrideServer = false)
    {
        // Surface snapping is skipped on the server unless overrideServer is set.
        if (uLink.Network.isServer && !overrideServer)
        {
            return;
        }

        RaycastHit hit;
        // Three rays are cast downward: from 2 units up with range 5, from 5 up with range 10,
        // then from 50 up with range 200. The nearest ground is preferred, and if all three miss,
        // SnappedPosition keeps its previous value.
        if (!Physics.Raycast(_pathState.Position + Vector3.up * 2.0f, Vector3.down, out hit, 5f, _alignMask))
        {
            if (!Physics.Raycast(_pathState.Position + Vector3.up * 5f, Vector3.down, out hit, 10f, _alignMask))
            {
                if (!Physics.Raycast(_pathState.Position + Vector3.up * 50f, Vector3.down, out hit, 200f, _alignMask))
                { }
                else
                {
                    _pathState.SnappedPosition = hit.point;
                }
            }
            else
            {
                _pathState.SnappedPosition = hit.point;
            }
        }
        else
        {
            _pathState.SnappedPosition = hit.point;
        }
        _groundNormal = hit.normal;
    }

    public Vector3 LerpPositions(Vector3 start, Vector3 end, float value)
    {
        return Vector3.Lerp(start, end, value);
    }

    /// <summary>
    /// Moves one segment forward. The old window end becomes the new start, and the segment length
    /// divided by the speed is added to get the new end, so node times build on each other rather
    /// than on the clock.
    /// </summary>
    public bool LoadNewNode()
    {
        // Count - 2 is the start index of the last segment, so reaching it means the path is
        // finished. NextNodeTime is set to -1 and false is returned.
        if (_pathState.CurrentPathNode >= SmoothPath.Count - 2)
        {
            _pathState.NextNodeTime = -1f;
            return false;
        }
        ++_pathState.CurrentPathNode;
        _pathState.PrevNodeTime = _pathState.NextNodeTime;
        float distance = Vector3.Distance(SmoothPath[_pathState.CurrentPathNode],
                                              SmoothPath[_pathState.CurrentPathNode + 1]);
        _pathState.NextNodeTime += distance / _currentFullSpeed;
        return true;
    }

    /// <summary>
    /// Walks at most the first four nodes, fewer on short paths, adding each segment's travel time
    /// to pathTime. It picks the first node whose straight-line distance from the current position,
    /// covered at MaxMoveSpeed, takes less than pathTime minus now. Example: startTime = now + 2
    /// with node 0 six units away at speed 8 gives 0.75 &lt; 2, so i = 0.
    /// </summary>
    private void AppendPath(float startTime)
    {
        Vector3 currentPos = _pathState.Position;
        float pathTime = startTime;
        int indexToStart = 0;
        for (int i = 0; i < 4 && i < SmoothPath.Count - 1; ++i)
        {
            if ((SmoothPath[i] - currentPos).magnitude / MaxMoveSpeed < pathTime - Time.time)
            {
                indexToStart = i;
                break;
            }
            pathTime += (SmoothPath[i] - SmoothPath[i + 1]).magnitude / _currentFullSpeed;
        }

        // Index 0 also results when no node passes the test. In both cases pathTime goes back to
        // startTime instead of the sum built up over the skipped nodes.
        if (indexToStart == 0)
        {
            pathTime = startTime; //not rooted
        }

        // The inserted node becomes the start of segment indexToStart. Nodes before it stay in the
        // list but are never walked.
        SmoothPath.Insert(indexToStart, currentPos);
        _pathState.CurrentPathNode = indexToStart;
        _pathState.PrevNodeTime = Time.time;
        _pathState.NextNodeTime = pathTime;
        CheckSpeed();
    }

    public void CheckSpeed()
    {
    }

    /// <summary>
    /// Gives the heading of segment startNode after clamping the index into 0..Count-2. For -1, a
    /// single-node path, or a segment shorter than 0.1 units (squared length below 0.01), it
    /// returns the transform's current rotation instead.
    /// </summary>
    public Quaternion GetEdgeRotation(int startNode)
    {
        if (startNode == -1 || SmoothPath.Count == 1)
        {
            return Transform.rotation;
        }

        if (startNode >= SmoothPath.Count - 1)
        {
            startNode = SmoothPath.Count - 2;
        }
        if (startNode < 0)
        {
            startNode = 0;
        }
        return (SmoothPath[startNode + 1] - SmoothPath[startNode]).sqrMagnitude < 0.01f
                   ? Transform.rotation
                   : Quaternion.LookRotation(SmoothPath[startNode + 1] - SmoothPath[startNode]);

    }

    /// <summary>
    /// Returns the travel time still left from now. That is the window end set by AppendPath, plus
    /// each later segment's length divided by the speed, minus Time.time. A path with fewer than
    /// two nodes is rejected and 0 is returned.
    /// </summary>
    public virtual float SetNewPath(List<Vector3> path, EAIIntentionUrgency urgency, float pathStartTime)
    {
        if (path.Count < 2)
        {
            Debug.LogError("Somehow got a path with less than 2 nodes");
            return 0;
        }
        Urgency = urgency;
        _currentFullSpeed = CalculateSpeed(Urgency);
        // The previous pooled list is released before SmoothPath is replaced.
        ReleasePath();
        RawPath = path;

        // AddRange copies the node values, so SnapPath changes the pooled copy and leaves RawPath
        // as it was.
        SmoothPath = ListPool<Vector3>.Claim(5);
        SmoothPath.AddRange(path);
        SnapPath(SmoothPath);
        // Two-node paths skip radius and smoothing. After each pass, that pass's input list goes
        // back to the pool.
        if (SmoothPath.Count != 2)
        {
            var oldPath = SmoothPath;
            SmoothPath = RadiusModifier.Apply(SmoothPath, RModParameters.Radius, RModParameters.Detail);
            ListPool<Vector3>.Release(oldPath);
            var oldPath2 = SmoothPath;
            SmoothPath =
                SimpleSmoothModifier.SmoothSimple(SmoothPath, SSModParameters.UniformLength,
                                                  SSModParameters.MaxSegmentLength, SSModParameters.Strength,
                                                  SSModParameters.Iterations, SSModParameters.Subdivisions);
            ListPool<Vector3>.Release(oldPath2);
        }
        // If the passes collapse the path to one node or none, the walked path falls back to a
        // copy of the raw nodes, which are not snapped.
        if (SmoothPath.Count <= 1)
        {
            ListPool<Vector3>.Release(SmoothPath);
            SmoothPath = ListPool<Vector3>.Claim(RawPath.Count);
            SmoothPath.AddRange(RawPath);
        }
        // The start node is set back to the raw start unless Mathfx.Approx finds the two within
        // 0.1.
        if (!Mathfx.Approx(RawPath[0], SmoothPath[0], 0.1f))
        {
            SmoothPath[0] = RawPath[0];
        }

        AppendPath(pathStartTime);
        var pathLength = _pathState.NextNodeTime;
        // The loop starts after the segment AppendPath set up, because that segment's end time is
        // already in NextNodeTime.
        for (int i = _pathState.CurrentPathNode + 1; i < SmoothPath.Count - 1; ++i)
        {
            pathLength += Vector3.Distance(SmoothPath[i], SmoothPath[i + 1])/_currentFullSpeed;
        }


        return pathLength - Time.time;
    }

    /// <summary>
    /// Each node is replaced by the ground point below it. Rays are tried from 3, 8 and 50 units up
    /// with ranges 6, 16 and 200, and a node with no hit keeps its original position.
    /// </summary>
    private void SnapPath(List<Vector3> path)
    {
        for (int i = 0; i < path.Count; ++i)
        {
            RaycastHit hit;
            if (!Physics.Raycast(path[i] + Vector3.up*3f, Vector3.down, out hit, 6f, _pathMask))
            {
                if (!Physics.Raycast(path[i] + Vector3.up * 8f, Vector3.down, out hit, 16f, _pathMask))
                {
                    if (!Physics.Raycast(path[i] + Vector3.up * 50f, Vector3.down, out hit, 200f, _pathMask))
                    {
                        continue; //give up
                    }
                    //got at 200m
                }
                //got at 16m
            
            }
            path[i] = hit.point;
        }
    }

    /// <summary>
    /// Any urgency other than Urgent, Lazy or Leap uses a multiplier of 1, so the speed is just
    /// ConstantSpeed.
    /// </summary>
    public float CalculateSpeed(EAIIntentionUrgency urgency)
    {
        float multiplier = urgency == EAIIntentionUrgency.Urgent
                               ? UrgentSpeedMultipler
                               : urgency == EAIIntentionUrgency.Lazy
                                     ? LazySpeedMultiplier
                                     : urgency == EAIIntentionUrgency.Leap
                                           ? LeapSpeedMultipler
                                           : 1f;

        return multiplier*ConstantSpeed;
    }

    /// <summary>
    /// The release is skipped when SmoothPath is the caller's raw list, so that list is never put
    /// into the pool.
    /// </summary>
    protected void ReleasePath()
    {
        if (SmoothPath != null && RawPath != SmoothPath)
        {
            ListPool<Vector3>.Release(SmoothPath);
        }
    }

    /**
     * Sets state to local transform, so don't forget if it's a server, push that
     * transform all over the network.
     */
    public float StopAtPoint(Vector3 target, EAIIntentionUrgency urgency, float deadLine)
    {
        ReleasePath();
        Urgency = urgency;
        _currentFullSpeed = CalculateSpeed(Urgency);
        // The travel time is distance divided by speed, capped at deadLine. A short deadline
        // therefore moves the entity faster than its urgency speed: 9 units at speed 3 with
        // deadLine 2 gives 2 seconds instead of 3.
        var timeOfStop = Mathf.Min(deadLine,(Transform.position - target).magnitude/_currentFullSpeed);

        SmoothPath = ListPool<Vector3>.Claim(2);
        SmoothPath.Add(Transform.position);
        SmoothPath.Add(target);
        _pathState.CurrentPathNode = 0;
        _pathState.PrevNodeTime = Time.time;
        _pathState.NextNodeTime = Time.time + timeOfStop;

        return timeOfStop;
    }

    /// <summary>
    /// Only one backup is kept, so a second BackupState call overwrites the first.
    /// </summary>
    public void BackupState()
    {
        _backupState = _pathState;
    }

    public void LoadState()
    {
        _pathState = _backupState;
    }

    public State GetState()
    {
        return _pathState;
    }
}
