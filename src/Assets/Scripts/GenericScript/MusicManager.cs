/*
 * Plays the music track list as a 2D Overlay ambient source that fades in only while the game
 * state is ClientReady. Awake builds the source, registers it with Non3DSoundManager and
 * subscribes to state changes. The handler sets a target weight, and Update moves the live weight
 * toward it. OnDestroy unregisters both when their singletons still exist.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class MusicManager : Singleton<MusicManager>
{
    public Vector2 PauseTime;
    public AudioMixerGroup MixerGroup;
    public List<string> MusicTracks;

    private SimpleAmbientSource _source;
    private float _currentWeight;
    private float _targetWeight;

    public override void Awake()
    {
        base.Awake();

        _source = new SimpleAmbientSource(EAmbientBlendType.Overlay, 0f, MixerGroup).SetPauseTimeRange(PauseTime);
        for (var i = 0; i < MusicTracks.Count; i++)
        {
            _source.AddClip(Singleton<AudioClipResourceLoader>.Instance.GetClip(MusicTracks[i]));
        }
        // Shuffles once and then turns off random per-play picks, so the tracks cycle in one fixed
        // random order.
        _source.ShuffleClips();
        _source.SetShuffle(false);
        Singleton<Non3DSoundManager>.Instance.AddAmbientSource(_source);

        Singleton<GameManager>.Instance.OnGameStateChange += OnGameStateChange;
    }

    private void OnGameStateChange(EGameState oldState, EGameState newState)
    {
        _targetWeight = (newState == EGameState.ClientReady) ? 1 : 0;
    }


    public void Update()
    {
        // Moves at one unit per second, so a full fade between 0 and 1 takes one second, and the
        // source is released while the weight sits at 0.
        _currentWeight = Mathf.MoveTowards(_currentWeight, _targetWeight, Time.deltaTime);
        _source.SetWeight(_currentWeight);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        if (Singleton<Non3DSoundManager>.HasInstance())
        {
            Singleton<Non3DSoundManager>.Instance.RemoveAmbientSource(_source);
            _source.CleanUp();
            _source = null;
        }

        if (Singleton<GameManager>.HasInstance())
        {
            Singleton<GameManager>.Instance.OnGameStateChange -= OnGameStateChange;
        }
    }
}
