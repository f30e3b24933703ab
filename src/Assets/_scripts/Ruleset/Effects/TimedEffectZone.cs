/*
 * Implements a server-side trigger zone that applies effects to the entity stats inside it on a
 * fixed interval. Awake builds the effect list from IEffectZoneBuilder components and destroys the
 * builders. Trigger enter and exit keep a per-stats collider count, so an entity with several
 * colliders is listed once. SlowUpdate applies every effect to each listed stats once TimePerApply
 * has passed. Disabling or destroying removes the effects from everyone still inside and empties
 * the set. On clients, Awake, the trigger handlers and CleanUp return early, so the list stays
 * empty.
 */
using UnityEngine;
using System.Collections.Generic;
public class TimedEffectZone : SlowUpdater {
    public GameObject Source;
    /// <summary>
    /// Whether or not the OUTER ZONE runs on clients
    /// </summary>
    public bool RunOnClient = true;
    IEntityEffect[] _effects;

    /// <summary>
    /// Maps each stats to its number of overlapping colliders. _statsPure holds each tracked stats
    /// once, in entry order, for iteration.
    /// </summary>
    readonly Dictionary<EntityStats, int> _activeStatsSet;
    readonly List<EntityStats> _statsPure;

    public float TimePerApply = 1;
    float _lastApply = 0;
    public float Weight = 1;

    public TimedEffectZone() {
        _activeStatsSet = new Dictionary<EntityStats, int>();
        _statsPure = new List<EntityStats>();
    }

    public void Awake() {
        if (!uLink.Network.isServer)
        {
            return;
        }

        // Builders are destroyed once their effects are taken, so later Awake calls find none.
        Component[] builders = GameObjectExtensions.GetComponentsByInterface<IEffectZoneBuilder>(this);
        _effects = new IEntityEffect[builders.Length];
        for (int i = 0; i < builders.Length; i++)
        {
            IEffectZoneBuilder builder = (IEffectZoneBuilder)builders[i];
            _effects[i] = builder.GetEffect();
            Destroy(builders[i]);
        }
    }

    public override float SlowUpdate(float tickSizes)
    {
        if (_statsPure.Count == 0)
        {
            return 0;
        }
        float time = Time.time;
        // Example: TimePerApply 1 and last apply at 10.0. A tick at 10.6 does nothing, and one at
        // 11.0 applies.
        if (_lastApply + TimePerApply > time) return 0;
        _lastApply = time;
        for (int i = 0; i < _statsPure.Count; i++)
        {
            EntityStats stats = _statsPure[i];
            for (int k = 0; k < _effects.Length; k++)
            {
                
                // A fresh source record is built per application, carrying Source and the zone's
                // current position.
                EntityEffectSourceData effectSourceData = new EntityEffectSourceData() { EntitySource = Source, HasLocation = true, Location = transform.position };
                _effects[k].Apply(stats, effectSourceData, EHitboxItem.None, Weight);
            }
        }
        // The return grows with occupancy at one per four stats, rounded up. For example, 5 stats
        // return 2.
        return Mathf.Ceil(_statsPure.Count / 4f);

    }

    public override void NetworkStart()
    {
        _activeStatsSet.Clear();
        _statsPure.Clear();
        // Starting from float.MinValue makes the first tick with occupants apply immediately.
        _lastApply = float.MinValue;
    }

    public void OnTriggerEnter(Collider other) {
        if (!uLink.Network.isServer)
        {
            return;
        }

        EntityStats stats = other.gameObject.GetComponent<EntityStats>();
        if (stats != null)
        {
            // A direct EntityStats is added only if it also has a PlayerStatManager; otherwise a
            // trigger proxy supplies the stats to add.
            PlayerStatManager o = stats.GetComponent<PlayerStatManager>();
            if (o != null) { 
                AddStats(stats);
            }
        }
        else
        {
            EntityStatsTriggerProxy proxy = other.gameObject.GetComponent<EntityStatsTriggerProxy>();
            if (proxy != null) {
                AddStats(proxy.Stats);
            }
        }


    }

    public void OnTriggerExit(Collider other) {
        if (!uLink.Network.isServer)
        {
            return;
        }

        // Exit does not check for PlayerStatManager. RemoveStats ignores stats that were never
        // added.
        EntityStats stats = other.gameObject.GetComponent<EntityStats>();
        if (stats != null) {
            RemoveStats(stats);
        }
        else
        {
            EntityStatsTriggerProxy proxy = other.gameObject.GetComponent<EntityStatsTriggerProxy>();
            if (proxy != null) {
                RemoveStats(proxy.Stats);
            }
        }
    }

    public void AddStats(EntityStats stats) {
        // The zone never affects stats on its own GameObject.
        if (stats.gameObject == gameObject) {

            return;
        }

        int count;
        if (_activeStatsSet.TryGetValue(stats, out count)) {
            _activeStatsSet[stats] = count + 1;
        }
        else {
            _activeStatsSet[stats] = 1;
            _statsPure.Add(stats);
           

        }
    }

    public void RemoveStats(EntityStats stats) {
        int count;
        if (_activeStatsSet.TryGetValue(stats, out count) ) {
            count--;
        
            // The stats leaves the list only when its last overlapping collider exits.
            if (count == 0) {
                _activeStatsSet.Remove(stats);
                _statsPure.Remove(stats);
            }
            else {
                _activeStatsSet[stats] = count;
            }
        }
    }

    void OnDisable() {
        CleanUp();

    }

    public override void OnNetDestroy() {
        base.OnNetDestroy();
        CleanUp();
    }

    public override void OnDestroy() {
        base.OnDestroy();
        CleanUp();
    }

    /// <summary>
    /// Can run more than once, from disable and from destroy; later runs find the list already
    /// empty.
    /// </summary>
    void CleanUp() {
        if (uLink.Network.isServer) {
            for (int i = 0; i < _statsPure.Count; i++) {
                EntityStats stats = _statsPure[i];
                // Stats whose objects were already destroyed are skipped. Their counts are still
                // cleared below.
                if (stats != null) {
                    for (int k = 0; k < _effects.Length; k++) {
                        _effects[k].Remove(stats, EHitboxItem.None);
                    }
                }
            }
            _activeStatsSet.Clear();
            _statsPure.Clear();
        }
    }
}
