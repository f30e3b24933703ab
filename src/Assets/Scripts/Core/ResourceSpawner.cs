/*
 * Server-side spawner that drops objects from Objects onto GroundMarker ground on a fixed
 * SecondsPerSpawn cadence, within either a circle of SpawnRange or SpawnBounds, until SpawnedLimit
 * live objects exist. Prefabs without a uLink NetworkView are instantiated locally; others are
 * network-instantiated by name. Height can bias placement through a probability ramp, and
 * positions can be snapped to the nearest A* pathfinding node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using uLink;

public class ResourceSpawner : HurtMonoBehavior
{
    public float SecondsPerSpawn = 5.0f;
    public float SpawnRange = 2000f;
    public float SpawnedLimit = 10f;

    public bool ChildToSelf = true;

    public GameObject[] Objects;

    public bool UseRange;
    public Bounds SpawnBounds;

    private float _nextSpawn;

    private List<GameObject> _spawnedList;

    public bool RandomRotation;

    public bool UseProbabilty;
    public float TargetHeight;
    public float LowestProbabiltyHeight;
    public float LowestProbability;

    public ResourceSpawner()
    {
        _spawnedList = new List<GameObject>();
    }


    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;

        if (UseRange)
        {
            Gizmos.DrawWireSphere(transform.position, SpawnRange);
        }
        else
        {
            Gizmos.DrawWireCube(SpawnBounds.center, SpawnBounds.size);
        }
        
    }

    public void OnNetInstantiate()
    {
       
    }

    private void Update()
    {
        if (!uLink.Network.isServer)
            return;

        _nextSpawn -= Time.deltaTime;
        // A long frame can push the countdown below zero by several intervals, and the loop then
        // runs one spawn check per elapsed interval.
        while (_nextSpawn < 0.0f)
        {
            // Pruning before the count check lets destroyed or deactivated objects free space
            // under the limit.
            _spawnedList.RemoveAll(x=> x == null || !x.activeSelf);

            if (_spawnedList.Count < SpawnedLimit)
            {
                SpawnItem();
            }
            _nextSpawn += SecondsPerSpawn;
        }
    }

    public bool LimitToNavMesh;

    private void SpawnItem()
    {
        if (Objects == null || Objects.Length == 0)
            return;
        
        GameObject item = Objects[UnityEngine.Random.Range(0, Objects.Length)];
        if (item == null)
            return;

        for (int i = 0; i < 10; i++)
        {
            Vector2 vector = UnityEngine.Random.insideUnitCircle * SpawnRange;

            if (!UseRange)
            {
                // In bounds mode the sample is the bounds' x/z centre plus a random offset within
                // its extents; either way the result is added to the spawner's position below.
                vector = new Vector2(SpawnBounds.center.x + UnityEngine.Random.Range(-SpawnBounds.extents.x,  SpawnBounds.extents.x), SpawnBounds.center.z + UnityEngine.Random.Range(-SpawnBounds.extents.z, SpawnBounds.extents.z));
            }


            RaycastHit hitInfo;
            // Rays start 1000 units up and reach 2000 down, testing layer 21 only.
            if (Physics.Raycast(new Vector3(vector.x, 1000f, vector.y) + transform.position, Vector3.down, out hitInfo, 2000, 1 << 21))
            {
                Debug.DrawLine(new Vector3(vector.x, 1000f, vector.y) + transform.position, hitInfo.point, Color.red, 5f, true);

                GroundMarker component = hitInfo.collider.gameObject.GetComponent<GroundMarker>();
                if ((component != null))
                {
                    // The chance rises from LowestProbability at LowestProbabiltyHeight to 1 at
                    // TargetHeight and is clamped outside that range; e.g. 0.2, 0 and 100 give 0.6
                    // at height 50.
                    float num = Mathf.Lerp(LowestProbability, 1f, Mathf.InverseLerp(LowestProbabiltyHeight, TargetHeight, hitInfo.point.y));
                    // With UseProbabilty off every GroundMarker hit is accepted; a failed roll
                    // moves on to the next of the ten attempts.
                    if (UnityEngine.Random.value <= num || !UseProbabilty)
                    {
                        Quaternion rotation = RandomRotation || true ? Quaternion.Euler(0, (float)(UnityEngine.Random.Range(0, 360)), 0) : Quaternion.identity;
                        Vector3 pos = LimitToNavMesh ? (Vector3)AstarPath.active.GetNearest(hitInfo.point) : hitInfo.point;

                        GameObject obj;
                        //If it doesn't have a uLink NetworkView then it is just a normal object
                        if (item.uLinkNetworkView() == null)
                        {
                            //It is a local object, we own it
                            obj = (GameObject)Instantiate(item, pos, rotation);
                            _spawnedList.Add(obj);
                        }
                        else
                        {
                            obj = Singleton<HNetworkManager>.Instance.NetInstantiate(uLink.NetworkPlayer.server, item.name, pos, rotation, GameManager.GetSceneTime());
                            _spawnedList.Add(obj);
                        }

                        if ((obj != null) && (obj.transform.parent == null) && ChildToSelf)
                        {
                            obj.transform.parent = transform;
                        }

                        // Stops after the first successful placement, so each call spawns at most
                        // one object.
                        break;


                    }
                }
            }
        }
    }
}
