/*
 * Blends biome ambience around the focused player. Each frame it samples up to four biomes with
 * byte weights at the player's xz position. It creates one BiomeAmbientSource per biome the first
 * time that biome is seen and registers it with Non3DSoundManager. It then sets the weights of the
 * sources sampled this frame and zeroes the rest. The player is resolved when the game reaches
 * ClientReady, and every other state change silences all sources. A coroutine loads the audio data
 * of every biome's clips, one clip per frame.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;

public class BiomeAmbientSoundController : Singleton<BiomeAmbientSoundController>
{
    private IBiomeAffectedObject _focusedPlayer;
    private EffectManagerPlayerOwner _effectManager;

    public AudioMixerGroup MixerGroup;

    /// <summary>
    /// _biomeSourceMapping and _allSources hold the same sources: the map finds a biome's source,
    /// and the list is iterated when resetting weights.
    /// </summary>
    private Dictionary<EBiomePreset, IAmbientSource> _biomeSourceMapping;
    private HashSet<IAmbientSource> _clearCache;
    /// <summary>
    /// Sources given a weight in the current frame, rebuilt on every Update.
    /// </summary>
    private List<IAmbientSource> _allSources;

    /// <summary>
    /// One buffer reused on every frame for the biome sample.
    /// </summary>
    private BiomeCellData _data;

    public override void Awake()
    {
        base.Awake();
        Singleton<GameManager>.Instance.OnGameStateChange += OnGameStateChange;
        _allSources = new List<IAmbientSource>();
        _biomeSourceMapping = new Dictionary<EBiomePreset, IAmbientSource>(new EBiomePresetComparer());
        _clearCache = new HashSet<IAmbientSource>();
        _data = new BiomeCellData();

        this.StartCoroutine(PreloadClipsAsync());
    }

    private IEnumerator PreloadClipsAsync()
    {
        Dictionary<EBiomePreset, BiomeConfiguration> allConfigs = BiomeConfigurationBuilder.GetAllConfigurations();
        foreach (var kvp in allConfigs)
        {
            BiomeConfiguration config = kvp.Value;
            for (int i = 0; i < config.DaytimeAmbientClips.Count; i++)
            {
                config.DaytimeAmbientClips[i].LoadAudioData();
                // Yielding after each clip spreads the loading over frames instead of stalling
                // one.
                yield return null;
            }

            for (int i = 0; i < config.NighttimeAmbientClips.Count; i++)
            {
                config.NighttimeAmbientClips[i].LoadAudioData();
                yield return null;
            }
        }
    }

    private void OnGameStateChange(EGameState oldState, EGameState newState)
    {
        // Each failure logs and returns, so the fields set before the failing step keep their new
        // values.
        if (newState == EGameState.ClientReady)
        {
            GameObject player = Singleton<GameManager>.Instance.FocusedPlayer;
            if (player == null)
            {
                Debug.LogError("Failed to get focused player!");
                return;
            }

            _focusedPlayer = player.GetComponentByInterface<IBiomeAffectedObject>();
            if (_focusedPlayer == null)
            {
                Debug.LogError("Failed to get BiomeObject on focused player!");
                return;
            }

            _effectManager = player.GetComponent<EffectManagerPlayerOwner>();
            if (_effectManager == null)
            {
                Debug.LogError("Failed to get EffectManagerPlayerOwner on focused player!");
                return;
            }
        }
        else
        {
            StopAll();
        }
    }

    private void Update()
    {
        // Equals(null) also catches a Unity object that has been destroyed behind the interface
        // reference, which a plain == null on the interface would miss.
        if (_focusedPlayer == null || _focusedPlayer.Equals(null))
        {
            StopAll();
            return;
        }

        BiomeManager.SceneInstance.FillGenerateBiomeData(_focusedPlayer.GetPosition().xz(), _data);

        if (_data.IsEmpty)
        {
            StopAll();
            return;
        }

        _clearCache.Clear();

        // The sample holds four biome slots. Slots set to None are skipped.
        for (int i = 0; i < 4; i++)
        {
            EBiomePreset biome = (EBiomePreset) _data.Biome[i];

            if (biome == EBiomePreset.None)
                continue;

            if (!_biomeSourceMapping.TryGetValue(biome, out IAmbientSource ambientSource))
            {
                // Create ambient source for the given biome.
                BiomeConfiguration biomeConfig = BiomeConfigurationBuilder.GetConfiguration(biome);
                // A new source starts at weight 0, and the weight is set below in the same pass.
                BiomeAmbientSource source = new BiomeAmbientSource(EAmbientBlendType.Normalize, 0, MixerGroup)
                    .AddDayClips(biomeConfig.DaytimeAmbientClips)
                    .AddNightClips(biomeConfig.NighttimeAmbientClips)
                    .SetType(biome);

                _biomeSourceMapping.Add(biome, source);
                _allSources.Add(source);
                Singleton<Non3DSoundManager>.Instance.AddAmbientSource(source);
                ambientSource = source;
            }

            // Take into account weight of the current biome based on position
            float weight = _data.Weights[i] / 255f;
            ambientSource.SetWeight(weight);
            _clearCache.Add(ambientSource);
        }

        // Default the source back to a weight of 0 if it wasn't hit
        for (int i = _allSources.Count - 1; i >= 0; i--)
        {
            IAmbientSource source = _allSources[i];

            if (!_clearCache.Contains(source))
            {
                source.SetWeight(0);
            }
        }
    }

    
    /// <summary>
    /// Leaves the sources registered and only zeroes their weights.
    /// </summary>
    private void StopAll()
    {
        for (int i = 0; i < _allSources.Count; i++)
        {
            _allSources[i].SetWeight(0);
        }
    }
}
