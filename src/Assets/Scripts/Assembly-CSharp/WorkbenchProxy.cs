/*
 * Drives a workbench's visuals: the saw blade spins up and sawdust plays while TimeTilCompletion
 * is above zero, then both wind down.
 */
using UnityEngine;

public class WorkbenchProxy : CrafterProxy
{
	public Transform Blade;

	public ParticleSystem SawDustParticles;

	private float _bladeRpm;

	public override void OnNetInstantiate()
	{
		base.OnNetInstantiate();
		this._bladeRpm = 0f;
	}

	public override void Update()
	{
		if (this.TimeTilCompletion > 0f)
		{
			this.TimeTilCompletion -= Time.deltaTime;
			if (this._bladeRpm < 10000f)
			{
				// This step runs once per frame, so from rest the blade reaches 10000 rpm in five
				// frames.
				this._bladeRpm += 2000f;
			}
		}
		else
		{
			this._bladeRpm *= 0.9f;
		}
		if (this.Blade)
		{
			// rpm / 60 * 360 gives degrees per second, so 10000 rpm turns 60000 degrees a second,
			// scaled by frame time.
			this.Blade.rotation *= Quaternion.AngleAxis(this._bladeRpm / 60f * 360f * Time.deltaTime, Vector3.forward);
		}
	}

	protected override void InvalidateClient()
	{
		if (this.TimeTilCompletion > 0f)
		{
			this.SawDustParticles.Play();
		}
		else
		{
			this.SawDustParticles.Stop();
		}
		if (this.Invalidated != null)
		{
			this.Invalidated();
		}
	}
}
