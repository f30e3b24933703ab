/*
 * Server-side timer that asks a random child SpawnerChild to spawn while fewer than SpawnedLimit
 * of its spawns are alive and active in the hierarchy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using uLink;

public class SpawnerGroup : SlowUpdater
{
    public float SecondsPerSpawn = 300f;
    public float LastSpawn;
    public int SpawnedLimit = 1;
    public float InitialWaitTime = 60f;

    private List<SpawnerChild> _children;
    private List<GameObject> _spawns;


    public void Awake()
    {
        _children = new List<SpawnerChild>(GetComponentsInChildren<SpawnerChild>());
        _spawns = new List<GameObject>();

        // The first spawn is due after InitialWaitTime plus SecondsPerSpawn; e.g. 60 + 300 = 360
        // seconds after Awake.
        LastSpawn = Time.time + InitialWaitTime;
    }


    public override float SlowUpdate(float tickSizes)
    {
        if (!uLink.Network.isServer)
            return 0;

        float wait = 0.01f;
        //Check destroy status and resolve array
        for (int i = _spawns.Count - 1; i >= 0; i--)
        {
            if (_spawns[i] == null || !_spawns[i].activeInHierarchy)
            {
                _spawns.RemoveAt(i);
            }
        }

        if (Time.time > LastSpawn + SecondsPerSpawn)
        {
            //Determines what to do and how long to wait to retry
            if (_spawns.Count < SpawnedLimit)
            {
                GameObject g = _children.Random().Spawn();
                if (g)
                    _spawns.Add(g);

                wait += 5f;
            }
            // The timer restarts even when the group is full, so a freed slot waits up to a full
            // interval.
            LastSpawn = Time.time;
        }

        return wait;
    }
}
