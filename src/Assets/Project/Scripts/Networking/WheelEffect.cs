/*
 * Drives a wheel's skid effects: emitting smoke also turns the skid trail on, EndSkidTrail turns
 * it off, and audio is started and stopped separately. Each call skips components that are not
 * assigned.
 */
using UnityEngine;

public class WheelEffect : MonoBehaviour
{
	public ParticleSystem TyreSmoke;
	public AudioSource SkidAudio;
	public TrailRenderer SkidTrail;
	public int SmokePerEmit = 1;

	public bool PlayingAudio
	{
		get { return SkidAudio != null && SkidAudio.isPlaying; }
	}

	public void EmitTyreSmoke()
	{
		if (TyreSmoke != null)
		{
			TyreSmoke.Emit(SmokePerEmit);
		}

		if (SkidTrail != null)
		{
			SkidTrail.enabled = true;
		}
	}

	public void PlayAudio()
	{
		if (SkidAudio != null)
		{
			SkidAudio.Play();
		}
	}

	public void StopAudio()
	{
		if (SkidAudio != null)
		{
			SkidAudio.Stop();
		}
	}

	public void EndSkidTrail()
	{
		if (SkidTrail != null)
		{
			SkidTrail.enabled = false;
		}
	}
}
