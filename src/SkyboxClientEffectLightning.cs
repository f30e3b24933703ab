/*
 * Randomly fires lightning flashes toward the player, with both chance and brightness scaled by
 * the player's weather weight. Tick rolls once per call and may start a Strike coroutine. Strike
 * flashes the Light on this object, plays a pooled lightning clip and this object's AudioSource
 * delayed by distance, then fades the light out.
 */
using System.Collections;
using UnityEngine;

public class SkyboxClientEffectLightning : SkyboxClientEffectSimple
{
    public float TargetFrequency = 0.01f;
    public float Intensity = 1f;

    private Light _light;
    private float _weightedIntensity;
    private float _frequency;

    public override void Tick(float deltaTime)
    {
        if (WeatherEffector.Player == null)
            return;

        var weightedChance = GetPlayerWeight();
        _frequency = TargetFrequency * weightedChance;
        _weightedIntensity = Intensity * weightedChance;


        var playerPos = WeatherEffector.Player.transform.position;

        transform.LookAt(playerPos);
        var rand = Random.value;

        // With TargetFrequency 0.01 and weight 0.5, each tick has a 0.005 chance; several strikes
        // can run at once as separate coroutines.
        if (rand < _frequency)
        {
            StartCoroutine(Strike());
        }
    }

    private IEnumerator Strike()
    {
        if (WeatherEffector.Player == null)
            yield break;

        var playerPos = WeatherEffector.Player.transform.position;
        var dist = Vector3.Distance(playerPos, transform.position);


        //play thunder delayed by distance to the strike

        GetComponent<AudioSource>().PlayDelayed(dist / 300f);
        _light.enabled = true;
        _light.intensity = _weightedIntensity;
    
        Singleton<AudioClipManager>.Instance.PlayClipFromPool(Singleton<AudioClipManager>.Instance.GetRandomClipFromGroup(ESoundGroupType.Lightning), transform.position, 1);

        while (_light.intensity > 0)
        {
            // The light drops by a tenth of the full Intensity each frame, so a strike at full
            // weight fades in about ten frames.
            _light.intensity -= Intensity / 10f;
            yield return null;
        }
    }

    private void ThunderClap()
    {
  
    }

    protected override void Initialise()
    {
        _light = GetComponent<Light>();
        _light.intensity = Intensity;
        _light.enabled = false;

        _frequency = 0;
    }

    public override void Teardown()
    {
        Destroy(_light);
    }
}
