/*
 * Spins a transform about Axis. Its angular speed eases toward RotationSpeed while powered and
 * toward zero otherwise, changing by RotationChaseSpeed per second. While broken, Update returns
 * early, which freezes the pose and keeps the current speed for when Fixed arrives.
 */
using UnityEngine;

public class RotatingMachineComponent : MonoBehaviour, IClientMachineComponent
{
	public void Awake()
	{
		if (this.Transform == null)
		{
			this.Transform = base.transform;
		}
		this.SetPowered(false);
	}

	public void SetPowered(bool powered)
	{
		this._powered = powered;
	}

	public void SendMachineMessage(EMachineMessage message, object param = null)
	{
		if (message == EMachineMessage.Broken)
		{
			this._broken = true;
		}
		else if (message == EMachineMessage.Fixed)
		{
			this._broken = false;
		}
	}

	public void Update()
	{
		if (this._broken)
		{
			return;
		}
		float deltaTime = Time.deltaTime;
		float maxSpeedDelta = this.RotationChaseSpeed * deltaTime;
		float targetSpeed = this.RotationSpeed;
		if (!this._powered)
		{
			targetSpeed = 0f;
		}
		// With RotationSpeed 1 and RotationChaseSpeed 0.05, it takes 20 seconds to reach full
		// speed from rest.
		this._currentSpeed = Mathf.MoveTowards(this._currentSpeed, targetSpeed, maxSpeedDelta);
		// Each frame rotates the transform about Axis by the current speed times deltaTime.
		this.Transform.Rotate(this.Axis, this._currentSpeed * Time.deltaTime);
	}

	public Transform Transform;

	public float RotationSpeed = 1f;

	public float RotationChaseSpeed = 0.05f;

	public Vector3 Axis = new Vector3(1f, 0f, 0f);

	private bool _powered;

	private bool _broken;

	private float _currentSpeed;
}
