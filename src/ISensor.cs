/*
 * Sensor with range, rotation, a perception test by position and magnitude, and reset.
 */
using UnityEngine;

public interface ISensor
{
	float Range { get; }
	void SetRotation(Quaternion rotation);
	bool CanPerceive(Vector3 position, float magnitude);
	void Reset();
}
