/*
 * Creature audio hooks for footsteps, attacks and alerts, plus the AudioSource used.
 */
using UnityEngine;

public interface ICreatureSoundManager
{
	void PlayFootstep();

	void PlayAttack();

	void PlayAlert();

	AudioSource GetAudioSource();
}
