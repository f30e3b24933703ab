/*
 * Keeps a heat value for each grid cell near players and tells registered consumers when cells
 * appear and expire. The Processor coroutine, started by Start, loops forever and works only on
 * the server or with IsDebug. Each pass snapshots the players and adds one to PlayersInFrame for
 * every cell in a square around each player. It then turns those counts into heat, cools every
 * cell by the elapsed time, and purges cells whose heat falls below 0. Finally it runs each
 * consumer in turn until that consumer reports done. The work is spread over frames with yields.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;


using UnityEngine;
using uLink;
using System;

using GridCoord = System.Int32;

[Pool(1000, false)]
public class PlayerActivityCell
{
    /// <summary>
    /// Integer cell id from CellManager; it is also this cell's key in PlayerActivityCells.
    /// </summary>
    public int Cell;
    public float Heat;
    /// <summary>
    /// Counts the player squares covering this cell since the last heating step, and is reset to 0
    /// once heat is applied.
    /// </summary>
    public int PlayersInFrame;
}

public class PlayerActivityGrid : Singleton<PlayerActivityGrid>
{

    public delegate void CellStatusChangeDelegate(PlayerActivityCell cell);


    public Dictionary<int, PlayerActivityCell> PlayerActivityCells;

    public float CoolPerSecond = 1f;
    public int PlayersPerFrame = 5;
    public float PlayerHeat = 10f;
    public float CellResolution = 50f;
    public float MaxHeatPerPlayer = 600f;
    public float HeatRadius = 100f;
    public float MinHeat = 60f;

    [System.NonSerialized] public GridManagerInt CellManager;

	private float _lastCool;
    private float _lastHeat;

    public bool IsDebug = false;

    /// <summary>
    /// Cell-id offsets for a square of cells around a player, added to the player's own cell id.
    /// </summary>
    private int[] _playerHeating;

    private readonly List<PlayerActivityCell> _removalList;


    public List<IActivityConsumer> Consumers;

    public PlayerActivityGrid()
    {
        _removalList = new List<PlayerActivityCell>();
        PlayerActivityCells = new Dictionary<int, PlayerActivityCell>(1000);
        Consumers = new List<IActivityConsumer>();
    }

    void InitializeGrid()
    {
        List<int> sizes = new List<int>();
        CellManager = new GridManagerInt(CellResolution, 0, 100000);

        // With HeatRadius 100 and a GRID_SIZE of 50 this gives 2, so the offsets cover a 5 by 5
        // square of 25 cells.
        int cellsInRadius = Mathf.CeilToInt(HeatRadius / CellManager.GRID_SIZE);
        for (int x = -cellsInRadius; x <= cellsInRadius; x++)
        {
            for (int y = -cellsInRadius; y <= cellsInRadius; y++)
            {
                sizes.Add(CellManager.GetOffset(x, y));
            }
        }

        _playerHeating = sizes.ToArray();

    }

    public void Start()
    {
        InitializeGrid();
		
        _lastCool = Time.time;
        StartCoroutine(Processor());
    }

    public IEnumerator Processor()
	{
	    var statManagerCache = new List<PlayerStatManager>();

        while (true)
        {
            if (!uLink.Network.isServer && !IsDebug)
            {
                yield return null;
                continue;
            }

            float heatAmount = Time.time - _lastHeat;
            _lastHeat = Time.time;

            var playerEnumerator = RefTrackedBehavior<PlayerStatManager>.GetEnumerator();

            // Players are copied first so the tracker's enumerator is never held open across the
            // yields below.
            statManagerCache.Clear();

            while (playerEnumerator.MoveNext())
            {
                statManagerCache.Add(playerEnumerator.Current.Value);
            }
            int frameCount = 0;

			for (int i = 0; i < statManagerCache.Count; i++)
            {
                var player = statManagerCache[i];
                if(player == null || player.Equals(null)) continue;

                try
                {
                    HeatPlayer(player);
                }
                catch (Exception e)
                {
                    Debug.LogError("Exception in activity grid: " + e.Message + " " + e.StackTrace);
                }
                // Yields after player 0 and then after every PlayersPerFrame-th player.
                // PlayersPerFrame must be positive, or the modulo throws.
                if (i % PlayersPerFrame == 0)
                    yield return null;
            }

            try
            {
                foreach (var pair in PlayerActivityCells)
                {
                    var cell = pair.Value;

                    if (cell.PlayersInFrame > 0)
                    {
                        // Occupied cells are raised to at least MinHeat before they grow.
                        cell.Heat = Mathf.Max(cell.Heat, MinHeat);
                    }

                    // Heat grows by players × PlayerHeat × elapsed seconds, capped at MinHeat +
                    // MaxHeatPerPlayer × players, and the outer Max never lowers heat already
                    // above that cap. Heat 60 with 2 players over 3 s gives 120 (cap 1260); heat
                    // 2000 with 1 player stays 2000.
                    float minimum = Mathf.Min(cell.Heat + cell.PlayersInFrame*PlayerHeat*heatAmount,
                        MinHeat + (MaxHeatPerPlayer*cell.PlayersInFrame));
                    cell.Heat = Mathf.Max(cell.Heat, minimum);
                    cell.PlayersInFrame = 0;
				}
			}
            catch (Exception e)
            {
                Debug.LogError("Exception in activity grid: " + e.Message + " " + e.StackTrace);
            }

            float coolAmount = (Time.time - _lastCool) * CoolPerSecond;
            _lastCool = Time.time;



            frameCount = 0;
			foreach (var pair in PlayerActivityCells)
            {
                frameCount++;
                var cell = pair.Value;
                // Heat floors at -1, and any cell below 0 is queued, because the Dictionary cannot
                // be changed while it is being enumerated.
                cell.Heat = Mathf.Max(-1, cell.Heat - coolAmount);
                if (cell.Heat < 0)
                {
                    _removalList.Add(cell);
                }
                if (frameCount % 1000 == 0)
                {
                    yield return null;
                    frameCount = 0;
                }
            }


            frameCount = 0;
            for (int i = 0; i < _removalList.Count; i++)
            {
                frameCount++;
                try
                {
                    var cell = _removalList[i];

                    // Each purge has its own try, so one failing consumer does not stop the other
                    // removals; the cell returns to the pool only after every consumer has seen
                    // it.
                    PlayerActivityCells.Remove(cell.Cell);

                    for (int j = 0; j < Consumers.Count; j++)
                    {
                        Consumers[j].OnCellExpired(cell);
                    }

                    ClassInstancePool.Instance.ReleaseInstanceExplicit(cell);
                }
                catch (Exception e)
                {
                    Debug.LogError("Exception in purge " + e.Message + " " + e.StackTrace);
                }
                if (frameCount % PlayersPerFrame == 0)
                {
                    yield return null;
                    frameCount = 0;
                }

            }

            _removalList.Clear();

            // Consumers run one at a time in list order; the next one is activated only after the
            // previous one reports IsDone.
            for (int i = 0; i < Consumers.Count; i++)
            {
                var consumer = Consumers[i];

                consumer.Activate();

                while (!consumer.IsDone())
                {
                    yield return null;
                }

            }

			



            yield return null;
        }
    }

    private void HeatPlayer(PlayerStatManager player)
    {
        if (!player.gameObject.activeInHierarchy) return;

        var playerPosition = player.Transform.position;
        var cell = CellManager.GetCell(playerPosition);

        for (int i = 0; i < _playerHeating.Length; i++)
        {
            // Neighbour ids come from adding offsets, so the heated area is a square rather than a
            // circle.
            HeatCell(cell + _playerHeating[i]);
        }

    }

    private void HeatCell(int cell)
    {
        PlayerActivityCell record;
        if (!PlayerActivityCells.TryGetValue(cell, out record))
        {
            // A new cell comes from the instance pool and is announced to every consumer before
            // its count is raised.
            record = ClassInstancePool.Instance.GetNewInstance<PlayerActivityCell>();
            PlayerActivityCells[cell] = record;
            record.Cell = cell;
            for (int i = 0; i < Consumers.Count; i++)
            {
                Consumers[i].OnCellActivated(record);
            }

        }
        record.PlayersInFrame++;
    }




    public void OnDrawGizmos()
    {
        if (PlayerActivityCells == null || CellManager == null || !IsDebug)
        {
			return;
        }

        foreach (var pair in PlayerActivityCells)
        {

            var cell = pair.Value;
            var loc = CellManager.GetCellCenter(cell.Cell);


            // Colour runs from blue to red as heat goes from 0 to 3 × MaxHeatPerPlayer, which is
            // 1800 with the defaults.
            Gizmos.color = Color.Lerp(Color.blue, Color.red, Mathf.InverseLerp(0, MaxHeatPerPlayer*3, cell.Heat));
            Gizmos.DrawCube(new Vector3(loc.x, 0, loc.y), new Vector3(CellManager.GRID_SIZE, 1, CellManager.GRID_SIZE));


        }

    }

    internal void Reset()
    {
        // Clears the cells without calling OnCellExpired or returning them to the pool, then
        // rebuilds the grid and restarts the coroutine through Start.
        StopAllCoroutines();
        PlayerActivityCells.Clear();
        Start();
    }
}
