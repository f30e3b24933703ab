/*
 * Drives the client-side visuals of an explosive. The SyncArmed RPC switches between the standby
 * and armed buttons, starts a local explosion time and closes any open interaction. While armed,
 * Update beeps and blinks the light. Each flash lasts 0.1 s, and each dark gap is a tenth of the
 * remaining time, so the blinking speeds up toward the explosion.
 */
using uLink;
using UnityEngine;

public class ExplosiveDynamicClient : HurtMonoBehavior
{

	private AudioClip _clip;
	private float _explodeTime;
	/// <summary>
	/// Should be true when server is armed, or if bomb, if the client has started the countdown.
	/// </summary>
	public bool IsArmed;
	private bool _lightOn;
	private float _nextLightChange;
	public OnOffButton ArmedButton;
	public AudioSource BeepAudioSource;
	public AudioSource FizzSource;
	public Light Light;
	public OnOffButton StandbyButton;
	public float TimeTilExplosion = 30f;

	private BaseUsableDeviceClient _usable;

	private void Awake() {
		_usable = GetComponent<BaseUsableDeviceClient>();
	}
	private void OnNetInstantiate()
	{
		enabled = true;
		if (BeepAudioSource)
		{
			_clip = BeepAudioSource.clip;
		}
		if (StandbyButton)
		{
			StandbyButton.SetPowered(true);
		}
		if (ArmedButton)
		{
			ArmedButton.SetPowered(false);
		}
		if (Light)
		{
			Light.enabled = false;
		}
		// IsArmed is still false here, so this only sets the interaction verb to Arm.
		SyncArmed(false);
		if (FizzSource && !FizzSource.isPlaying)
		{
			FizzSource.Play();
		}
	}
	
	private void Update()
	{
		if (!IsArmed)
		{
			return;
		}
		float realtimeSinceStartup = Time.time;
		if (_nextLightChange < realtimeSinceStartup)
		{
			if (_lightOn)
			{
				_lightOn = false;
				// For example, 20 s left gives a 2 s dark gap, and 1 s left gives a 0.1 s gap.
				_nextLightChange = realtimeSinceStartup + (_explodeTime - realtimeSinceStartup) / 10f;
			}
			else
			{
				if (BeepAudioSource)
				{
					BeepAudioSource.PlayOneShot(_clip);
				}
				_lightOn = true;
				_nextLightChange = realtimeSinceStartup + 0.1f;
			}
			if (Light)
			{
				Light.enabled = _lightOn;
			}
			if (ArmedButton)
			{
				// The armed button's brightness follows the light: 100 while lit and 2 while dark.
				ArmedButton.Luminance = _lightOn ? 100 : 2;
				ArmedButton.SetPowered(true);
			}
		}
	}
	
	[RPC]
	private void BeginAction(bool isArmed, NetworkMessageInfo info) {
		
	}

	[RPC]
	private void SyncArmed(bool isArmed)
	{
		if (isArmed && !IsArmed)
		{
			if (StandbyButton && ArmedButton)
			{
				StandbyButton.SetPowered(false);
				ArmedButton.SetPowered(true);
			}
			// The explosion time is measured from when this client receives the arming, using its
			// own TimeTilExplosion.
			_explodeTime = Time.time + TimeTilExplosion;
			if (_usable) {
				_usable.ClientCloseInteraction();
			}
		}
		if (!isArmed && IsArmed && StandbyButton && ArmedButton)
		{
			StandbyButton.SetPowered(true);
			ArmedButton.SetPowered(false);
		}
		IsArmed = isArmed;
		if (_usable != null) {
			_usable.DisplayData.InteractionVerb = IsArmed ? EInteractionVerb.Diffuse : EInteractionVerb.Arm;
		}
	}
	
	private void OnDisable()
	{
		if (FizzSource)
		{
			// Stops the fizz sound when the component is disabled.
			FizzSource.Stop();
		}
	}
}
