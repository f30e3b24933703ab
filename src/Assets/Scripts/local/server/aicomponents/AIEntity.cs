/*
 * Server-side brain of an AI entity. OnNetInstantiate builds a list of root intentions and an
 * intention-to-action type map. Update then picks the highest-priority intention at each think,
 * switches focus when the winner changes and asks it to think. Thinks are spaced ThinkInterval
 * apart unless the intention asks for every frame. Death stops thinking, and net destruction also
 * returns the intentions to the class instance pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AIEntity : HurtMonoBehavior
{
    public float ThinkInterval = 0.5f;

    private Dictionary<Type, Type> _mappings;
    private List<IAIRootIntention> _rootIntentions;
    private IAIRootIntention _currentIntention;
    private float _nextThink;
    private float _lastThink;

    public bool IsThinking { get; set; }

    public ITrackedObject TrackedObject { get; private set; }

    public AIICommunicator Communicator { get; private set; }

    public HeightTester HeightTester { get; private set; }

    public void Awake()
    {
        TrackedObject = gameObject.GetComponentByInterface<ITrackedObject>();
        Communicator = gameObject.GetComponentByInterface<AIICommunicator>();
        HeightTester = new HeightTester();
    }

    /// <summary>
    /// Only the server builds intentions. Any earlier intentions are released before the builder
    /// fills the list again.
    /// </summary>
    public void OnNetInstantiate()
    {
        if (!uLink.Network.isServer)
        {
            return;
        }

        ReleaseIntentions();
        var builder = gameObject.GetComponentByInterface<IAIActionMappingBuilder>();
        if (builder == null)
        {
            Debug.LogError("AI entity has no action mapping builder", gameObject);
            return;
        }

        // The builder fills _rootIntentions through the ref parameter and returns the map that
        // GetIntentionMapping reads.
        _mappings = builder.GetMappings(this, ref _rootIntentions);
        _lastThink = Time.time;
        // The first think lands at a random point within one interval, so entities spawned
        // together do not all think in the same frame.
        _nextThink = Time.time + UnityEngine.Random.Range(0f, ThinkInterval);
        IsThinking = true;
    }

    public void Update()
    {
        if (!IsThinking || _rootIntentions == null || Time.time < _nextThink)
        {
            return;
        }

        // deltaTime is the time since the previous think, about 0.5 s at the default interval, not
        // the frame delta.
        var deltaTime = Time.time - _lastThink;
        _lastThink = Time.time;

        // Highest priority wins and ties keep the earlier intention. If every priority is
        // float.MinValue nothing is chosen, _nextThink stays unchanged, and selection retries on
        // the next frame.
        IAIRootIntention best = null;
        var bestPriority = float.MinValue;
        for (int i = 0; i < _rootIntentions.Count; i++)
        {
            var priority = _rootIntentions[i].GetPriority();
            if (priority > bestPriority)
            {
                bestPriority = priority;
                best = _rootIntentions[i];
            }
        }

        if (best == null)
        {
            return;
        }

        // The old intention loses focus before the new one gains it.
        if (best != _currentIntention)
        {
            if (_currentIntention != null)
            {
                _currentIntention.LoseFocus();
            }
            _currentIntention = best;
            _currentIntention.GainFocus();
        }

        var speed = _currentIntention.Think(deltaTime);
        // EThinkSpeed.Frame schedules the next think for the next frame; any other value waits
        // ThinkInterval.
        _nextThink = speed == EThinkSpeed.Frame ? Time.time : Time.time + ThinkInterval;
    }

    /// <summary>
    /// Tries an exact key lookup first. Failing that, it returns the first mapped action type
    /// assignable to the requested type, in dictionary order. It returns null before the mappings
    /// exist or when nothing matches.
    /// </summary>
    public Type GetIntentionMapping(Type intention)
    {
        Type action;
        if (_mappings == null)
        {
            return null;
        }

        if (_mappings.TryGetValue(intention, out action))
        {
            return action;
        }

        foreach (var mapped in _mappings.Values)
        {
            if (intention.IsAssignableFrom(mapped))
            {
                return mapped;
            }
        }

        return null;
    }

    /// <summary>
    /// Stops thinking but keeps the intentions.
    /// </summary>
    public void OnDead()
    {
        IsThinking = false;
    }

    public void OnNetDestroy()
    {
        IsThinking = false;
        ReleaseIntentions();
    }

    /// <summary>
    /// Calls OnDestroy on each intention and returns it to the pool when one exists, then empties
    /// the list.
    /// </summary>
    private void ReleaseIntentions()
    {
        _currentIntention = null;
        if (_rootIntentions == null)
        {
            return;
        }

        for (int i = 0; i < _rootIntentions.Count; i++)
        {
            _rootIntentions[i].OnDestroy();
            if (Singleton<ClassInstancePool>.HasInstance())
            {
                Singleton<ClassInstancePool>.Instance.ReleaseInstance(_rootIntentions[i]);
            }
        }
        _rootIntentions.Clear();
    }
}
