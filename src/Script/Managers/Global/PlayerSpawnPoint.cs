/*
 * Registers each enabled spawn point in a shared static list, and GetRandomInstance picks one
 * uniformly, returning null when none are enabled. As an ISpawnPoint, it spawns at its transform's
 * position and accepts every player. It reports a fixed priority of 1 and is never visible to any
 * player.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerSpawnPoint : MonoBehaviour, ISpawnPoint
{
    private static readonly List<PlayerSpawnPoint> _instances = new List<PlayerSpawnPoint>();

    public static ISpawnPoint GetRandomInstance()
    {
        if (_instances.Count == 0)
        {
            return null;
        }
        // Random.Range with int arguments excludes the upper bound, so the index stays within 0 to
        // Count-1.
        return _instances[Random.Range(0, _instances.Count)];
    }

    private void OnEnable()
    {
        // OnEnable and OnDisable keep the list in step with the enabled instances, so a disabled
        // point is never picked.
        _instances.Add(this);
    }

    private void OnDisable()
    {
        _instances.Remove(this);
    }

    public byte GetSpawnPriority()
    {
        return 1;
    }

    public Vector3 GetSpawnPosition()
    {
        return transform.position;
    }

    public bool CanSpawnPlayer(PlayerIdentity identity)
    {
        return true;
    }

    public void OnPlayerSpawned(PlayerIdentity playerIdentity)
    {
    }

    public bool IsVisibleTo(PlayerIdentity identity)
    {
        return false;
    }

    public string GetSpawnLabel()
    {
        return name;
    }

    public float GetMarkerPercentage()
    {
        return 0f;
    }

    public string GetMarkerIconName()
    {
        return string.Empty;
    }
}
