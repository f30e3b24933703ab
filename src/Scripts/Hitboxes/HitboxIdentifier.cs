/*
 * Tags part of a creature as a hitbox and caches the EntityStats and NetworkView found on its
 * ancestors. Awake fills both, and the properties look them up again if they are read while still
 * null.
 */
using uLink;
using UnityEngine;

public class HitboxIdentifier : RefTrackedBehavior<HitboxIdentifier>
{
	public EHitboxItem Item;
    public EntityStats _stats;
    private uLink.NetworkView _networkView;
    public bool RequiresAntilag = true;

    public int Priority = 1;

    public uLink.NetworkView NetworkView
    {
        get { return _networkView ?? (_networkView = transform.GetComponentInAncestors<uLink.NetworkView>()); }
    }

    public EntityStats Stats
    {
        get { return _stats ?? (_stats = transform.GetComponentInAncestors<EntityStats>()); }
    }

    public void Awake()
    {
        _stats = transform.GetComponentInAncestors<EntityStats>();
        _networkView = transform.GetComponentInAncestors<uLink.NetworkView>();
    }
}
