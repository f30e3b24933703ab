/*
 * Drives the client's sky, stars, fog and light from the focused player's position. A coroutine
 * runs every ThinkSpeed seconds and rebuilds a target EnvironmentEffectsFrame: first it blends
 * biome settings for the player's cell, then it layers registered client weather effectors on top
 * as overrides, additive terms and multiplicative terms. Update eases the sky toward that target
 * at _transitionSpeed, sets the sky's hour from TimeManager, and publishes the directional light's
 * colour and axes as global shader vectors. Work happens only in the ClientReady state and never
 * on a server, and the object is deactivated while hosting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SkyboxManager : Singleton<SkyboxManager>
{
	/// <summary>
	/// The input is the day fraction (hour / 24). Stars stay at 8.2 until 0.25 (06:00), fade to 0
	/// by 0.3, stay off until 0.7, and are back at 8.2 by 0.75 (18:00).
	/// </summary>
	public AnimationCurve StarBrightness = new AnimationCurve(new Keyframe(0f, 8.2f), new Keyframe(0.25f, 8.2f), new Keyframe(0.3f, 0f), new Keyframe(0.7f, 0f), new Keyframe(0.75f, 8.2f), new Keyframe(1f, 8.2f));

	/// <summary>
	/// This value is read once, when the coroutine starts in Awake, so later edits do not change
	/// the cadence.
	/// </summary>
	public float ThinkSpeed = 0.1f;

	public bool NeedsQuickUpdate;

	/// <summary>
	/// Divides the player's height to give the sky's ZeroLevel; for example, y 250 gives 0.25.
	/// </summary>
	public float MaxHeight = 1000f;

	private TimeManager _timeManager;

	/// <summary>
	/// The target frame is rebuilt by the coroutine and read by Update's LerpApply.
	/// </summary>
	private EnvironmentEffectsFrame _finalEffector;

	private Color _fogColor;

	private bool _initialised;

	/// <summary>
	/// This is set true only on entering ClientReady; Update does nothing while it is false.
	/// </summary>
	private bool _needsInit;

	private DeluxeEyeAdaptation _exposureControl;

	private IBiomeAffectedObject _player;

	private TOD_Sky _sky;

	/// <summary>
	/// A scratch frame reused for every biome and weather layer and passed by ref to each getter.
	/// </summary>
	private EnvironmentEffectsFrame _temporaryEffector;

	private List<WeatherEffectorClient> _clientWeatherEffectors;

	private BiomeManager _biomeManager;

	private BiomeCellData _biomeCellData;

	private Light _directionalLight;

	/// <summary>
	/// A per-second blend rate. It is set to 1 on any state change or on a jump of more than 40
	/// units, then eased back toward 0.1.
	/// </summary>
	private float _transitionSpeed = 0.1f;

	/// <summary>
	/// The player is fetched again from the focused player when the cache is empty or holds a
	/// destroyed Unity object, which compares equal to null.
	/// </summary>
	private IBiomeAffectedObject Player
	{
		get
		{
			if (_player == null || _player.Equals(null))
			{
				_player = Singleton<GameManager>.Instance.FocusedPlayer.GetComponentByInterface<IBiomeAffectedObject>();
			}
			return _player;
		}
	}

	public void RegisterClientWeatherEffector(WeatherEffectorClient effector)
	{
		if (!uLink.Network.isServer)
		{
			_clientWeatherEffectors.Add(effector);
		}
	}

	/// <summary>
	/// On a server this reports true because registration stored nothing there; otherwise it
	/// returns false for an effector that was never registered.
	/// </summary>
	public bool DeregisterClientSkyboxEffector(WeatherEffectorClient effector)
	{
		if (uLink.Network.isServer)
		{
			return true;
		}
		return _clientWeatherEffectors.Remove(effector);
	}

	/// <summary>
	/// The state-change handler is subscribed only if GameManager already exists at this point. Fog
	/// colour is sampled now and then every 5 seconds.
	/// </summary>
	public override void Awake()
	{
		base.Awake();
		Shader.SetGlobalFloat("_JalvavoTerrainBillboardDistance", 100f);
		if (Singleton<GameManager>.HasInstance())
		{
			Singleton<GameManager>.Instance.OnGameStateChange += OnGameStateChange;
		}
		_clientWeatherEffectors = new List<WeatherEffectorClient>();
		_biomeCellData = new BiomeCellData();
		_sky = Object.FindObjectOfType<TOD_Sky>();
		_timeManager = Singleton<TimeManager>.Instance;
		_biomeManager = BiomeManager.SceneInstance;
		_temporaryEffector = new EnvironmentEffectsFrame(EnvironmentEffectsFrame.ClearType.Clear);
		_exposureControl = Singleton<CameraManager>.Instance.GetComponent<DeluxeEyeAdaptation>();
		InvokeRepeating("UpdateSkyColors", 0f, 5f);
		StartCoroutine(UpdateSkybox());
	}

	private void UpdateTODSkyVars()
	{
		TOD_Sky.Instance.UpdateFog();
		TOD_Sky.Instance.UpdateAmbient();
		TOD_Sky.Instance.UpdateReflection();
	}

	/// <summary>
	/// Succeeds only when both the sky and the time manager exist. Update keeps calling it until it
	/// does, and each success starts from a fresh target frame.
	/// </summary>
	private void Initialise()
	{
		_timeManager = Singleton<TimeManager>.Instance;
		if ((bool)_sky && (bool)_timeManager)
		{
			_finalEffector = new EnvironmentEffectsFrame(EnvironmentEffectsFrame.ClearType.None);
			_initialised = true;
			_sky.UpdateAmbient();
			RenderSettings.skybox = null;
		}
	}

	private void OnGameStateChange(EGameState oldState, EGameState newState)
	{
		_transitionSpeed = 1f;
		if (newState == EGameState.ClientReady)
		{
			_biomeManager = BiomeManager.SceneInstance;
			_needsInit = true;
			UpdateSkyColors();
			// The sky's fog, ambient and reflection refresh is deferred by 0.1 seconds instead of
			// running in the same call.
			Invoke("UpdateTODSkyVars", 0.1f);
		}
		else
		{
			_needsInit = false;
		}
		if (newState == EGameState.Hosting)
		{
			base.gameObject.SetActive(false);
		}
		else
		{
			base.gameObject.SetActive(true);
		}
	}

	private void Update()
	{
		if (!_needsInit || uLink.Network.isServer)
		{
			return;
		}
		if (!_initialised || !_sky || !_timeManager)
		{
			Initialise();
			if (!_initialised)
			{
				return;
			}
		}
		// A target containing NaN is not applied, so the sky keeps its previous values.
		if (!EnvironmentEffectsFrame.IsNaN(_finalEffector))
		{
			_finalEffector.LerpApply(_sky, _exposureControl, this, _transitionSpeed * Time.deltaTime);
		}
		_sky.Cycle.Hour = _timeManager.GetBiasedTime();
		// The decay toward 0.1 is slow: at 60 fps the factor is about 0.0017 per frame, so 1 drops
		// only to about 0.9985 after one frame.
		_transitionSpeed = Mathf.Lerp(_transitionSpeed, 0.1f, 0.1f * Time.deltaTime);
		// On the frame the light is first found, the method returns early, so the shader globals
		// start on the next frame.
		if (!_directionalLight && TOD_Sky.Instance != null)
		{
			_directionalLight = TOD_Sky.Instance.Components.Light.GetComponent<Light>();
			return;
		}
		Shader.SetGlobalVector("_CustomBillboardLightColor", _directionalLight.color * _directionalLight.intensity);
		Shader.SetGlobalVector("_CustomBillboardLightPosition", _directionalLight.transform.position);
		Shader.SetGlobalVector("_CustomBillboardLightUp", _directionalLight.transform.up);
		Shader.SetGlobalVector("_CustomBillboardLightRight", _directionalLight.transform.right);
		Shader.SetGlobalVector("_CustomBillboardLightForward", _directionalLight.transform.forward);
	}

	private IEnumerator UpdateSkybox()
	{
		WaitForSeconds waiter = new WaitForSeconds(ThinkSpeed);
		// Starting at float.MaxValue makes the first distance check exceed 40, so the first pass
		// always uses the fast transition.
		Vector3 lastPosition = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		while (true)
		{
			if (!Singleton<GameManager>.HasInstance())
			{
				yield return null;
				continue;
			}
			if (uLink.Network.isServer || Singleton<GameManager>.Instance.GameState != EGameState.ClientReady)
			{
				// Clearing this while out of play makes Update run Initialise again once
				// ClientReady returns. Meanwhile the loop waits one frame instead of ThinkSpeed.
				_initialised = false;
				yield return null;
				continue;
			}
			// Reading Player here also fills _player, which ApplyBiomeEffectors reads directly.
			Vector3 position = Player.GetPosition();
			float time = _timeManager.GetBiasedTime() / 24f;
			float num = position.y / MaxHeight;
			_sky.World.ZeroLevel = num;
			// The order matters: the biome pass clears and refills the frame, so running the
			// weather pass first would have its changes wiped.
			ApplyBiomeEffectors(time);
			ApplyWeatherEffectors();
			if (EnvironmentEffectsFrame.IsNaN(_finalEffector))
			{
				Debug.LogWarning("Final skybox effector was NaN! This should never happen!");
				EnvironmentEffectsFrame.Clamp(_finalEffector, 0f, float.MaxValue);
			}
			_sky.Stars.Brightness = StarBrightness.Evaluate(time);
			if (Vector3.Distance(lastPosition, position) > 40f)
			{
				_transitionSpeed = 1f;
			}
			lastPosition = position;
			yield return waiter;
		}
	}

	private void ApplyWeatherEffectors()
	{
		// Destroyed entries are logged and skipped but stay in the list.
		for (int num = _clientWeatherEffectors.Count - 1; num >= 0; num--)
		{
			if (_clientWeatherEffectors[num] == null || _clientWeatherEffectors[num].Equals(null))
			{
				Debug.LogError("Client effector was null for some reason!");
				continue;
			}
			float playerWeight = _clientWeatherEffectors[num].GetPlayerWeight();
			if (Mathf.Approximately(playerWeight, 0f))
			{
				continue;
			}
			_temporaryEffector = _clientWeatherEffectors[num].GetOverrideEffector(ref _temporaryEffector);
			if (!_temporaryEffector.Equals(EnvironmentEffectsFrame.Empty))
			{
				EnvironmentEffectsFrame.ApplyOverride(_finalEffector, _temporaryEffector, playerWeight);
			}
			_temporaryEffector = _clientWeatherEffectors[num].GetAdditiveAestheticEffector(ref _temporaryEffector);
			if (!_temporaryEffector.Equals(EnvironmentEffectsFrame.Empty))
			{
				_temporaryEffector.Multiply(playerWeight);
				_finalEffector.Add(_temporaryEffector);
			}
			_temporaryEffector = _clientWeatherEffectors[num].GetMultiplicativeAestheticEffector(ref _temporaryEffector);
			if (!_temporaryEffector.Equals(EnvironmentEffectsFrame.Empty))
			{
				// This scales the multiplier toward one by the weight: 1 + (m - 1) * w. For m =
				// 0.5 and w = 0.4 the sky is multiplied by 0.8.
				_temporaryEffector.Subtract(EnvironmentEffectsFrame.Unit);
				_temporaryEffector.Multiply(playerWeight);
				_temporaryEffector.Add(EnvironmentEffectsFrame.Unit);
				_finalEffector.Multiply(_temporaryEffector);
			}
		}
	}

	private void ApplyBiomeEffectors(float time)
	{
		// Uses the _player field rather than the Player property, so it depends on Player having
		// been read earlier in the same pass.
		_biomeManager.FillGenerateBiomeData(_player.GetPosition().xz(), _biomeCellData);
		if (_biomeCellData.IsEmpty)
		{
			_finalEffector.Clear(EnvironmentEffectsFrame.ClearType.None);
			return;
		}
		_finalEffector.Clear(EnvironmentEffectsFrame.ClearType.Clear);
		for (int num = _biomeCellData.Biome.Length - 1; num >= 0; num--)
		{
			EBiomePreset eBiomePreset = (EBiomePreset)_biomeCellData.Biome[num];
			// Preset value 0 is skipped.
			if (eBiomePreset != 0)
			{
				BiomeConfiguration configuration = BiomeConfigurationBuilder.GetConfiguration(eBiomePreset);
				if (configuration != null)
				{
					_temporaryEffector = BiomeUtility.GetSkyboxSettingsFromBuffer(configuration.EnvironmentEffectorsAdditive, time, ref _temporaryEffector, false);
					if (_temporaryEffector.Equals(EnvironmentEffectsFrame.Empty))
					{
						// A biome configuration that yields an empty frame contributes the Default
						// frame instead.
						_temporaryEffector.Copy(EnvironmentEffectsFrame.Default);
					}
					// Weights are bytes, so 255 maps to 1 and 128 to about 0.502.
					_temporaryEffector.Multiply(_biomeCellData.Weights[num] / 255f);
					_finalEffector.Add(_temporaryEffector);
				}
			}
		}
		if (_finalEffector.Equals(EnvironmentEffectsFrame.Empty))
		{
			Debug.LogWarning("Final effector was empty - have you set up the Biome Configurations properly?");
			_finalEffector.Clear(EnvironmentEffectsFrame.ClearType.None);
		}
	}

	/// <summary>
	/// Returns the colour from the last sample, which is taken every 5 seconds and on entering
	/// ClientReady.
	/// </summary>
	public Color GetFogColor()
	{
		return _fogColor;
	}

	public void UpdateSkyColors()
	{
		if ((bool)_sky)
		{
			_fogColor = _sky.SampleFogColor(false);
		}
	}

	public void SetFog(float fogDensity, Color globalFogColor, float amount)
	{
		RenderSettings.fog = true;
	}
}
