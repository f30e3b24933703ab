/*
 * Holds the player's mist, rain, snow and sandstorm particle systems and starts all four at zero
 * emission in Awake. It also plays a random outdoor rain clip whose volume tracks the rain
 * emission rate.
 */
using UnityEngine;

public class PlayerWeatherEffectManager : MonoBehaviour
{
	public ParticleSystem MistParticleInstance;

	public AudioSource RainAudioSource;

	public ParticleSystem RainParticleInstance;

	public ParticleSystem SandstormParticleInstance;

	public ParticleSystem SnowParticleInstance;

	private void Awake()
	{
		MistParticleInstance.SetEmissionRate(0f);
		RainParticleInstance.SetEmissionRate(0f);
		SnowParticleInstance.SetEmissionRate(0f);
		SandstormParticleInstance.SetEmissionRate(0f);
	}

	public void Start()
	{
		RainAudioSource.clip = Singleton<AudioClipManager>.Instance.GetRandomClipFromGroup(ESoundGroupType.RainOutdoors);
		RainAudioSource.Play();
	}

	public void Update()
	{
		// The volume stays zero up to rate 1, rises linearly, and caps at 0.3. For example, rate
		// 101 gives 100/500 = 0.2, and rate 151 or more gives 0.3.
		RainAudioSource.volume = Mathf.Clamp((RainParticleInstance.GetEmissionRate() - 1f) / 500f, 0f, 0.3f);
	}
}
