/*
 * A base component for client sky effects tied to a WeatherEffector found among its ancestors.
 * Subclasses supply Initialise, Tick and Teardown, while this class works out how strongly the
 * effect reaches the focused player. Each frame with a player present, it optionally moves onto
 * the player plus Offset and then calls Tick. The player weight is computed on the first request
 * in a frame and cached until LateUpdate clears it.
 */
using UnityEngine;

public abstract class SkyboxClientEffectSimple : HurtMonoBehavior, ISkyboxClientEffect
{
	public AnimationCurve Bias = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 1f));

	public AnimationCurve DistanceFalloff = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));

	public bool FollowPlayer;

	public Vector3 Offset;

	public bool ScaleToPlayer = true;

	private float _currentWeight;

	protected WeatherEffector Effector;

	public bool _hasCache;

	public float _cachedPlayerWeight;

	public abstract void Teardown();

	public abstract void Tick(float deltaTime);

	protected abstract void Initialise();

	public void SetWeight(float weight)
	{
		_currentWeight = weight;
	}

	private void Start()
	{
		Effector = base.transform.GetComponentInAncestors<WeatherEffector>();
		Initialise();
	}

	/// <summary>
	/// When ScaleToPlayer is off, the result depends only on the Bias curve at the value given to
	/// SetWeight. When it is on, distance from the player also counts.
	/// </summary>
	protected float GetPlayerWeight()
	{
		if (WeatherEffector.Player == null)
		{
			return 0f;
		}
		if (_hasCache)
		{
			return _cachedPlayerWeight;
		}
		float weight = 0f;
		if (!ScaleToPlayer)
		{
			weight = Mathf.Clamp(Bias.Evaluate(_currentWeight), 0f, 1f);
		}
		else
		{
			weight = GetWeight(WeatherEffector.Player.transform.position);
		}
		_cachedPlayerWeight = weight;
		_hasCache = true;
		return weight;
	}

	protected float GetWeight(Vector3 position)
	{
		if (Effector == null)
		{
			Effector = base.transform.GetComponentInAncestors<WeatherEffector>();
		}
		float distance = Vector3.Distance(position, base.transform.parent.position);
		// Distance is measured to the parent, so FollowPlayer moving this object does not change
		// it. With Range 100 and distance 25, b is 0.75; the default falloff gives 0.75 and the
		// default Bias gives 1, for a weight of 0.75.
		float b = 1f - Mathf.Clamp(distance / Effector.Range, 0f, 1f);
		return Mathf.Clamp(DistanceFalloff.Evaluate(b) * Bias.Evaluate(_currentWeight), 0f, 1f);
	}

	private void Update()
	{
		if (!(WeatherEffector.Player == null))
		{
			if (FollowPlayer)
			{
				base.transform.position = WeatherEffector.Player.transform.position + Offset;
			}
			Tick(Time.deltaTime);
		}
	}

	private void LateUpdate()
	{
		_hasCache = false;
	}
}
