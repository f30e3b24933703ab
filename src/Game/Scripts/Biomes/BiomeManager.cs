/*
 * Finds the biomes covering a world position and drives their entity effects. Awake caches the
 * byte table from CachedData, builds the grid manager and reads the TimeManager instance.
 * FillGenerateBiomeData copies the four biome/weight pairs of the grid cell at a position into a
 * BiomeCellData, or forces OverridePreset when one is set. UpdateEffectsOnEntity fills a shared
 * cell buffer and falls back to DefaultBiome when it is empty. It then applies each listed biome's
 * configured effect sets at that biome's weight and the current day fraction, and applies weight 0
 * to every other biome.
 */
using System;
using uLink;
using UnityEngine;

public class BiomeManager : HurtMonoBehavior
{
    private byte[] _biomeCellCache;
    public TextAsset CachedData;
    public GridManagerInt GridManager;

    private BiomeCellData _tempCellData;
    private bool[] _biomeTypeFillCache;
    private TimeManager _timeManager;
    public EBiomePreset OverridePreset;
    private static BiomeManager _instance;

    private void Awake()
    {
        _instance = this;
        InitialiseGridManager();
        _tempCellData = new BiomeCellData();
        if (CachedData != null)
        {
            _biomeCellCache = CachedData.bytes;
        }
        // One flag per EBiomePreset value, indexed by the value cast to int.
        _biomeTypeFillCache = new bool[Enum.GetValues(typeof(EBiomePreset)).Length];
        _timeManager = TimeManager.Instance;
    }

    private void InitialiseGridManager()
    {
        GridManager = new GridManagerInt(40f, 0, 5120);
    }

    public static EBiomePreset DefaultBiome = EBiomePreset.Arctic;

    public static BiomeManager SceneInstance
    {
        get
        {
            // Unity's overloaded check also treats a destroyed instance as missing, so the scene
            // is searched again.
            if (!_instance)
            {
                _instance = (BiomeManager)FindObjectOfType(typeof(BiomeManager));
            }
            return _instance;
        }
    }
    
    public void UpdateEffectsOnEntity(IBiomeAffectedObject biomeObject)
    {
        // Equals(null) also rejects objects that report themselves as null even though the
        // reference is set.
        if (biomeObject == null || biomeObject.Equals(null))
        {
            return;
        }
        if (!biomeObject.GetGameObject())
        {
            return;
        }
        var time = _timeManager.GetCurrentGameTime().DayPercentage;
        try
        {
            FillGenerateBiomeData(biomeObject.GetPosition().xz(), _tempCellData);
        }
        catch (Exception)
        {
            return;
        }
        if (_tempCellData.IsEmpty)
        {
            // Full weight 255 maps to 1.0 after the division below.
            _tempCellData.Biome[0] = (byte)DefaultBiome;
            _tempCellData.Weights[0] = 255;
        }
        for (int j = 0; j < _biomeTypeFillCache.Length; j++)
        {
            _biomeTypeFillCache[j] = false;
        }
        for (int i = 0; i < _tempCellData.Biome.Length; i++)
        {
            var weight = _tempCellData.Weights[i]/255f;
            var biomeType = (EBiomePreset)_tempCellData.Biome[i];
            if (weight > 0 && biomeType != EBiomePreset.None)
            {
                Apply(biomeObject, biomeType, weight, time);
                if (_biomeTypeFillCache[(int)biomeType])
                {
                    // A duplicate is logged but still applied a second time.
                    Debug.LogError("This should never happen!");
                }
                _biomeTypeFillCache[(int)biomeType] = true;
            }
        }
        for (int i = 0; i < _biomeTypeFillCache.Length; i++)
        {
            var biomeType = (EBiomePreset)i;
            if (!_biomeTypeFillCache[i] && biomeType != EBiomePreset.None)
            {
                // Biomes absent from the cell get weight 0, which makes EntityEffectSet.Apply
                // remove their effects.
                Apply(biomeObject, biomeType, 0, time);
            }
        }
    }

    private bool Apply(IBiomeAffectedObject biomeObject, EBiomePreset biomeType, float weight, float time)
    {
        var config = BiomeConfigurationBuilder.GetConfiguration(biomeType);
        if (config == null)
        {
            return false;
        }
        var sets = config.EntityEffectSets;
        var stats = biomeObject.GetEntityStats();
        for (int j=0; j<sets.Count; j++)
        {
            var set = sets[j];
            set.Apply(stats, weight, time);
        }
        return true;
    }

    public void FillGenerateBiomeData(Vector2 position, BiomeCellData data)
    {
        if (OverridePreset != EBiomePreset.None)
        {
            data.Weights[0] = 255;
            data.Biome[0] = (byte)OverridePreset;
            for (int i = 1; i < BiomeCellData.Length; i++)
            {
                data.Biome[i] = 0;
                data.Weights[i] = 0;
            }
            return;
        }
        byte indexFromCachePos;
        int indexInCache = GridManager.GetCell(new Vector3(position.x, 0f, position.y));
        // Each cell takes 8 bytes, holding four (biome, weight) pairs; e.g. cell 3 reads biome i
        // from byte 24+2i and its weight from byte 25+2i.
        int indexMin = indexInCache * 8;
        if (_biomeCellCache == null || _biomeCellCache.Length == 0)
        {
            // Without cache data, data is returned unchanged.
            return;
        }
        if (indexMin + 8 > _biomeCellCache.Length)
        {
            // The read still runs after this log; an out-of-range access is caught below, leaving
            // data with whatever slots were filled before it.
            Debug.LogError(string.Format("Attempted to populate biome cell at {0} but it is not in the buffer. Attempted to acces at {1} / {2}", position, _biomeCellCache.Length, indexMin + 8));
        }
        try
        {
            for (int i2 = 0; i2 < BiomeCellData.Length; i2++)
            {
                indexFromCachePos = _biomeCellCache[indexMin + i2 * 2];
                data.Biome[i2] = indexFromCachePos;
                indexFromCachePos = _biomeCellCache[indexMin + i2 * 2 + 1];
                data.Weights[i2] = indexFromCachePos;
            }
        }
        catch (Exception)
        {
        }
    }
}
