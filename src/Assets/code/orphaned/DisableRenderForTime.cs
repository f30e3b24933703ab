/*
 * Hides every renderer, particle emitter and light on the object and its children when it is
 * network-instantiated, and shows them again after EnableTime seconds. Think pushes the single
 * _enabled flag to all of them every frame and again on destroy and disable.
 */
using System.Collections.Generic;
using uLink;
using UnityEngine;

public class DisableRenderForTime : HurtMonoBehavior
{
	private List<Renderer> _renderers;
	private List<ParticleSystem> _particles;
	private List<Light> _lights;
	public float EnableTime = 5f;

	private bool _enabled;

	private void Awake()
	{
		_renderers = new List<Renderer>(base.GetComponentsInChildren<Renderer>());
		_renderers.AddRange(GetComponents<Renderer>());
		_particles = new List<ParticleSystem>(base.GetComponentsInChildren<ParticleSystem>());
		_particles.AddRange(GetComponents<ParticleSystem>());
		_lights = new List<Light>(base.GetComponentsInChildren<Light>());
		_lights.AddRange(GetComponents<Light>());
	}

	public virtual void OnNetInstantiate()
	{
		SetEnabled(false);
		// Cancelling a pending call first means a repeated instantiate restarts the full delay
		// rather than enabling early.
		base.CancelInvoke("EnableComponents");
		base.Invoke("EnableComponents", EnableTime);
	}

	private void EnableComponents()
	{
		SetEnabled(true);
	}

	private void SetEnabled(bool p)
	{
		_enabled = p;
		Think();
	}

	public virtual void OnNetDestroy()
	{
		SetEnabled(false);
		Think();
	}

	private void Update()
	{
		Think();
	}

	private void Think()
	{
		for(int i = 0; i < _renderers.Count; i++)
		{
			_renderers[i].enabled = _enabled;
		}

		for(int j = 0; j < _particles.Count; j++)
		{
			_particles[j].EnableEmission(_enabled);
			// Clearing removes particles already emitted, so hiding is immediate instead of
			// waiting for them to fade.
			if (!_enabled) _particles[j].Clear();
		}

		for(int k = 0; k < _lights.Count; k++)
		{
			_lights[k].enabled = _enabled;
		}
	}

	private void OnDisable()
	{
		SetEnabled(false);
		Think();
	}
}
