/*
 * Fires a one-shot burst from each child particle system at a requested pose. Start works out a
 * count for each emitter, and Trigger moves the object and then emits those counts, so Start must
 * run before Trigger.
 */
using UnityEngine;

public class ImpactSetParticleEffect : OneShotParticleEffect
{
	ParticleSystem[] Emitters;
	int[] EmitAmount;
	Transform _transform;

	#region Unity Methods

	public void Start()
	{
		this._transform = this.transform;
		this.Emitters = GetComponentsInChildren<ParticleSystem>();

		this.EmitAmount = new int[Emitters.Length];

		for (int i = 0; i < Emitters.Length; i++)
		{
			int _emitAmount = 0;

			// Example: a rate of 20 over a 0.5 second duration rounds to 10 particles per burst.
			_emitAmount = Mathf.RoundToInt(Emitters[i].GetEmissionRate() * Emitters[i].duration);

			this.EmitAmount[i] = _emitAmount;

			// World space leaves earlier bursts where they were when the next Trigger moves the
			// object.
			this.Emitters[i].simulationSpace = ParticleSystemSimulationSpace.World;

            this.Emitters[i].maxParticles = this.Emitters[i].maxParticles * 10;
		}
		
	}

	#endregion

	public override void Trigger(Vector3 position, Quaternion rotation)
	{
		this._transform.position = position;
		this._transform.rotation = rotation;

		for (int i = 0; i < this.Emitters.Length; i++)
		{
			this.Emitters[i].Emit(this.EmitAmount[i]);
		}
	}
}
