/*
 * Shows the flash when Shoot is called and hides it once Duration seconds have passed.
 */
using UnityEngine;

public class MuzzleFlash : MonoBehaviour
{
	public float Duration = 0.05f;

	private float _hideTime;

	public void Shoot()
	{
		_hideTime = Time.time + Duration;
		gameObject.SetActive(true);
	}

	private void Update()
	{
		if (Time.time >= _hideTime)
		{
			gameObject.SetActive(false);
		}
	}
}
