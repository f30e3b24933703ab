/*
 * An ambient source that plays random day and night clips on two pooled AudioSources and
 * crossfades them by time of day. Weight turns it on and off: at weight zero Think returns both
 * audio sources to the pool. SetVolume sets a target that the current volume follows at up to one
 * unit per second. The day/night split comes from the biased time divided by 24. Creation is
 * fluent through AddDayClips, AddNightClips and SetType.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class BiomeAmbientSource : IAmbientSource
{
    private AudioSource _daySource;
    private AudioSource _nightSource;
    private AudioMixerGroup _audioMixerGroup;

    private List<AudioClip> _nightClips;
    private List<AudioClip> _dayClips;

    private float _targetVolume;
    /// <summary>
    /// Starts at 0, so a new source fades in from silence.
    /// </summary>
    private float _currentVolume;
    private float _weight;

    private EAmbientBlendType _blendType;
    private EBiomePreset _biomePreset;
    /// <summary>
    /// Width of the day/night overlap, as a fraction of the day.
    /// </summary>
    public float BlendAmount = 0.05f;

    public BiomeAmbientSource(EAmbientBlendType blendType, float weight, AudioMixerGroup group = null)
    {
        _nightClips = new List<AudioClip>();
        _dayClips = new List<AudioClip>();
        _weight = weight;
        _targetVolume = _weight;
        _currentVolume = 0f;
        _blendType = blendType;
        _audioMixerGroup = group ?? Singleton<Non3DSoundManager>.Instance.DefaultMixerGroup;
    }

    public BiomeAmbientSource AddNightClips(List<AudioClip> clip)
    {
        _nightClips.AddRange(clip);
        return this;
    }

    public BiomeAmbientSource AddDayClips(List<AudioClip> clips)
    {
        _dayClips.AddRange(clips);
        return this;
    }

    public float GetWeight()
    {
        return _weight;
    }

    public void SetWeight(float weight)
    {
        _weight = weight;
    }

    /// <summary>
    /// The volume is halved indoors. Example: 0.8 becomes 0.4 inside.
    /// </summary>
    public void SetVolume(float volume)
    {
        _targetVolume = volume * (EffectManagerPlayerOwner.IsInside() ? 0.5f : 1f);
    }

    public EAmbientBlendType GetBlendType()
    {
        return _blendType;
    }

    public void Think(float deltaTime)
    {
        if (Mathf.Approximately(_weight, 0))
        {
            CleanUp();
            return;
        }

        // Maps the time to a 0–1 fraction. Example: 18 / 24 gives 0.75.
        float time = Singleton<TimeManager>.Instance.GetBiasedTime() / 24f;

        // Moves by at most deltaTime, so a fade from 0 to 1 takes one second.
        _currentVolume = Mathf.MoveTowards(_currentVolume, _targetVolume, deltaTime);

        // With BlendAmount 0.05 the day window covers about 0.2 to 0.75.
        if (Mathfx.Between(time, 0.25f - BlendAmount, 0.7f + BlendAmount) && _dayClips.Count > 0)
        { 
            if (_daySource == null)
            {
                _daySource = Singleton<GameObjectPool>.Instance.GetPooledObject(EPooledObjectType.PooledAudioSource).GetComponent<AudioSource>();
                InitialiseAudioSource(_daySource);
            }

            float dayMultiplier = GetDayMultiplier(time);
            // The day volume is reduced by the day multiplier, so it falls off toward the window
            // edges.
            _daySource.volume = _currentVolume - dayMultiplier;
            _daySource.transform.rotation = Quaternion.Euler(Vector3.zero);

            if (!_daySource.isPlaying)
            {
                // Sources don't loop, so a new random clip starts whenever the last one ends.
                _daySource.clip = _dayClips.Random();
                _daySource.Play();
            }
        }
        else if (_daySource != null)
        {
            Singleton<GameObjectPool>.Instance.ReturnObject(_daySource.gameObject, EPooledObjectType.PooledAudioSource);
            _daySource = null;
        }

        // The night window covers about 0 to 0.3 and 0.7 to 1, overlapping the day window at both
        // edges.
        if (Mathfx.Between(time, 0, 0.25f + BlendAmount) || Mathfx.Between(time, 0.75f - BlendAmount, 1))
        {
            if (_nightClips.Count > 0)
            {
                if (_nightSource == null)
                {
                    _nightSource = Singleton<GameObjectPool>.Instance.GetPooledObject(EPooledObjectType.PooledAudioSource).GetComponent<AudioSource>();
                    InitialiseAudioSource(_nightSource);
                }

                float nightMultiplier = 1 - GetDayMultiplier(time);
                _nightSource.volume = _currentVolume - nightMultiplier;
                _nightSource.transform.rotation = Quaternion.Euler(Vector3.zero);

                if (!_nightSource.isPlaying)
                {
                    _nightSource.clip = _nightClips.Random();
                    _nightSource.Play();
                }
                // This return skips the release below, which only runs when no night clip is
                // playing.
                return;
            }
        }

        if (_nightSource != null)
        {
            Singleton<GameObjectPool>.Instance.ReturnObject(_nightSource.gameObject, EPooledObjectType.PooledAudioSource);
            _nightSource = null;
        }
    }

    /// <summary>
    /// Returns 0 from 0.3 to 0.7 and rises linearly to 1 at 0.25 and at 0.75. Example: at t 0.275,
    /// |t−0.5| = 0.225, then 0.225−0.25+0.05 = 0.025, and 0.025/0.05 = 0.5. Day and night each play
    /// at the current volume minus 0.5.
    /// </summary>
    public float GetDayMultiplier(float time)
    {
        float abs = Math.Abs(time - 0.5f);
        abs = Mathf.Clamp01(abs - 0.25f + BlendAmount);
        return Mathf.Clamp01(abs / BlendAmount);
    }

    /// <summary>
    /// Each source sits at the origin of Non3DSoundManager with no doppler and no looping.
    /// </summary>
    private void InitialiseAudioSource(AudioSource source)
    {
        source.gameObject.SetActive(true);
        source.transform.SetParent(Singleton<Non3DSoundManager>.Instance.transform);
        source.transform.localPosition = Vector3.zero;
        source.dopplerLevel = 0;
        source.spatialBlend = 1;
        source.outputAudioMixerGroup = _audioMixerGroup;
        source.loop = false;
    }

    /// <summary>
    /// Does nothing once both sources are null, so calling it on every zero-weight Think has no
    /// further effect.
    /// </summary>
    public void CleanUp()
    {
        if (_daySource != null)
        {
            Singleton<GameObjectPool>.Instance.ReturnObject(_daySource.gameObject, EPooledObjectType.PooledAudioSource);
            _daySource = null;
        }

        if (_nightSource != null)
        {
            Singleton<GameObjectPool>.Instance.ReturnObject(_nightSource.gameObject, EPooledObjectType.PooledAudioSource);
            _nightSource = null;
        }
    }

    public override string ToString()
    {
        return string.Format("Biome Source: {0}", _biomePreset);
    }

    public BiomeAmbientSource SetType(EBiomePreset biomeType)
    {
        _biomePreset = biomeType;
        return this;
    }
}
