/*
 * Registers a networked object with the EntityTracker when it is instantiated or reset and
 * deregisters it on destroy, exposing the tracker-issued UID, tags, stats and a cached position.
 * ResetEntity sets _initialized and OnNetDestroy clears it, so a second reset without a destroy in
 * between logs an error. Only a reset writes _lastPosition, so the cached and grid positions
 * reflect the object's position at its last reset.
 */
using Assets.Scripts.Core;
using System.Collections.Generic;
using UnityEngine;
using uLink;

/// <summary>
/// Despite the name, this is actually quite performant.
/// Basically this just tells us if we are registered in the EntityTracker, doesn't actually remember anything.
/// </summary>
public class MemoryObjectStatic : HurtMonoBehavior, IPerceivableObject, ITrackedObject, INameKeyProvider
{
    [SerializeField]
    private string _nameKey = string.Empty;

    public List<ETrackedObject> Tags;

    protected EntityStats EntityStats;

    public string NameKey
    {
        get
        {
            return _nameKey;
        }
    }

    /// <summary>
    /// Unused for now
    /// </summary>
    public ITrackedObject Owner { get; private set; }

	public System.Action<ITrackedObject> PositionChanged { get; set; }

    private bool _initialized;

    private Vector3 _lastPosition;

    private int _uid;


    public void ResetUID()
    {
        // int.MinValue marks the object as holding no tracker UID.
        _uid = int.MinValue;
    }

    protected virtual void Awake()
    {
        EntityStats = GetComponent<EntityStats>();
    }

    public void OnNetInstantiate()
    {
        ResetEntity();

        _lastPosition = transform.position;
        // PositionChanged is invoked without a null check, so a handler must be assigned before
        // instantiation.
        this.PositionChanged(this);
    }

    public void ResetEntity(bool clearTags = false)
    {
        if (_initialized)
            Debug.LogError("Tried to reset entity but it has not been disposed properly!", gameObject);

        _initialized = true;

        // Registration still happens after the error above, so a double reset registers the object
        // again.
        _uid = EntityTracker.Instance.Register(this);

        Owner = null;

        _lastPosition = transform.position;
        this.PositionChanged(this);
    }

    public List<ETrackedObject> GetTags()
    {
        return Tags;
    }

    public GridPos GetGridPosition()
    {
        return EntityTracker.Instance.GetGridPos(GetCachedPosition());
    }

    public Vector3 GetCachedPosition()
    {
        return _lastPosition;
    }

    public int GetUID()
    {
        return _uid;
    }

    public GameObject GetGameObject()
    {
        // Returns null for an inactive object so callers treat it as absent.
        if (gameObject == null || !gameObject.activeInHierarchy)
            return null;
        return gameObject;
    }

    public EntityStats GetEntityStats()
    {
        return this.EntityStats;
    }

    public void OnNetDestroy()
    {
        if (!_initialized)
            return;

        _initialized = false;

        if (EntityTracker.HasInstance())
            EntityTracker.Instance.Deregister(_uid, this);
    }
}
