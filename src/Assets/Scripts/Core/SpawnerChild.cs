/*
 * Spawns one object on demand. It picks a random resource name from Objects and a random Spawn
 * area, then tries up to ten raycast points for ground carrying a GroundMarker. The name is loaded
 * with Resources.Load, so it must be a Resources path. Prefabs with a uLink NetworkView are
 * network-instantiated by the same name; others are instantiated locally.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using uLink;

public class SpawnerChild : HurtMonoBehavior
{
    public string[] Objects = null;

    public List<Spawn> Spawns;

    public Vector3 Offset;

    public GameObject Spawn()
    {
        if (Objects == null || Objects.Length == 0)
        {
            return null;
        }
        String item = Objects[UnityEngine.Random.Range(0, Objects.Length)];

        if (item == null)
        {
            return null;
        }
        
        Spawn spawn = Spawns.Random();

        for (int i = 0; i < 10; i++)
        {

            Vector3 point = (Vector2)UnityEngine.Random.insideUnitCircle * spawn.Range;
            // The circle sample becomes an x/z offset around the spawn's world position, starting
            // 1000 units high.
            point = new Vector3(point.x, 1000, point.y) + spawn.Position;

            RaycastHit hitInfo;
            if (Physics.Raycast(point, Vector3.down, out hitInfo, 2000f, 1 << 21))
            {
                Debug.DrawLine(point, hitInfo.point, Color.red, 5f);

                GroundMarker gm = hitInfo.collider.gameObject.GetComponent<GroundMarker>();
                if (gm != null)
                {
                    Quaternion rotation = Quaternion.Euler(0, (float)(UnityEngine.Random.Range(0, 360)), 0);
                    Vector3 pos = hitInfo.point + this.Offset;

                    // The prefab is loaded only after a valid hit, so misses cost no load.
                    var g = (GameObject)Resources.Load(item);
                    GameObject obj;
                    //If it doesn't have a uLink NetworkView then it is just a normal object
                    if (g.uLinkNetworkView() == null)
                    {
                        //It is a local object, we own it

                        obj = (GameObject)UnityEngine.MonoBehaviour.Instantiate(g,
                            pos, rotation);
                    }
                    else
                    {
                        obj = Singleton<HNetworkManager>.Instance.NetInstantiate(uLink.NetworkPlayer.server, item, pos, rotation, GameManager.GetSceneTime());
                    }

                    // There is no ChildToSelf switch here; unparented results are always parented
                    // to this object.
                    if (obj != null && obj.transform.parent == null)
                        obj.transform.parent = transform;

                    return obj;
                }
            }
        }

        // Null after ten misses lets the caller skip recording a spawn.
        return null;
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
        Gizmos.color = Color.white;
    }
}
