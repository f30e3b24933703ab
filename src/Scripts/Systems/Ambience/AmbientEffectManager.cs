/*
 * Keeps one state per EAmbientEffect value, indexed by its integer value. Setting a level passes
 * the target to the registered handler right away. Update eases each Level toward its target.
 */
using System;
using UnityEngine;

public class AmbientEffectState
{
	public float Level;

	public float TargetLevel;

	public IAmbientEffect EffectHandler;
}

public class AmbientEffectManager : Singleton<AmbientEffectManager>
{
	private readonly AmbientEffectState[] _effectState;

	public AmbientEffectManager()
	{
		// The array is sized by the enum's value count, so indexing with (int)effect requires the
		// values to run from 0 to count − 1.
		_effectState = new AmbientEffectState[Enum.GetValues(typeof(EAmbientEffect)).Length];
		for (int i = 0; i < _effectState.Length; i++)
		{
			_effectState[i] = new AmbientEffectState();
		}
	}

	public void SetAmbientEffectLevel(EAmbientEffect effect, float level)
	{
		AmbientEffectState ambientEffectState = _effectState[(int)effect];
		ambientEffectState.TargetLevel = level;
		if (ambientEffectState.EffectHandler != null)
		{
			ambientEffectState.EffectHandler.SetLevel(level);
		}
	}

	public void Update()
	{
		for (int i = 0; i < _effectState.Length; i++)
		{
			AmbientEffectState ambientEffectState = _effectState[i];
			// A factor of 2·deltaTime closes about 3% of the gap per frame at 60 fps (2/60 ≈
			// 0.033).
			ambientEffectState.Level = Mathf.Lerp(ambientEffectState.Level, ambientEffectState.TargetLevel, 2f * Time.deltaTime);
		}
	}

	public void RegisterEffectHandler(EAmbientEffect effect, IAmbientEffect effectHandler)
	{
		_effectState[(int)effect].EffectHandler = effectHandler;
	}
}
