/*
 * A singleton that blends between CCLevelsConfig states over LerpTime seconds. AddValues starts a
 * blend from the current state to the given config. Remove blends back to the all-zero original.
 * Update recomputes the current state while a blend is inside its time window.
 */
using UnityEngine;

public class LevelsEffectIntegrator : Singleton<LevelsEffectIntegrator>
{
	public void Start()
	{
		this._originalState = default(CCLevelsConfig);
		this._currentState = this._originalState;
		this._sourceState = this._originalState;
		this._targetState = this._originalState;
	}

	public void AddValues(CCLevelsConfig config)
	{
		this._sourceState = this._currentState;
		this._targetState = config;
		this._lerpTimeStart = Time.time;
		this._isActive = true;
	}

	public void Remove()
	{
		// Remove only acts after an AddValues. Repeated calls do not restart the blend back.
		if (!this._isActive)
		{
			return;
		}
		this._targetState = this._originalState;
		this._sourceState = this._currentState;
		this._lerpTimeStart = Time.time;
		this._isActive = false;
	}

	public void Update()
	{
		float time = Time.time;
		// The extra 0.1 seconds keeps updating just past the end, so the last step lands on t = 1,
		// because InverseLerp clamps. For example, with start 10 and LerpTime 3, updates continue
		// until 13.1, and at time 12.5 t is about 0.833.
		if (this._lerpTimeStart + this.LerpTime + 0.1f > time)
		{
			this._currentState = CCLevelsConfig.Lerp(this._sourceState, this._targetState, Mathf.InverseLerp(this._lerpTimeStart, this._lerpTimeStart + this.LerpTime, time));
		}
	}

	public float LerpTime = 3f;

	private float _lerpTimeStart;

	private CCLevelsConfig _sourceState;

	private CCLevelsConfig _targetState;

	private CCLevelsConfig _currentState;

	private CCLevelsConfig _originalState;

	private bool _isActive;
}
