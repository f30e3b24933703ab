/*
 * Plays a list of clips on one pooled, non-spatial AudioSource, with a random pause between clips,
 * driven by a weight and by Think calls from a manager. Chainable setters configure it. Think
 * takes a pooled source while the weight is positive and returns it when the weight drops to zero
 * or CleanUp runs. A two-state machine notices when a clip ends, picks a pause from the range,
 * then starts the next clip at random or in list order.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;

public class SimpleAmbientSource : IAmbientSource
{
    private AudioMixerGroup _group;
    private AudioSource _source;
    private List<AudioClip> _clips;
    private float _weight;
    private EAmbientBlendType _type;
    private Vector2 _pauseTimeRange;
    private float _currentPauseTime;
    private float _lastEnded;

    private State _state;
    private int _clipIndex;
    private bool _shuffle = true;

    enum State
    {
        Playing,
        Paused
    }

    public SimpleAmbientSource(EAmbientBlendType type, float weight, AudioMixerGroup group = null)
    {
        _clips = new List<AudioClip>();
        _weight = weight;
        _type = type;
        // A null group falls back to the manager's DefaultMixerGroup.
        _group = group ?? Singleton<Non3DSoundManager>.Instance.DefaultMixerGroup;
        _clipIndex = 0;
    }

    private void SetupAudio()
    {
        // Runs on every Think, so this return keeps one pooled source per instance.
        if (_source != null)
        {
            return;
        }

        _source = Singleton<GameObjectPool>.Instance.GetPooledObject(EPooledObjectType.PooledAudioSource).GetComponent<AudioSource>();
        _source.transform.SetParent(Singleton<Non3DSoundManager>.Instance.transform);
        _source.priority = 100;
        _source.gameObject.SetActive(true);
        _source.outputAudioMixerGroup = _group;
        _source.enabled = true;
        _source.dopplerLevel = 0f;
        _source.volume = _weight;
        _source.spatialBlend = 0f;
        // Turns off the pooled source's own timed return, so it stays held until ReleaseAudio.
        _source.GetComponent<PooledAudioSource>().DestroyAfterTime = false;
    }

    private void ReleaseAudio()
    {
        // Repeat calls of ReleaseAudio, and so of CleanUp, do nothing.
        if (_source == null)
        {
            return;
        }

        Singleton<GameObjectPool>.Instance.ReturnObject(_source.gameObject, EPooledObjectType.PooledAudioSource);
        _source = null;
    }

    public SimpleAmbientSource SetPauseTimeRange(Vector2 time)
    {
        _pauseTimeRange = time;
        return this;
    }

    public SimpleAmbientSource SetShuffle(bool shuffle)
    {
        _shuffle = shuffle;
        return this;
    }

    public SimpleAmbientSource ShuffleClips()
    {
        _clips = _clips.Randomize().ToList();
        return this;
    }

    public SimpleAmbientSource AddClip(AudioClip clip)
    {
        _clips.Add(clip);
        return this;
    }

    public SimpleAmbientSource AddClips(IEnumerable<AudioClip> clips)
    {
        _clips.AddRange(clips);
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

    public void SetVolume(float volume)
    {
        if (_source == null)
        {
            return;
        }

        _source.volume = volume;
    }

    public EAmbientBlendType GetBlendType()
    {
        return _type;
    }

    public void Think(float deltaTime)
    {
        if (_clips.Count == 0)
        {
            return;
        }

        // A zero or negative weight gives the source back to the pool; a later positive weight
        // takes a fresh one.
        if (_weight <= 0)
        {
            ReleaseAudio();
            return;
        }

        SetupAudio();

        if (_type == EAmbientBlendType.Greedy || _type == EAmbientBlendType.Overlay)
        {
            // For both blend types the volume is set straight from the weight on each tick.
            SetVolume(GetWeight());
        }

        if (_source.isPlaying)
        {
            _state = State.Playing;
            return;
        }

        //must be paused
        if (_state == State.Playing)
        {
            _state = State.Paused;
            _lastEnded = Time.time;
            // Random.Range with floats can return either end; for example, a range of (30, 60)
            // gives a pause from 30 to 60 s.
            _currentPauseTime = Random.Range(_pauseTimeRange.x, _pauseTimeRange.y);
        }

        if (_lastEnded + _currentPauseTime <= Time.time)
        {
            //play time
            if (_clips.Count == 1)
            {
                // A single clip loops, so isPlaying stays true and no later pause happens.
                _source.loop = true;
            }

            if (_shuffle)
            {
                // Random picks can repeat the previous clip.
                _source.clip = _clips.Random();
            }
            else
            {
                // The index advances before use and starts at 0, so with three clips the order is
                // 1, 2, 0, 1, and so on.
                _clipIndex++;
                if (_clipIndex > _clips.Count - 1)
                {
                    _clipIndex = 0;
                }
                _source.clip = _clips[_clipIndex];
            }

            // _state stays Paused until the next Think sees isPlaying.
            _source.Play();
        }
    }

    public void CleanUp()
    {
        ReleaseAudio();
    }

    public override string ToString()
    {
        if (_source == null)
        {
            return "Null";
        }

        if (_source.isPlaying)
        {
            return _source.clip.name;
        }

        // Negative while waiting: a clip that ended at 10 with a 5 s pause shows "Paused: -3" at
        // time 12.
        return "Paused: " + (Time.time - (_lastEnded + _currentPauseTime));
    }
}
