using UnityEngine;

/// <summary>
/// Class created to effect clients environmental effects, handling visuals and other client aspects of 
/// weather and effectors
/// </summary>
public class WeatherEffectorClient : WeatherEffector
{
    private ISkyboxClientEffect[] _effects;
    private BiomeConfiguration _config;
    
    /// <summary>
    /// WeatherType must be set before Awake because the config is built from it once here.
    /// </summary>
    private void Awake()
    {
        //gets all client effects in self and children
        _effects = GameObjectExtensions.GetComponentsByInterfaceInChildren<ISkyboxClientEffect>(gameObject);
        //get initial config to pass into environment
        _config = WeatherConfigurationBuilder.GetConfiguration(WeatherType);
    }

    protected override void Init()
    {
        //register with environment manager as exisiting
        Singleton<SkyboxManager>.Instance.RegisterClientWeatherEffector(this);
    }

    public override float SlowUpdate(float tickSizes)
    {
        var newWeight = CurrentLifetimeWeight;
        // The weight is set before Tick, so each effect ticks with the current lifetime weight.
        for (var i = 0; i < _effects.Length; i++)
        {
            //each skybox effect visual (e.g. particle, light, overlay, fog etc)
            _effects[i].SetWeight(newWeight);
            _effects[i].Tick(tickSizes);
        }

        // The returned value rises one step per five effects. For example, 0 effects give 0 and 7
        // effects give ceil(1.4) = 2.
        return Mathf.CeilToInt(_effects.Length/5.0f);
    }

    private void OnDisable()
    {
        //deregister and zero all effects if disabled
        if (Singleton<SkyboxManager>.HasInstance())
            Singleton<SkyboxManager>.Instance.DeregisterClientSkyboxEffector(this);

        // Effects are zeroed before teardown so nothing keeps a non-zero weight once disabled.
        for (var i = 0; i < _effects.Length; i++)
        {
            _effects[i].SetWeight(0f);
            _effects[i].Teardown();
        }
    }

    /// <summary>
    /// RPC method to sync twith server to confirm unity random seed used in effectors which controls random visual element (snow/rain/lightning placement, wind direction etc)
    /// </summary>
    /// <param name="seed"></param>
    /// <param name="spawnTime"></param>
    /// <param name="info"></param>
    [uLink.RPC]
    public void RPCServerSyncClient(int seed, float spawnTime, uLink.NetworkMessageInfo info)
    {
        IsInitialised = true; // prevents creating new effector

        // spawnTime is server time at creation. For example, server time 105 and spawn time 100
        // give TimeAlive 5.
        TimeAlive = (float) uLink.NetworkTime.serverTime - spawnTime; //server syncs with sever time when created to convert sent 0s spawn time into correct time alive for effector management (cull when expired)

        Seed = seed; //syncs seed between server and client for multiplayers
        // Seed first, then Range, then GetNormalizedFlatDir, the same order as the server's Init,
        // so both draw the same duration and wind.
        Random.seed = Seed; //use to sync random num gen for generation of effects biased towards a weight

        TotalDuration = Random.Range(LifeTimeRange.x, LifeTimeRange.y); //how long effectors will exist for before exist and destroying

        LocalWind = GetNormalizedFlatDir(); //ararnge wind for direction calcs (snow/rain buffeting)
        transform.rotation = Quaternion.LookRotation(-LocalWind); // sets direction so form bases from wind direction
    }

    //applys additive/multplicative/override effects to skybox fog + light culminating a final environment if any for sent effector type against total weighting
    public EnvironmentEffectsFrame GetAdditiveAestheticEffector(ref EnvironmentEffectsFrame effector)
    {
        // These three use the same weight. Only the override call passes true.
        return BiomeUtility.GetSkyboxSettingsFromBuffer(_config.EnvironmentEffectorsAdditive, CurrentLifetimeWeight, ref effector);
    }

    public EnvironmentEffectsFrame GetMultiplicativeAestheticEffector(ref EnvironmentEffectsFrame effector)
    {
        return BiomeUtility.GetSkyboxSettingsFromBuffer(_config.EnvironmentEffectorsMultiplicative, CurrentLifetimeWeight, ref effector);
    }

    public EnvironmentEffectsFrame GetOverrideEffector(ref EnvironmentEffectsFrame effector)
    {
        return BiomeUtility.GetSkyboxSettingsFromBuffer(_config.EnvironmentEffectorsOverride, CurrentLifetimeWeight, ref effector, true);
    }
}
