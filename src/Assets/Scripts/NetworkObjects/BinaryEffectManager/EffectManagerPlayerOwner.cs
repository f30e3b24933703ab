using System.Collections.Generic;
using UnityEngine;
using uLink;

/// <summary>
/// Owner-side binary effect manager. It reads effects from the local EntityStats and, on slow
/// ticks, checks whether the player is inside.
/// </summary>
public class EffectManagerPlayerOwner : SlowUpdater, IBinaryEffectManager
{
    public static EffectManagerPlayerOwner FocusedPlayer;
    /// <summary>
    /// Static and shared by all instances, so the most recent check from any instance wins.
    /// </summary>
    private static bool _isInside;
    private System.Action _invalidated;
    private HashSet<EEntityBinaryEffectType> _currentBinaryEffects;
    private EntityStats _stats;

    /// <summary>
    ///     Called when the binary effect manager has detected a change in the Entity's binary effects
    ///     Be careful to unregister from this event as soon as possible (in OnDisable or when you exit a range with it)
    /// </summary>
    public System.Action Invalidated
    {
        get { return _invalidated; }
        set { _invalidated = value; }
    }

    public static bool IsInside()
    {
        return _isInside;
    }

    public HashSet<EEntityBinaryEffectType> GetCurrentBinaryEffects()
    {
        return _currentBinaryEffects;
    }

    /// <summary>
    /// Clears the IsDestroying flag that Reset sets.
    /// </summary>
    public override void NetworkStart()
    {
        IsDestroying = false;
    }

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

    private void Awake()
    {
        _currentBinaryEffects = new HashSet<EEntityBinaryEffectType>();
        _stats = GetComponent<EntityStats>();
    }

    /// <summary>
    ///     Force-update the current state of binary effects. For debug purposes.
    ///     This will invoke the Invalidated action
    /// </summary>
    public void ForceUpdate()
    {
        //Refresh binary effect data
        _currentBinaryEffects.Clear();

        var effects = _stats.GetBinaryEffects();

        foreach (var binaryEffect in effects)
        {
            // Only the effect keys are kept; the values are ignored.
            _currentBinaryEffects.Add(binaryEffect.Key);
        }

        if (Invalidated != null)
        {
            Invalidated();
        }

    }

    /// <summary>
    /// Caches the focused player's manager on first use. A later change of focus still updates the
    /// cached one.
    /// </summary>
    public static void Invalidate()
    {
        if (FocusedPlayer == null)
        {
            var localPlayer = Singleton<GameManager>.Instance.FocusedPlayer;

            if (localPlayer == null)
            {
                return;
            }

            FocusedPlayer = localPlayer.GetComponent<EffectManagerPlayerOwner>();
        }

        FocusedPlayer.ForceUpdate();
    }

    public override float SlowUpdate(float tickSizes)
    {
        var rayDist = 50f;
        var checkPos = transform.position + Vector3.up;
        var mask = LayerMaskManager.TerrainAndConstructions;
        // Five rays: up and the four horizontal directions, none down.
        var dirs = new[] {Vector3.up, Vector3.right, Vector3.left, Vector3.forward, Vector3.back};
        var hitCount = 0;

        for (var i = 0; i < dirs.Length; i++)
        {
            RaycastHit info;
            if (Physics.Raycast(new Ray(checkPos, dirs[i]), out info, rayDist, mask))
            {
                hitCount++;
            }
        }


        // Inside only when all five rays hit terrain or constructions within 50 units, such as a
        // roof and four walls. One open side counts as outside.
        _isInside = hitCount > 4;

        return 10f;
    }
}
