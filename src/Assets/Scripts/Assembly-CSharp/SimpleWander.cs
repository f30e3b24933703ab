/*
 * Drifts this object across the XZ plane, but only when the process is not a network client, and
 * slightly perturbs its heading every frame.
 */
using UnityEngine;

public class SimpleWander : MonoBehaviour
{
	public float Speed = 0.01f;

	public float RateOfChange = 0.000001f;

	private Transform _transform;

	private Vector3 _currentVector;

	private void Start()
	{
		if (!uLink.Network.isClient)
		{
			_currentVector = new Vector3(Random.value, 0f, Random.value).normalized;
			_transform = base.transform;
		}
	}

	private void Update()
	{
		if (!uLink.Network.isClient)
		{
			// Both random components are non-negative, so each nudge adds toward +X/+Z. The vector
			// is not renormalized, so its length can grow over time.
			_currentVector += new Vector3(Random.value, 0f, Random.value).normalized * RateOfChange;
			_transform.Translate(_currentVector * Speed);
		}
	}
}
