/*
 * A base for spherical weather zones whose radius comes from SphereCollider. Their strength at a
 * point is the product of a distance falloff curve and a lifetime curve, both clamped to 0..1.
 * NetworkStart resets the lifetime and calls the subclass's Init.
 */
using UnityEngine;

public abstract class WeatherEffector : SlowUpdater
{
	public AnimationCurve DistanceFalloff = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.25f, 1f), new Keyframe(0.75f, 1f), new Keyframe(1f, 0f));

	public AnimationCurve LifetimeStrength = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.25f, 1f), new Keyframe(0.75f, 1f), new Keyframe(1f, 0f));

	public Vector2 LifeTimeRange;

	public float TimeAlive;

	public EWeatherPreset WeatherType;

	public bool IsInitialised;

	protected bool IsTearingDown;

	public float TotalDuration = float.MaxValue;

	protected int Seed;

	public SphereCollider SphereCollider;

	private static GameObject _player;

	public Vector3 LocalWind { get; set; }

	public static GameObject Player
	{
		get
		{
			// The cached player is reused while it exists, and a destroyed one is kept off client
			// builds; otherwise it is fetched again from GameManager.
			if ((bool)_player && (!_player.Equals(null) || !uLink.Network.isClient))
			{
				return _player;
			}
			if (!Singleton<GameManager>.Instance.FocusedPlayer)
			{
				return null;
			}
			_player = Singleton<GameManager>.Instance.FocusedPlayer;
			if (_player == null)
			{
				Debug.LogWarning("WeatherEffector.Player was null!");
			}
			return _player;
		}
	}

	public float Range => SphereCollider.radius;

	protected float CurrentLifetimeWeight
	{
		get
		{
			// With TotalDuration left at float.MaxValue the ratio stays near 0, and the default
			// LifetimeStrength curve gives 0 there.
			float time = Mathf.Clamp(TimeAlive / TotalDuration, 0f, 1f);
			return Mathf.Clamp(LifetimeStrength.Evaluate(time), 0f, 1f);
		}
	}

	protected abstract void Init();

	public bool IsInWind(ITrackedObject affectedObject)
	{
		return IsInWind(affectedObject.GetCachedPosition());
	}

	public bool IsInWind(Vector3 pos)
	{
		// Casts 20 units upwind from the point on the weather layer; a point counts as in the wind
		// when nothing is hit.
		return !Physics.Raycast(new Ray(pos, -LocalWind.normalized), 20f, LayerMaskManager.Weather);
	}

	public override void NetworkStart()
	{
		TotalDuration = float.MaxValue;
		IsInitialised = false;
		TimeAlive = 0f;
		Init();
	}

	private float GetWeight(float distance)
	{
		if (!IsInitialised || IsTearingDown)
		{
			// Zero before initialisation and during teardown.
			return 0f;
		}
		// At the centre t is 1, and the default curve gives 0 there. It gives full strength when
		// distance is between 0.25 and 0.75 of Range; for example, 50 of 100 gives t 0.5 and
		// falloff 1.
		float time = Mathf.Clamp(1f - distance / Range, 0f, 1f);
		float falloff = DistanceFalloff.Evaluate(time);
		return Mathf.Clamp(CurrentLifetimeWeight * falloff, 0f, 1f);
	}

	public float GetWeight(Vector3 position)
	{
		return GetWeight(Vector3.Distance(base.transform.position, position));
	}

	public float GetPlayerWeight()
	{
		return GetWeight(Player.transform.position);
	}

	private void Update()
	{
		TimeAlive += Time.deltaTime;
	}

	public static Vector3 GetNormalizedFlatDir()
	{
		Vector3 direction = Vector3.zero;
		// Retries until the random XZ vector is non-zero, so the result always has unit length.
		while (direction == Vector3.zero)
		{
			direction = new Vector3(Random.Range(-1f, 1f), 0f, Random.Range(-1f, 1f)).normalized;
		}
		return direction;
	}
}
