/*
 * Server-side periodic spawner. Each slow tick first waits out InitialWaitTime, runs FindObjects
 * once, prunes destroyed or inactive entries from SpawnedList and stops once SpawnedLimit is
 * reached. Otherwise Think spawns when the player-scaled interval since LastSpawn has passed or
 * the population is below MinimumSpawnCount. SpawnItem picks a random name from Objects and a
 * random Spawn area, then network-instantiates the object at the first raycast hit that lands on a
 * GroundMarker.
 */
using Assets.Scripts.Core;
using System;
using System.Collections.Generic;
using UnityEngine;
using uLink;

public class MultiSpawner : SlowUpdater
{
    public float SecondsPerSpawn = 5.0f;
    public float LastSpawn;

    protected List<GameObject> SpawnedList;

    public string[] Objects;

    public List<Spawn> Spawns;

    public Vector3 Offset;

    private float _spawnedTime;

    /// <summary>
    /// Upper limit of spawned populations this spawner should generate;
    /// </summary>
    public int SpawnedLimit = 10;

    private void Awake()
    {
        SpawnedList = new List<GameObject>();
        LastSpawn = Time.time;
    }

    private void OnDrawGizmosSelected()
    {
        if (Spawns == null)
            return;

        Gizmos.color = Color.green;
        foreach (Spawn spawn in Spawns)
        {
            Gizmos.DrawWireSphere(spawn.Position, spawn.Range);
        }
    }


    public virtual int CurrentSpawnPopulation
    {
        get
        {
            return SpawnedList.Count;
        }
    }

    /// <summary>
    /// How long to wait before this spawner starts spawning
    /// </summary>
    public float InitialWaitTime = 60;


    public override float SlowUpdate(float tickSizes)
    {
        if (!uLink.Network.isServer)
            return 0;

        //Wait till timed start
        if (_spawnedTime < InitialWaitTime)
        {
            // The delay is measured in summed tick sizes, not wall time; e.g. InitialWaitTime 60
            // with 5-second ticks starts spawning on the thirteenth tick.
            _spawnedTime += tickSizes;
            return 0;
        }

        //Initialize search order objects
        if (!HasSearched)
        {
            FindObjects();
            Debug.Log(string.Format("{0} searched for objects and found {1}", name, SpawnedList.Count));
        }

        //Check destroy status and resolve array
        for (int i = SpawnedList.Count - 1; i >= 0; i--)
        {
            GameObject go = SpawnedList[i];
            if (go == null || !go.activeSelf)
            {
                // Removing while walking from the end keeps the remaining indexes valid.
                SpawnedList.RemoveAt(i);
            }
        }

        if (CurrentSpawnPopulation >= SpawnedLimit)
        {
            return 0;
        }

        return Think(tickSizes);
    }

    /// <summary>
    /// Think function that can be overwritten by classes that inherit this
    /// </summary>
    protected virtual float Think(float tickSize)
    {
        float wait = 0.01f;
        // MinimumSpawnCount bypasses the timer: below it a spawn is attempted on every Think call
        // regardless of LastSpawn.
        if (Time.time > GetNextSpawnTime() || CurrentSpawnPopulation < MinimumSpawnCount)
        {
            //Determines what to do and how long to wait to retry
            if (CurrentSpawnPopulation < SpawnedLimit)
            {
                SpawnItem();

                // LastSpawn updates even when SpawnItem fails, so a failed attempt still waits a
                // full interval unless the minimum count forces another.
                LastSpawn = Time.time;
                // The returned wait becomes 9.01 after an attempt and stays 0.01 otherwise.
                wait += 9f;
            }
        }

        return wait;
    }

    public float GetNextSpawnTime()
    {
        // The interval shrinks with player count, clamped to at least one player; e.g. 5 seconds
        // with 4 players gives LastSpawn + 1.25.
        return LastSpawn + (SecondsPerSpawn / Math.Max(GameManager.Instance.GetPlayerCount(), 1));
    }


    public int MinimumSpawnCount;

    /// <summary>
    /// Children self object to assigned transform when spawned
    /// </summary>
    public bool ChildToSelf = true;

    protected bool HasSearched;


    protected virtual void FindObjects()
    {

        // The base version finds nothing and only marks the search done, so it runs once.
        HasSearched = true;
    }

    /// <summary>
    /// Called when it is determined that we can spawn something new
    /// </summary>
    protected virtual bool SpawnItem()
    {
        if (Objects == null || Objects.Length == 0)
        {
            return false;
        }

        string item = Objects[UnityEngine.Random.Range(0, Objects.Length)];
        if (string.IsNullOrEmpty(item))
        {
            return false;
        }

        Spawn spawn = Spawns.Random();
        for (int i = 0; i < 10; i++)
        {
            // The unit-circle sample scaled by Range gives a horizontal x/z offset; the start
            // point sits 1000 units above the spawn centre.
            Vector3 point = (Vector2)UnityEngine.Random.insideUnitCircle * spawn.Range;
            point = new Vector3(point.x, 1000, point.y) + spawn.Position;

            RaycastHit hitInfo;
            // Casts 2000 units down against layer 21 only; hits without a GroundMarker are
            // rejected and the next of the ten attempts is tried.
            if (Physics.Raycast(point, Vector3.down, out hitInfo, 2000f, 1 << 21))
            {
                Debug.DrawLine(point, hitInfo.point, Color.red, 5f);

                GroundMarker gm = hitInfo.collider.gameObject.GetComponent<GroundMarker>();
                if (gm != null)
                {
                    Quaternion rotation = Quaternion.Euler(0, (float)(UnityEngine.Random.Range(0, 360)), 0);
                    Vector3 pos = hitInfo.point + this.Offset;

                    GameObject spawnedObject = Singleton<HNetworkManager>.Instance.NetInstantiate(uLink.NetworkPlayer.server, item, pos, rotation, GameManager.GetSceneTime());
                    if (spawnedObject == null)
                    {
                        return false;
                    }

                    SpawnedList.Add(spawnedObject);
                    if (spawnedObject.transform.parent == null && ChildToSelf)
                        spawnedObject.transform.parent = transform;

                    return true;
                }
            }
        }

        return false;
    }
}
