/*
 * Scales each child particle system's emission by how much of the local biome mix belongs to
 * Biomes and, optionally, by a time-of-day curve. Awake records each system's authored rate and
 * starts it at zero. SlowUpdate then recomputes the rates from BiomeManager data at the ancestor
 * BiomeObject's x/z position, or switches all emission off while EffectManagerPlayerOwner reports
 * being inside.
 */
using System.Collections.Generic;
using Assets.Scripts.Core;
using UnityEngine;

public class BiomeDrivenParticleEffect : SlowUpdater
{
    public List<EBiomePreset> Biomes;

    private IBiomeAffectedObject _object;
    public BiomeCellData BiomeCellData;

    public AnimationCurve TimeCurve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1));
    public bool ApplyTimeBias = true;

    private BiomeManager _biomeManager;
    private ParticleSystem[] _particleSystems;
    private float[] _particleSystemInitialEmissionRates;

    private void Awake()
    {
        _object = transform.GetComponentByInterfaceInAncestors<BiomeObject>();
        _particleSystems = GetComponentsInChildren<ParticleSystem>();
        _particleSystemInitialEmissionRates = new float[_particleSystems.Length];

        _biomeManager = BiomeManager.SceneInstance;

        BiomeCellData = new BiomeCellData();

        for (int i = 0; i < _particleSystems.Length; i++)
        {
            _particleSystemInitialEmissionRates[i] = _particleSystems[i].GetEmissionRate();
            _particleSystems[i].SetEmissionRate(0.0f);
        }
    }

    public override float SlowUpdate(float tickSizes)
    {
        if (EffectManagerPlayerOwner.IsInside())
        {
            for (int i = 0; i < _particleSystems.Length; i++)
            {
                _particleSystems[i].EnableEmission(false);
                _particleSystems[i].SetEmissionRate(0f);
            }
            // Returns 3 here and 5 after a normal update, passed back to the SlowUpdater base.
            return 3f;
        }

        _biomeManager.FillGenerateBiomeData(_object.GetPosition().xz(), BiomeCellData);

        if (BiomeCellData.IsEmpty)
        {
            // An empty sample falls back to the default biome at full weight.
            BiomeCellData.Biome[0] = (byte)BiomeManager.DefaultBiome;
            BiomeCellData.Weights[0] = 255;
        }

        float effect = 0.0f;
        float time = 1.0f;
        if(ApplyTimeBias)
        {
            float dayTime = TimeManager.Instance.GetBiasedTime() / 24f;
            // The biased time is divided by 24 before evaluating TimeCurve; the default curve is
            // flat at 1.
            time = TimeCurve.Evaluate(dayTime);
        }

        for (int i = 0; i < BiomeCellData.Biome.Length; i++)
        {
            if (Biomes.Contains((EBiomePreset)BiomeCellData.Biome[i]))
            {
                // Weights are bytes, so 255 means full; e.g. a listed biome at 128 gives an effect
                // of 0.502, and an authored rate of 20 becomes about 10 at time factor 1.
                effect += BiomeCellData.Weights[i] / 255f;
            }
        }

        for (int i = 0; i < _particleSystems.Length; i++)
        {
            float effectiveRate = effect * time * _particleSystemInitialEmissionRates[i];
            _particleSystems[i].EnableEmission(!Mathf.Approximately(effectiveRate, 0f));
            _particleSystems[i].SetEmissionRate(effectiveRate);
        }

        return 5f;
    }
}
