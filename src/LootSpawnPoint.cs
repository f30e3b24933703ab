/*
 * Marks a loot spawn position, drawn in the editor as a unit wire cube gizmo.
 */
using UnityEngine;

public class LootSpawnPoint : RefTrackedBehavior<LootSpawnPoint>
{
    private void OnDrawGizmos()
    {
        Gizmos.DrawWireCube(transform.position, Vector3.one);
    }
}
