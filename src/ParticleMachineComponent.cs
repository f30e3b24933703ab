/*
 * Plays or stops every child particle system based on machine power and Broken/Fixed messages.
 * Turning power on schedules playback StartDelay seconds later. Each frame, Update checks in
 * order: with StopWhenBroken set, a broken machine stops everything. An unpowered machine stops.
 * Once the delay has passed, normal effects play, while IsBrokenEffect ones play only while
 * broken.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParticleMachineComponent : MonoBehaviour, IClientMachineComponent
{
	public void Awake()
	{
		this._particleSystems = new List<ParticleSystem>(base.GetComponentsInChildren<ParticleSystem>());
	}

	public void OnEnable()
	{
		this.StopAll();
		this.SetPowered(false);
	}

	public void SetPowered(bool powered)
	{
		// Repeated calls with the same value return early, so the start delay is not reset. This
		// matters when SetPowered arrives with every machine state update.
		if (this._powered == powered)
		{
			return;
		}
		this._powered = powered;
		if (this._powered)
		{
			this._timeToPlay = Time.time + this.StartDelay;
		}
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
		if (this.StopWhenBroken && this._broken)
		{
			this.StopAll();
			return;
		}
		if (this._powered)
		{
			float time = Time.time;
			// Until the delay passes, nothing is played or stopped, and the systems keep whatever
			// state they had.
			if (time > this._timeToPlay)
			{
				if (!this.IsBrokenEffect)
				{
					this.PlayAll();
					return;
				}
				if (this._broken)
				{
					this.PlayAll();
					return;
				}
				this.StopAll();
				return;
			}
		}
		else
		{
			this.StopAll();
		}
	}

	private void StopAll()
	{
		for (int i = 0; i < this._particleSystems.Count; i++)
		{
			// isPlaying is checked so that Stop and Play are not re-issued every frame to systems
			// already in that state.
			if (this._particleSystems[i].isPlaying)
			{
				this._particleSystems[i].Stop();
			}
		}
	}

	private void PlayAll()
	{
		for (int i = 0; i < this._particleSystems.Count; i++)
		{
			if (!this._particleSystems[i].isPlaying)
			{
				this._particleSystems[i].Play();
			}
		}
	}

	public float StartDelay;

	public bool IsBrokenEffect;

	public bool StopWhenBroken;

	private float _timeToPlay;

	private bool _powered;

	private bool _broken;

	private List<ParticleSystem> _particleSystems;
}
