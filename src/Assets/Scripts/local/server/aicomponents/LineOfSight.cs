/*
 * Sight sensor: a position counts as seen when it is within VisualRange, within FieldOfView
 * degrees of the facing given to SetRotation, and not blocked by a LayerMask raycast hit clearly
 * short of it. Answers found in the per-position history are returned directly, and that history
 * is emptied whenever the sensor moves.
 */
using System.Collections.Generic;
using UnityEngine;

public class LineOfSight : MonoBehaviour, ISensor
{
	public Transform Sensor;
	public float FieldOfView = 70.0f;
	public float VisualRange = 100.0f;

    [Tooltip("Higher numbers will mean a higher chance of perceiving low-magnitude checks (~1 - ~2)")]
	public float Sensitivity = 1f;
	public LayerMask LayerMask;
	public bool Debug;

	private float Tolerance = 2.0f;

	private Dictionary<Vector3, bool> _history;

    private RaycastHit _rayHit;
    private Ray _ray;
		
	private Vector3 _previousPosition;

	private Quaternion _rotation;

	public float Range
	{
		get { return VisualRange; }
	}

	private void Start()
	{
		_history = new Dictionary<Vector3, bool>();
		// Sensor is always replaced with this component's own transform, whatever was assigned in
		// the inspector.
		Sensor = transform;
	}

	private void Update()
	{
		// Any movement empties the history, since every answer depends on the sensor's position.
		if (_previousPosition != Sensor.position)
		{
			Reset();
			_previousPosition = Sensor.position;
		}
	}


	public void SetRotation(Quaternion rotation)
	{
		_rotation = rotation;
	}

	public bool CanPerceive(Vector3 position, float lightLevel)
	{
		if (_history.ContainsKey(position))
		{
		    return _history[position];
		}

		float sqrDist = Vector3.SqrMagnitude(Sensor.position - position);
		if (sqrDist > Range*Range)
		{
			return false;
		}

		Vector3 direction = (position - Sensor.position).normalized;

		//fov check
		float angle = Vector3.Angle(_rotation*Vector3.forward, direction);
		// FieldOfView is measured from forward, so a value of 70 allows a 140-degree cone.
		if (angle > FieldOfView)
		{
			if (Debug) UnityEngine.Debug.DrawLine(Sensor.transform.position, position, Color.red, 1.0f);
			return false;
		}
		//LOS CHECK
		_ray = new Ray(Sensor.position, direction);
		if (Physics.Raycast(_ray, out _rayHit, Range, LayerMask ))
		{
			// The target is blocked only if the hit falls more than Tolerance short of it,
			// compared on squared values. A target at 10 (100) gives a threshold of 96, so a hit
			// at 9.9 (98.01) is ignored and a hit at 9.7 (94.09) blocks.
			if (_rayHit.distance * _rayHit.distance < sqrDist - (Tolerance*Tolerance))
			{
			    if (Debug) UnityEngine.Debug.DrawLine(Sensor.transform.position, _rayHit.point, Color.green, 1.0f);
			    return false;				    
			}			
		}

		return true;
	}


	public void Reset()
	{
		_history.Clear();
	}

	private void OnDrawGizmosSelected()
	{
		if (!Debug)
			return;

		Vector3 lastPiece = Vector3.zero;
		Gizmos.DrawWireSphere(transform.position, VisualRange);

		// Steps by 0.1π from -π to about 1.1π, joining successive rim points; the first point
		// draws only its spoke.
		for (float s = -Mathf.PI; s <= Mathf.PI * 1.1; s += Mathf.PI * .1f)
		{
			Vector3 localPos = new Vector3(Mathf.Sin(s) * FieldOfView, Mathf.Cos(s) * FieldOfView, VisualRange);
			Quaternion rotation = _rotation;
			Vector3 rotatedPos = rotation*localPos;
				
				
			Gizmos.DrawLine(Sensor.position, Sensor.position + rotatedPos);
			if (lastPiece != Vector3.zero)
			{
				Gizmos.DrawLine(lastPiece, Sensor.position + rotatedPos);
			}
			lastPiece = Sensor.position + rotatedPos;
		}
	}
}
