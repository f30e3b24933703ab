/*
 * Callback that takes a pathfinding Path and the current position and returns target points.
 */
using Pathfinding;
using UnityEngine;

public delegate Vector3[] GetNextTargetDelegate(Path p, Vector3 currentPosition);
