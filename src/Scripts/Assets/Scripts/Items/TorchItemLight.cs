/*
 * Light that can be turned off and then destroys its own GameObject after TimeOut seconds unless
 * Enable is called again first. TorchItem drives it through Enable and Disable.
 */
using UnityEngine;

public class TorchItemLight : MonoBehaviour {

	private bool _destroyMe = false;
	private float _destroyTimer = 0f;

	public float TimeOut = 10f;

	private Light _light;

	// Use this for initialization
	void Awake () {
		_light = GetComponent<Light>();
	}
	
	public void Enable()
	{
		_light.enabled = true;

		_destroyMe = false;
		_destroyTimer = 0f;
	}

	public void Disable()
	{
		if (_light)
		{
			_light.enabled = false;
		}
		// Each Disable restarts the countdown from zero.
		_destroyMe = true;
		_destroyTimer = 0f;
	}

	void Update () {
		if (!_destroyMe)
			return;

		_destroyTimer += Time.deltaTime;
		// For example, with TimeOut 10 the object goes once more than 10 seconds of frames have
		// passed since Disable.
		if (_destroyTimer > TimeOut && _light)
		{
			Destroy(gameObject);
		}
	}
}
