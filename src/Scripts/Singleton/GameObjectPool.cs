/*
 * Keeps reusable instances of a prefab per EPooledObjectType, loading each prefab from Resources
 * by the enum's name. Start creates the dictionaries, and the Initialise coroutine prewarms one
 * type per frame, so a type has no queue until its frame has run. Idle objects wait inactive in a
 * queue under the pool, and handed-out objects are listed oldest first. Once a type reaches its
 * limit, the oldest handed-out object is reissued.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameObjectPool : Singleton<GameObjectPool> {
    public const int INITIAL_POOL = 10;

    private Dictionary<EPooledObjectType, Queue<GameObject>> _inactive;
    private Dictionary<EPooledObjectType, List<GameObject>> _active;
    
    public void Start() {
        _inactive = new Dictionary<EPooledObjectType, Queue<GameObject>>(new EPooledObjectTypeComparer());
        _active = new Dictionary<EPooledObjectType, List<GameObject>>(new EPooledObjectTypeComparer());
 
        StartCoroutine(Initialise());
    }
    
    IEnumerator Initialise() {
        foreach(EPooledObjectType type in Enum.GetValues(typeof(EPooledObjectType)))
        {
            int poolCount = GetPoolLimit(type);

            // GetPoolLimit returns at least 5 here, so only the cap applies: ragdolls prewarm 5,
            // audio sources 10 rather than 100.
            poolCount = poolCount < 0 ? INITIAL_POOL : poolCount;
   
            poolCount = Math.Min(poolCount, INITIAL_POOL);
            
            _inactive[type] = new Queue<GameObject>(poolCount);
            _active[type] = new List<GameObject>(poolCount);
            
            ExpandPool(poolCount, type);
            yield return null;
        }
    }

    private void ExpandPool(int poolCount, EPooledObjectType type) {
        // The Resources path is the enum name. A missing prefab logs a warning and leaves the
        // queue empty.
        GameObject prefab = (GameObject) Resources.Load(type.ToString());

        if (prefab == null) {
            Debug.LogWarning(string.Format("Prefab of type {0} was null", type));
            return;
        }
        
        Queue<GameObject> queue = _inactive[type];
        for (int i = 0; i < poolCount; i++) {
            GameObject spawned = Instantiate(prefab);
            spawned.transform.parent = transform;
            spawned.SetActive(false);
            
            queue.Enqueue(spawned);
        }
    }
    
    public GameObject GetPooledObject(EPooledObjectType type) {
        GameObject pooledObject;
        
        List<GameObject> activeList = _active[type];  
        if (_inactive[type].Count == 0) {
            int poolLimit = GetPoolLimit(type);
            if (activeList.Count < poolLimit) {
                // Grows by as many as are already handed out, capped at the remaining limit: with
                // limit 20, 10 active adds 10 and 15 active adds 5.
                ExpandPool(Math.Min(activeList.Count, poolLimit - activeList.Count), type);
                pooledObject = _inactive[type].Dequeue();
            }
            else {
                //Recycle usedest
                pooledObject = activeList[0];
                // Index 0 is the object handed out longest ago, since Add appends. It is reissued
                // as it is, without being deactivated.
                activeList.RemoveAt(0);
            }
        } else {
            pooledObject = _inactive[type].Dequeue();
        }
        
        // A recycled object goes back to the end, becoming the newest.
        _active[type].Add(pooledObject);
        return pooledObject;
    }

    public void ReturnObject(GameObject returned, EPooledObjectType type) {
        if(returned == null)
            return;

        // Reparenting and deactivating undo whatever the caller did while using it.
        returned.transform.SetParent(transform);
        returned.SetActive(false);
        
        _active[type].Remove(returned);
        _inactive[type].Enqueue(returned);
    }

    /// <summary>
    /// Per-type caps on handed-out objects; any other type gets 20.
    /// </summary>
    private int GetPoolLimit(EPooledObjectType type) {
        if (type == EPooledObjectType.MeleeAttackRagdoll || 
            type == EPooledObjectType.JalvavoRagdoll ||
            type == EPooledObjectType.BorRagdoll ||
            type == EPooledObjectType.JalvavoForrestRagdoll)
            return 5;

        if (type == EPooledObjectType.PooledAudioSource)
            return 100;
        
        if (type == EPooledObjectType.AnchorpointVisualisation)
            return 1000;
        
        if (type == EPooledObjectType.AnchorpointVisualisationPipe)
            return 500;

        return 20;
    }
}
