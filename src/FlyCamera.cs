/*
 * A free-flying camera: the mouse sets yaw and pitch, and the movement axes move the camera along
 * its own facing at Speed units per second.
 */
using UnityEngine;

public class FlyCamera : MonoBehaviour
{
	public float Speed = 20f;

	public float LookSensitivity = 3f;

	private float _yaw;

	private float _pitch;

	private void Update()
	{
		_yaw += Input.GetAxis("Mouse X") * LookSensitivity;
		// Pitch is clamped to ±89 degrees so the view never flips over.
		_pitch = Mathf.Clamp(_pitch - Input.GetAxis("Mouse Y") * LookSensitivity, -89f, 89f);
		transform.rotation = Quaternion.Euler(_pitch, _yaw, 0f);
		Vector3 move = new Vector3(Input.GetAxis("Horizontal"), 0f, Input.GetAxis("Vertical"));
		transform.position += transform.rotation * move * (Speed * Time.deltaTime);
	}
}
