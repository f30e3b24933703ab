/*
 * Labels a tracked object with a type name matched by MultiSpawnerTag.
 */
using UnityEngine;

public class SpawnerTag : RefTrackedBehavior<SpawnerTag>
{
    public string SpawnTypeName = "Undefined";
}
