/*
 * Hearing sensor: a sound is heard when its squared distance is under Sensitivity² × volume, that
 * is within Sensitivity × √volume. With Sensitivity 10, volume 1 is heard out to 10 units and
 * volume 0.2 out to about 4.5. Range always reports 100, whatever Sensitivity is.
 */
using System.Collections.Generic;
using UnityEngine;

public class HearingSensor : MonoBehaviour, ISensor
{
	private const float _range = 100;
	public Transform Sensor;
	public float Sensitivity = 1;
	public float DecibelLimit = 1;
	public bool IsDebug;

	private Dictionary<Vector3, bool> _history;

	public float Range
	{
		get { return _range; }
	}

	private void Start()
	{
		_history = new Dictionary<Vector3, bool>();
	}

	public void SetRotation(Quaternion rotation)
	{

	}

	public bool CanPerceive(Vector3 position, float volume)
	{
		float sqrDist = Vector3.SqrMagnitude(Sensor.position - position);
		if (sqrDist < ((Sensitivity * Sensitivity) * volume))
		{
			if (IsDebug) Debug.DrawLine(Sensor.position, position, Color.magenta);
			return true;
		}
		return false;
	}

	public void Reset()
	{
		_history.Clear();
	}
}
