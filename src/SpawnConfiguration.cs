/*
 * Times the spawning of one prefab per activity cell and places each spawn on the ground below a
 * random point in the cell. ActivateCell schedules a first spawn for a cell whose configured rate
 * is positive, and DeActivateCell drops that schedule. UpdateCell, called with the current time,
 * spawns once the scheduled time has passed and then reschedules. The interval shrinks as the rate
 * grows.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpawnConfiguration
{
    public bool IsDebug;
    public float FastestSpawnRateSeconds = 60f;
    public GameObject Object;
    public Dictionary<int, int> CellSpawnRates;

    /// <summary>
    /// Only cells with an entry here can spawn. An entry exists from ActivateCell (with a positive
    /// rate) until DeActivateCell.
    /// </summary>
    private readonly Dictionary<int, float> _nextSpawnTimes = new Dictionary<int, float>();

    public void ActivateCell(PlayerActivityCell cell)
    {
        int rate;
        if (CellSpawnRates != null && CellSpawnRates.TryGetValue(cell.Cell, out rate) && rate > 0)
        {
            _nextSpawnTimes[cell.Cell] = Time.time + GetInterval(rate);
        }
    }

    public void DeActivateCell(PlayerActivityCell cell)
    {
        _nextSpawnTimes.Remove(cell.Cell);
    }

    public bool UpdateCell(PlayerActivityCell cell, float time)
    {
        float nextSpawn;
        if (Object == null || !_nextSpawnTimes.TryGetValue(cell.Cell, out nextSpawn) || time < nextSpawn)
        {
            return false;
        }

        // The next time is scheduled before the raycast, so a miss still waits a full interval
        // before the next try.
        _nextSpawnTimes[cell.Cell] = time + GetInterval(CellSpawnRates[cell.Cell]);

        GridManagerInt grid = Singleton<PlayerActivityGrid>.Instance.CellManager;
        Vector2 center = grid.GetCellCenter(cell.Cell);
        // Picks a random point within half a grid cell of the center. The ray starts at y=1000 and
        // reaches 2000 down, so it finds ground between y=1000 and y=-1000.
        Vector2 offset = Random.insideUnitCircle * grid.GRID_SIZE * 0.5f;
        Vector3 origin = new Vector3(center.x + offset.x, 1000f, center.y + offset.y);

        RaycastHit hit;
        if (!Physics.Raycast(origin, Vector3.down, out hit, 2000f, LayerMaskManager.TerrainAndConstructions))
        {
            return false;
        }

        Quaternion rotation = Quaternion.Euler(0f, Random.Range(0f, 360f), 0f);
        Singleton<HNetworkManager>.Instance.NetInstantiate(Object.name, hit.point, rotation, GameManager.GetSceneTime());
        return true;
    }

    private float GetInterval(int rate)
    {
        // Worked example with the default 60 s: rate 100 gives 60 s, rate 50 gives 120 s, and rate
        // 1 gives 6000 s. Rates above 100 act as 100.
        return FastestSpawnRateSeconds * 100f / Mathf.Clamp(rate, 1, 100);
    }
}
