using UnityEngine;
using uLink;

public class FireTorchClient : HurtMonoBehavior {
	
	public float LightIntensity = 1.3f;
	public float FlameEmissionRate = 30;
	private Light _light;
	public bool IsLit;
	public ParticleSystem Flames;
	public ParticleSystem Sparks;
	private AudioSource _audioSource;
	private BaseUsableDeviceClient _usable;
	private TimeManager _timeManager;

	// called when the object is created.
	void Awake () {
		_light = GetComponentInChildren<Light>();
		_audioSource = GetComponent<AudioSource>();
		_usable = GetComponent<BaseUsableDeviceClient>();
		_timeManager = TimeManager.Instance;
	}
	
	public void OnNetInstantiate() {
		// Each spawn starts unlit and silent. A later RPCSync call sets the lit state.
		RPCSync(false);
	}


	// called once per frame
	void Update () {
		// By day the torch stays dark and silent even while IsLit, which matches the server
		// switching it off at daytime.
		if (!IsLit || _timeManager.GetIsDay()) {
			_audioSource.Stop();
			
			_light.intensity = 0;
			return;
		}

		float time = Time.time;
		float intensity = Mathf.PerlinNoise(time, time/2f);

		//super hacky, just emit a few of sparks when it hits some magic number, looks ok.
		//comparing floats :/
		if (Mathf.Abs(intensity - 0.825f) < 0.001f) {
			Sparks.Emit(50);
		}

		if (!_audioSource.isPlaying) {
			_audioSource.Play();
		}

		// PerlinNoise gives roughly 0 to 1, so the light flickers between half and all of
		// LightIntensity. With 1.3 that is about 0.65 to 1.3.
		_light.intensity = LightIntensity/2f + intensity * LightIntensity/2f;
	}

	[uLink.RPC]
	void RPCSync(bool sync) {
		IsLit = sync;
		
		if (IsLit) {
			Sparks.Emit(50);
		}
		// The prompt offers the opposite of the current state.
		_usable.DisplayData.InteractionVerb = IsLit ? EInteractionVerb.Extinguish : EInteractionVerb.Light;
		
		//back off and handle this in update on next frame.	
		_light.intensity = 0;
		Flames.SetEmissionRate(IsLit ? FlameEmissionRate : 0);
		_audioSource.Stop();
	}
}
