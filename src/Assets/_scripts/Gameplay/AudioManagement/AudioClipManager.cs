/*
 * Turns configured clip arrays into lookup tables and plays randomly chosen clips through pooled
 * audio sources. Awake fills per-material tables for footsteps, impact, mined-impact and destroy
 * sounds, and a map of named sound groups. The material getters fall back to other tables when an
 * entry is null or empty. The PlayClipFromPool methods take a pooled object, set it up as a 3D
 * one-shot, and tell its PooledAudioSource when to release it. They do nothing on a server.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Serialization;

/// <summary>
/// Clip sets for one material. When Copy is set, Awake replaces all three of this material's tables
/// with the ones built for CopyFromMaterial.
/// </summary>
[Serializable]
public class MaterialSoundConfig
{
    public EMaterialType Material;
    public AudioClip[] ImpactSounds;
    public AudioClip[] ImpactSoundMined;
    public AudioClip[] DestroySounds;
    public bool Copy;
    public EMaterialType CopyFromMaterial;
}

/// <summary>
/// A named pool of clips, looked up through SoundGroupMap by SoundType.
/// </summary>
[Serializable]
public class SoundGroupConfig
{
    public ESoundGroupType SoundType;
    public AudioClip[] Sounds;
    public float VolumeMultiplier = 1f;
}

public class AudioClipManager : Singleton<AudioClipManager>
{
    /// <summary>
    /// Built in Awake and null before it. If two SoundGroups share a SoundType, the later entry
    /// replaces the earlier one.
    /// </summary>
    public Dictionary<ESoundGroupType, SoundGroupConfig> SoundGroupMap;
    public SoundGroupConfig[] SoundGroups;

    public AudioMixerGroup DefaultMixerGroup;

    /// <summary>
    /// Indexed by (int)EMaterialType. Only Grass, Wood, Snow and Rock are filled, so every other
    /// slot stays null.
    /// </summary>
    public AudioClip[][] FootstepSounds;
    public AudioClip[] GrassFootsteps;
    public AudioClip[] RockFootsteps;
    public AudioClip[] SnowFootsteps;
    public AudioClip[] WoodFootsteps;
    public MaterialSoundConfig[] MaterialSounds;
    [FormerlySerializedAs("WoodMeleHit")]
    public AudioClip[] WoodMeleeHit;
    [FormerlySerializedAs("RockMeleHit")]
    public AudioClip[] RockMeleeHit;
    public AudioClip[] AutoBulletHitClips;
    public AudioClip[] BuildPlacementClips;
    public AudioClip[] UIClickClips;

    /// <summary>
    /// The same material indexing as FootstepSounds, for impact, mined-impact and destroy clips.
    /// </summary>
    private AudioClip[][] _materialSoundConfig;
    private AudioClip[][] _materialSoundConfigMined;
    private AudioClip[][] _materialSoundConfigDestroy;

    public override void Awake()
    {
        base.Awake();

        FootstepSounds = new AudioClip[Enum.GetValues(typeof(EMaterialType)).Length][];
        FootstepSounds[(int) EMaterialType.Grass] = GrassFootsteps;
        FootstepSounds[(int) EMaterialType.Wood] = WoodFootsteps;
        FootstepSounds[(int) EMaterialType.Snow] = SnowFootsteps;
        FootstepSounds[(int) EMaterialType.Rock] = RockFootsteps;

        _materialSoundConfig = new AudioClip[Enum.GetValues(typeof(EMaterialType)).Length][];
        _materialSoundConfigMined = new AudioClip[Enum.GetValues(typeof(EMaterialType)).Length][];
        _materialSoundConfigDestroy = new AudioClip[Enum.GetValues(typeof(EMaterialType)).Length][];

        // The ?? only catches a null mined array. An empty one is caught later, by the length
        // checks in the getters.
        foreach (MaterialSoundConfig config in MaterialSounds)
        {
            _materialSoundConfig[(int) config.Material] = config.ImpactSounds;
            _materialSoundConfigMined[(int)config.Material] = config.ImpactSoundMined ?? config.ImpactSounds;
            _materialSoundConfigDestroy[(int)config.Material] = config.DestroySounds;
        }
        // This runs as a second pass, so a copy finds its source material filled wherever that
        // entry sits in the array. Chains still depend on order: if A copies B and B copies C, A
        // gets C's clips only if B's entry comes before A's.
        foreach (MaterialSoundConfig copyConfig in MaterialSounds)
        {
            if (copyConfig.Copy)
            {
                _materialSoundConfig[(int)copyConfig.Material] = _materialSoundConfig[(int)copyConfig.CopyFromMaterial];
                _materialSoundConfigMined[(int)copyConfig.Material] = _materialSoundConfigMined[(int)copyConfig.CopyFromMaterial];
                _materialSoundConfigDestroy[(int)copyConfig.Material] = _materialSoundConfigDestroy[(int)copyConfig.CopyFromMaterial];
            }
        }

        SoundGroupMap = new Dictionary<ESoundGroupType, SoundGroupConfig>(new ESoundGroupTypeComparer());
        foreach (SoundGroupConfig soundGroup in SoundGroups)
        {
            SoundGroupMap[soundGroup.SoundType] = soundGroup;
        }
    }

    public AudioClip GetRandomClipFromGroup(ESoundGroupType group)
    {
        if (!SoundGroupMap.TryGetValue(group, out SoundGroupConfig config))
        {
            Debug.LogWarning("Could not find sound group " + group);
            return null;
        }

        // The int overload of Random.Range excludes its maximum, so the index falls in 0 to
        // Length-1.
        return config.Sounds[UnityEngine.Random.Range(0, config.Sounds.Length)];
    }

    /// <summary>
    /// Returns null for materials without footstep clips.
    /// </summary>
    public AudioClip GetRandomFootstepSound(EMaterialType type)
    {
        AudioClip[] clips = FootstepSounds[(int) type];

        if (clips == null)
        {
            return null;
        }

        return clips[UnityEngine.Random.Range(0, clips.Length)];
    }

    /// <summary>
    /// goodHit chooses the mined table. A null entry falls back to the Grass impact clips. An empty
    /// entry falls back to the plain impact clips of the same material. Example: goodHit with an
    /// empty Rock mined array plays a Rock impact clip.
    /// </summary>
    public AudioClip GetMeleImpactSound(EMaterialType type, bool goodHit = false)
    {
        var materialSoundConfig = goodHit ? _materialSoundConfigMined : _materialSoundConfig;
        AudioClip[] audioClips = materialSoundConfig[(int) type] ?? _materialSoundConfig[(int) EMaterialType.Grass];

        if (audioClips.Length == 0)
        {
            audioClips = _materialSoundConfig[(int) type];
        }

        if (audioClips == null || audioClips.Length == 0)
        {
            return null;
        }

        return audioClips[UnityEngine.Random.Range(0, audioClips.Length)];
    }

    /// <summary>
    /// Same fallback order as GetMeleImpactSound: a null destroy entry uses Grass destroy clips,
    /// and an empty one uses this material's impact clips.
    /// </summary>
    public AudioClip GetDestroySound(EMaterialType type)
    {
        var materialSoundConfig = _materialSoundConfigDestroy;
        AudioClip[] audioClips = materialSoundConfig[(int) type] ?? _materialSoundConfigDestroy[(int) EMaterialType.Grass];

        if (audioClips.Length == 0)
        {
            audioClips = _materialSoundConfig[(int) type];
        }

        if (audioClips == null || audioClips.Length == 0)
        {
            return null;
        }

        return audioClips[UnityEngine.Random.Range(0, audioClips.Length)];
    }

    /// <summary>
    /// Resolves a random clip from the group, then delegates. A missing group only logs a warning.
    /// </summary>
    public void PlayClipFromPool(ESoundGroupType type, Vector3 position, float volumeScale = 1f, AudioMixerGroup group = null)
    {
        AudioClip clip = GetRandomClipFromGroup(type);

        if (clip == null)
        {
            return;
        }

        PlayClipFromPool(clip, position, volumeScale, group);
    }

    /// <summary>
    /// Audio is only played on clients, so a server returns before taking anything from the pool.
    /// </summary>
    public void PlayClipFromPool(AudioClip clip, Vector3 position, float volumeScale = 1f, AudioMixerGroup group = null)
    {
        if (clip == null)
        {
            return;
        }

        if (uLink.Network.isServer)
        {
            return;
        }

        GameObject audioSource = Singleton<GameObjectPool>.Instance.GetPooledObject(EPooledObjectType.PooledAudioSource);
        audioSource.transform.position = position;
        audioSource.SetActive(true);

        AudioSource source = audioSource.GetComponent<AudioSource>();
        source.dopplerLevel = 0.2f;
        // A full spatial blend makes the clip fully 3D at the given position.
        source.spatialBlend = 1f;
        source.priority = 128;
        source.outputAudioMixerGroup = group ?? DefaultMixerGroup;
        source.PlayOneShot(clip, volumeScale);

        PooledAudioSource pooledSource = audioSource.GetComponent<PooledAudioSource>();
        pooledSource.DestroyAfterTime = true;
        // The pooled object is released once the clip has finished plus 0.3 s. Example: a 1.2 s
        // clip started at Time.time 10 is released at 11.5.
        pooledSource.TimeToDestroy = Time.time + clip.length + 0.3f;
    }

    /// <summary>
    /// Identical to PlayClipFromPool apart from priority. In Unity a lower priority number is more
    /// important, so 50 is less likely to be culled when voices run out.
    /// </summary>
    public void PlayClipFromPoolPriority(AudioClip clip, Vector3 position, float volumeScale = 1f, AudioMixerGroup group = null)
    {
        if (clip == null)
        {
            return;
        }

        if (uLink.Network.isServer)
        {
            return;
        }

        GameObject audioSource = Singleton<GameObjectPool>.Instance.GetPooledObject(EPooledObjectType.PooledAudioSource);
        audioSource.transform.position = position;
        audioSource.SetActive(true);

        AudioSource source = audioSource.GetComponent<AudioSource>();
        source.priority = 50; // Everything else is default 128
        source.dopplerLevel = 0.2f;
        source.spatialBlend = 1f;
        source.outputAudioMixerGroup = group ?? DefaultMixerGroup;
        source.PlayOneShot(clip, volumeScale);

        PooledAudioSource pooledSource = audioSource.GetComponent<PooledAudioSource>();
        pooledSource.DestroyAfterTime = true;
        pooledSource.TimeToDestroy = Time.time + clip.length + 0.3f;
    }
}
