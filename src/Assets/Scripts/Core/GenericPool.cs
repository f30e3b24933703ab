/*
 * Keeps one queue of inactive, pre-instantiated objects per prefab key, hands them out activated
 * and takes them back deactivated. Awake registers every prefab in PooledPrefabs, and each
 * registration fills its queue up to the prefab's initial size. GetNewInstance grows an empty
 * queue by one instance. ReleaseInstance returns the instance to the queue named by its own key,
 * so that key must match the key it was drawn from.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GenericPool : Singleton<GenericPool> {
    public List<GameObject> PooledPrefabs;

    /// <summary>
    /// This maps each key to the prefab's interface component, which is used as the template for
    /// instantiation.
    /// </summary>
    private Dictionary<string, IGenericPooledPrefab> _prefabMapping;
    private Dictionary<string, Queue<IGenericPooledPrefab>> _pooledObjects;
    /// <summary>
    /// This tracks instances currently handed out; ReleaseInstance checks it before returning an
    /// instance to its queue.
    /// </summary>
    private List<IGenericPooledPrefab> _usedObjects;

    public override void Awake() {
        base.Awake();
        _pooledObjects = new Dictionary<string, Queue<IGenericPooledPrefab>>();
        _prefabMapping = new Dictionary<string, IGenericPooledPrefab>();
        _usedObjects = new List<IGenericPooledPrefab>();

        for (int i = 0; i < PooledPrefabs.Count; i++) {
            RegisterPrefab(PooledPrefabs[i].GetComponentByInterface<IGenericPooledPrefab>());
        }
    }

    public void RegisterPrefab( IGenericPooledPrefab effect ) {
        // The first prefab registered for a key wins; later ones are logged and ignored.
        if (_prefabMapping.ContainsKey(effect.GetPrefabKey())) {
            Debug.LogError("Duplicate definition of effect! " + effect.GetPrefabKey(), effect.GetGameObject());
            return;
        }

        _prefabMapping[effect.GetPrefabKey()] = effect;
        InitialisePool(effect.GetPrefabKey());
    }

    private void InitialisePool( string type ) {
        if (!_prefabMapping.ContainsKey(type)) {
            Debug.LogError("Attempting to expand an uninitialised pool!");
            return;
        }

        IGenericPooledPrefab particleEffect = _prefabMapping[type];
        int size = particleEffect.GetInitialPoolSize();

        if (!_pooledObjects.ContainsKey(type) || _pooledObjects[type] == null) {
            _pooledObjects[type] = new Queue<IGenericPooledPrefab>();
        }

        // Counting starts from the current queue size, so calling this again only tops the queue
        // up to the initial size and never duplicates instances.
        for (int i = _pooledObjects[type].Count; i < size; i++) {
            GameObject go = (GameObject) Instantiate(particleEffect.GetGameObject());
            // Pooled copies live under the pool object until callers reparent them.
            go.transform.SetParent(transform);
            _pooledObjects[type].Enqueue(go.GetComponentByInterface<IGenericPooledPrefab>());
            go.SetActive(false);
        }
    }

    private void ExpandPool( string key ) {
        if (!_prefabMapping.ContainsKey(key) || !_pooledObjects.ContainsKey(key)) {
            Debug.LogError("Attempting to use an uninitialised pool!");
            return;
        }
        IGenericPooledPrefab particleEffect = _prefabMapping[key];
        GameObject go = (GameObject)Instantiate(particleEffect.GetGameObject());
        go.transform.SetParent(transform);
        _pooledObjects[key].Enqueue(go.GetComponentByInterface<IGenericPooledPrefab>());
        go.SetActive(false);
    }

    public IGenericPooledPrefab GetNewInstance(string key) {
        if (!_prefabMapping.ContainsKey(key) || !_pooledObjects.ContainsKey(key)) {
            Debug.LogError("Attempting to use an uninitialised pool! " + key);
            return null;
        }

        if (_pooledObjects[key].Count == 0) {
            // An empty queue grows by exactly one instance per request, so bursts beyond the
            // initial size instantiate on demand.
            ExpandPool(key);
        }

        // The instance is activated only after it is dequeued and tracked, so callers receive it
        // already enabled.
        var instance = _pooledObjects[key].Dequeue();

        _usedObjects.Add(instance);

        instance.GetGameObject().SetActive(true);

        return instance;
    }

    public void ReleaseInstance(IGenericPooledPrefab instance) {
        if (!_usedObjects.Contains(instance)) {
            Debug.LogError("Attempted top release instance that was not claimed properly!", instance.GetGameObject());
        }

        _usedObjects.Remove(instance);
        // The queue is chosen by the instance's own key, not by any value the caller passes.
        _pooledObjects[instance.GetPrefabKey()].Enqueue(instance);

        instance.GetGameObject().SetActive(false);
    }
}
