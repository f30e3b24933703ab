/*
 * Maps a float machine message (Speed by default) from SpeedRange onto PitchRange. Each frame it
 * eases the AudioSource pitch toward that target at ChaseSpeed per second. Power changes are
 * ignored, and OnEnable resets both pitches to 1.
 */
using UnityEngine;

public class AudioSourcePitchMachineComponent : MonoBehaviour, IClientMachineComponent
{
	public void Awake()
	{
		if (this.Source == null)
		{
			this.Source = base.GetComponent<AudioSource>();
		}
	}

	public void OnEnable()
	{
		this._currentPitch = 1f;
		this._targetPitch = 1f;
	}

	public void SetPowered(bool powered)
	{
	}

	public void SendMachineMessage(EMachineMessage message, object param = null)
	{
		if (message == this.MessageType)
		{
			// The boxed value must be exactly a float, so a boxed int or double fails this check
			// and is logged and ignored.
			if (!(param is float))
			{
				Debug.LogError("Param must be a float value");
				return;
			}
			float num = (float)param;
			// With the defaults, a speed of 50 maps to 0.5 and then to pitch 0.75 + 0.5 × 0.5 =
			// 1.0. Nothing clamps the result, so a speed of 200 gives 2 and a pitch of 1.75.
			num = (num - this.SpeedRange.x) / (this.SpeedRange.y - this.SpeedRange.x);
			this._targetPitch = this.PitchRange.x + num * (this.PitchRange.y - this.PitchRange.x);
		}
	}

	public void Update()
	{
		// At ChaseSpeed 0.1, pitch changes by at most 0.1 per second, so going from 1.0 to 1.25
		// takes 2.5 seconds.
		this._currentPitch = Mathf.MoveTowards(this._currentPitch, this._targetPitch, this.ChaseSpeed * Time.deltaTime);
		this.Source.pitch = this._currentPitch;
	}

	public EMachineMessage MessageType = EMachineMessage.Speed;

	public AudioSource Source;

	public Vector2 PitchRange = new Vector2(0.75f, 1.25f);

	public Vector2 SpeedRange = new Vector2(0f, 100f);

	public float ChaseSpeed = 0.1f;

	private float _currentPitch;

	private float _targetPitch;
}
