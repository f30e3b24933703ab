/*
 * Keeps the set of registered spawn points, chooses where a player respawns, and sends each player
 * the map markers they may see. GetRespawnPoint prefers the highest-priority point the player may
 * spawn at and falls back to a random PlayerSpawnPoint. SyncClient writes the visible markers into
 * a pooled stream and sends it to the client RPC handled by PlayerSpawnManagerClient.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerSpawnManager : Singleton<PlayerSpawnManager>
{
    private readonly HashSet<ISpawnPoint> _spawnPoints;

    private PlayerSpawnManager()
    {
        _spawnPoints = new HashSet<ISpawnPoint>();
    }

    public ISpawnPoint GetRespawnPoint(PlayerIdentity identity)
    {
        var spawnPointType = GetSpawnStake(identity);
        return spawnPointType == null ? GetRandomPlayerSpawnPoint() : spawnPointType;
    }

    public ISpawnPoint GetSpawnStake(PlayerIdentity identity)
    {
        ISpawnPoint point = null;
        // Starting at 0 and comparing with a strict greater-than means a priority-0 point is never
        // chosen. On ties, the first point in HashSet iteration order wins, and that order is not
        // defined.
        byte highestPriority = 0;

        foreach (var spawnPoint in _spawnPoints)
        {
            // The Equals(null) test catches Unity objects that have been destroyed: the interface
            // reference is not null, but Unity's overridden Equals reports them as null.
            if (spawnPoint == null || spawnPoint.Equals(null))
            {
                Debug.LogWarning("Spawn point was null?");
                continue;
            }

            if (!spawnPoint.CanSpawnPlayer(identity))
                continue;

            var spawnPriority = spawnPoint.GetSpawnPriority();

            if (spawnPriority > highestPriority)
            {
                point = spawnPoint;
                highestPriority = spawnPriority;
            }
        } 

        return point;
    }

    public ISpawnPoint GetRandomPlayerSpawnPoint()
    {
        return PlayerSpawnPoint.GetRandomInstance();
    }

    public void RegisterSpawnPoint(ISpawnPoint spawnPoint)
    {
        _spawnPoints.Add(spawnPoint);
    }

    public void DeregisterSpawnPoint(ISpawnPoint spawnPoint)
    {
        _spawnPoints.Remove(spawnPoint);
    }

    public void SyncClient(uLink.NetworkPlayer networkPlayer)
    {
        if(!uLink.Network.isServer)
            return;

        var identity = GameManager.Instance.GetIdentity(networkPlayer);

        if (identity == null)
        {
            Debug.LogError("Identity was null!");
            return;
        }

        var playerInfoStream = HNetworkManager.Instance.BitStreamPool.GetStream(false, 29);
        var spawnPointList = new List<ISpawnPoint>();

        int count = 0;
        foreach (ISpawnPoint spawnPoint in _spawnPoints)
        {
            // Only points the player can see and with a priority above 1 become markers.
            if (spawnPoint != null && spawnPoint.IsVisibleTo(identity) && spawnPoint.GetSpawnPriority() > 1)
            {
                spawnPointList.Add(spawnPoint);
            }
        }

        // The count written first is the number of marker records that follow: the listed points
        // plus one if the player has a shack.
        count += spawnPointList.Count;

        var shack = ShackDynamicServer.GetPlayerShack(identity);

        if (shack != null)
        {
            count++;
        }

        playerInfoStream.Stream.WriteInt32(count);

        for (int i = 0; i < spawnPointList.Count; i++)
        {
            var spawnPoint = spawnPointList[i];

            if (spawnPoint == null || !spawnPoint.IsVisibleTo(identity))
                continue;

            WriteMarkerInfo(playerInfoStream, spawnPoint.GetSpawnLabel(), spawnPoint.CanSpawnPlayer(identity), spawnPoint.GetSpawnPosition(), spawnPoint.GetMarkerPercentage(), spawnPoint.GetMarkerIconName());
        }

        if (shack != null)
        {
            // The shack is always passed as not spawnable, so its label never gets the "[SPAWN] "
            // prefix.
            WriteMarkerInfo(playerInfoStream, shack.GetSpawnLabel(), false, shack.GetSpawnPosition(), shack.GetMarkerPercentage(), shack.GetMarkerIconName());
        }
        
        RPCS("RPCBeaconMarkerSyncClient", identity.ConnectedSession.Player, true, playerInfoStream);
    }

    /// <summary>
    /// Each marker record is written as position, label, a fill byte, then the icon name.
    /// </summary>
    private void WriteMarkerInfo(BitStreamPooled stream, string label, bool isSpawn, Vector3 position, float markerPercentage, string iconName)
    {
        stream.Stream.WriteVector3(position);
        stream.Stream.WriteString(isSpawn ? string.Format("[SPAWN] {0}", label) : label);
        // The percentage is clamped to 0–1 and scaled to a byte, and the cast truncates: 0.5 gives
        // 127.5, which becomes 127.
        stream.Stream.WriteByte((byte) (Mathf.Clamp01(markerPercentage) * 255));
        stream.Stream.WriteString(iconName);
    }
}
