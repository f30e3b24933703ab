/*
 * Seeds SpawnedList with every SpawnerTag object whose SpawnTypeName equals Tag, so those
 * pre-placed objects count toward the spawn limit.
 */
using Assets.Scripts.Core;
using System.Collections.Generic;
using UnityEngine;
using uLink;

public class MultiSpawnerTag : MultiSpawner
{
    public string Tag;

    protected override void FindObjects()
    {
        HasSearched = true;

        Dictionary<Transform, SpawnerTag>.Enumerator iterator = RefTrackedBehavior<SpawnerTag>.GetEnumerator();
        while (iterator.MoveNext())
        {
            if (iterator.Current.Value.SpawnTypeName == Tag)
            {
                SpawnedList.Add(iterator.Current.Value.gameObject);
            }
        }
    }
}
