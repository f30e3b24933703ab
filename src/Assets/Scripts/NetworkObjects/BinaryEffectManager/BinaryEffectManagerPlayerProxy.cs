using System.Collections.Generic;
using UnityEngine;
using uLink;

/// <summary>
/// Holds a network-received copy of an entity's binary effects and notifies listeners whenever the
/// set changes.
/// </summary>
public class BinaryEffectManagerPlayerProxy : UnityEngine.MonoBehaviour, IBinaryEffectManager
{
    private HashSet<EEntityBinaryEffectType> _currentBinaryEffects;
    private System.Action _invalidated;

    /// <summary>
    ///     Called when the binary effect manager has detected a change in the Entity's binary effects
    ///     Be careful to unregister from this event as soon as possible (in OnDisable or when you exit a range with it)
    /// </summary>
    public System.Action Invalidated
    {
        get { return _invalidated; }
        set { _invalidated = value; }
    }

    public HashSet<EEntityBinaryEffectType> GetCurrentBinaryEffects()
    {
        // Returns the live set, not a copy; a later sync or reset clears and refills it.
        return _currentBinaryEffects;
    }

    private void OnNetInstantiate()
    {
        IsDestroying = false;
    }

    /// <summary>
    /// Sets IsDestroying before notifying, so Invalidated listeners can tell teardown apart from a
    /// normal change and unregister.
    /// </summary>
    public void Reset()
    {
        IsDestroying = true;
        if (_currentBinaryEffects != null)
        {
            _currentBinaryEffects.Clear();
        }
        if (Invalidated != null)
        {
            Invalidated();
        }
    }

    public bool IsDestroying { get; private set; }

    public void Awake()
    {
        _currentBinaryEffects = new HashSet<EEntityBinaryEffectType>();
    }

    /// <summary>
    /// Replaces the whole set from an int32 count followed by that many int32 ids; the layout must
    /// match the sender. Duplicate ids collapse into one entry.
    /// </summary>
    public void ReceiveSync(uLink.BitStream binaryEffects)
    {
        _currentBinaryEffects.Clear();
        var binaryEffectCount = binaryEffects.ReadInt32();
        for (var i = 0; i < binaryEffectCount; i++)
        {
            var binaryEffect = (EEntityBinaryEffectType) binaryEffects.ReadInt32();
            _currentBinaryEffects.Add(binaryEffect);
        }

        if (Invalidated != null)
        {
            Invalidated();
        }
    }

    /// <summary>
    /// Disabling is treated as destroying. IsDestroying stays true until the next OnNetInstantiate.
    /// </summary>
    public void OnDisable()
    {
        Reset();
    }

    public void OnDestroy()
    {
        Reset();
    }
}
