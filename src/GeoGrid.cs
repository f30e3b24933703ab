/*
 * Buckets tracked objects into square cells on the XZ plane and answers which cells, and which
 * object ids, lie near a point. Register assigns an integer id, puts it in the pooled id list of
 * the cell under the object's cached position, and subscribes to PositionChanged so
 * UpdateObjectPosition moves the id whenever the object crosses into another cell. Three
 * dictionaries must stay in step: id to cell, cell to id list, and id to object. A cell whose list
 * becomes empty has that list returned to ClassInstancePool and its key removed, so only occupied
 * cells are stored.
 */
using System.Collections.Generic;
using System.Linq;
using uLink;
using UnityEngine;

[Pool(PooledIntList.LIST_ALLOC_SIZE, false)]
public class PooledIntList : List<int>
{
    protected const int LIST_ALLOC_SIZE = 500;

    public PooledIntList(int capacity) : base(capacity)
    {
    }

    /// <summary>
    /// Preallocates LIST_ALLOC_SIZE (500) slots, so a cell holds that many ids before its list has
    /// to grow.
    /// </summary>
    public PooledIntList() : base(LIST_ALLOC_SIZE)
    {
    }
}

public class GeoGrid
{
    /// <summary>
    /// Static, so it is shared by every GeoGrid and replaced by each constructor; RangeCull clears
    /// and refills it, so a returned result is overwritten by the next RangeCull on any grid.
    /// </summary>
    private static List<PooledIntList> _rangeCullBuffer;
    
    private readonly float _cellSize;
    private readonly Dictionary<int, GridPos> _positionHistory;
    private readonly Dictionary<GridPos, PooledIntList> _trackedObjects;
    private readonly Dictionary<int, ITrackedObject> _uidMappings;

    private ClassInstancePool _classInstancePool;
    private Queue<int> _disposedUIDs;

    private int _lastAllocatedUID;

    public GeoGrid(float cellSize)
    {
        _cellSize = cellSize;
        _positionHistory = new Dictionary<int, GridPos>();
        _trackedObjects = new Dictionary<GridPos, PooledIntList>(new GridPosComparerComparer());
        _uidMappings = new Dictionary<int, ITrackedObject>();
        _rangeCullBuffer = new List<PooledIntList>();
        _disposedUIDs = new Queue<int>();
        // The first id handed out is int.MinValue + 2. The counter only reaches int.MinValue after
        // wrapping past int.MaxValue, which is the case checked below.
        _lastAllocatedUID = int.MinValue + 1;
        _classInstancePool = ClassInstancePool.Instance;
    }

    public int Register(ITrackedObject trackingObject)
    {
        int uid;
        if (_disposedUIDs.Count > 0)
        {
            uid = _disposedUIDs.Dequeue();
        }
        else
        {
            uid = ++_lastAllocatedUID;
        }

        // Registration still goes ahead after this error is logged.
        if (uid == int.MinValue)
        {
            Debug.LogError("Something went wrong with assigning a UID!", trackingObject.GetGameObject());
        }
        

        // A zero offset puts the cell grid at the world origin: with cellSize 10, position (-3, y,
        // 25) falls in cell (-1, 2).
        GridPos objectPos = new GridPos(trackingObject.GetCachedPosition(), Vector3.zero, _cellSize);

        if (!_trackedObjects.ContainsKey(objectPos))
        {
            _trackedObjects[objectPos] = _classInstancePool.GetNewInstance<PooledIntList>();
        }

        _trackedObjects[objectPos].Add(uid);
        // Dictionary.Add throws if the id is already present, and the id has already been appended
        // to the cell list by then.
        _positionHistory.Add(uid, objectPos);
        _uidMappings.Add(uid, trackingObject);

        // From here on, position changes drive the cell moves; Deregister removes this handler.
        trackingObject.PositionChanged += UpdateObjectPosition;

        return uid;
    }

    public void Deregister(int trackedId, ITrackedObject trackingObject)
    {
        // The handler is detached first, so it is gone even when one of the checks below returns
        // early.
        trackingObject.PositionChanged -= UpdateObjectPosition;
        GridPos gridPos;
        if (!_positionHistory.TryGetValue(trackedId, out gridPos))
        {
            Debug.LogWarning($"Tried to deregister without anything in the position history!", trackingObject.GetGameObject());
            return;
        }

       
        _positionHistory.Remove(trackedId);
        if (!_trackedObjects[gridPos].Remove(trackedId))
        {
            Debug.Log("Didn't find object in all tracking grid cell");
            return;

        }
        if (!_uidMappings.Remove(trackedId))
        {
            Debug.Log("Didn't find object in uid mappings");
            return;
        }

        trackingObject.ResetUID();

        // The list is looked up again after the removal, so an empty cell is released to the pool
        // and dropped from the keys seen by RangeCull and GetGridPosArray.
        PooledIntList list = _trackedObjects[gridPos];

        if (list.Count == 0)
        {
            _classInstancePool.ReleaseInstance(list);
            _trackedObjects.Remove(gridPos);
        }
    }
    
    private void UpdateObjectPosition(ITrackedObject trackedObject)
    {
        // The id comes from the object itself and has to match the id Register returned, or the
        // history lookup fails.
        int uid = trackedObject.GetUID();
        GridPos position = new GridPos(trackedObject.GetCachedPosition(), Vector3.zero, _cellSize);

        GridPos previosGridPos;
        if(!_positionHistory.TryGetValue(uid, out previosGridPos))
        {
            Debug.LogError(string.Format("Tried to get position histry for object with UID {0} but none was found.", uid), trackedObject.GetGameObject());
            return;
        }

        // A move inside the same cell changes nothing.
        if(position.X == previosGridPos.X && position.Y == previosGridPos.Y)
        {
            return;
        }

        // The target cell list is created before the id moves, so both lists exist during the
        // swap.
        if (!_trackedObjects.ContainsKey(position))
        {
            _trackedObjects.Add(position, _classInstancePool.GetNewInstance<PooledIntList>());
        }

        // The old list is kept so it can still be released after its dictionary key is removed.
        var list = _trackedObjects[previosGridPos];
        
        _trackedObjects[previosGridPos].Remove(uid);
        _trackedObjects[position].Add(uid);

        _positionHistory[uid] = position;

        if (list.Count == 0)
        {
            _classInstancePool.ReleaseInstance(list);
            _trackedObjects.Remove(previosGridPos);
        }
    }

    /// <summary>
    /// The range is in cells. range 3 scans a 5x5 square (offset ±2) and keeps cells with squared
    /// distance up to 9, which is all 25. range 4 scans 7x7 with limit 16: offset (3,2) at 13 is
    /// kept, corner (3,3) at 18 is skipped. range 0 or 1 gives a 3x3 square with limit 2, diagonals
    /// included.
    /// </summary>
    public List<PooledIntList> RangeCull(Vector3 position, int range)
    {
        GridPos gridPos = new GridPos(position, Vector3.zero, _cellSize);

        int adjustedRangeAmount = range - 1;
        if (adjustedRangeAmount < 1)
            adjustedRangeAmount = 1;

        float adjustedSqrdSearchRange = range * range;
        if (adjustedSqrdSearchRange < 2.0f)
            adjustedSqrdSearchRange = 2.0f;

        _rangeCullBuffer.Clear();

        for (int i = -adjustedRangeAmount; i <= adjustedRangeAmount; i++)
        {
            for (int j = -adjustedRangeAmount; j <= adjustedRangeAmount; j++)
            {
                GridPos currentCellPosition = new GridPos(gridPos.X + i, gridPos.Y + j);
                float distance = GridPos.RealDistanceSqrd(gridPos, currentCellPosition);

                if (distance > adjustedSqrdSearchRange)
                    continue;

                PooledIntList value;
                if (_trackedObjects.TryGetValue(currentCellPosition, out value) && value != null)
                {
                    // The lists added are the grid's own cell lists, so changing them changes the
                    // grid.
                    _rangeCullBuffer.Add(_trackedObjects[currentCellPosition]);
                }
            }
        }

        return _rangeCullBuffer;
    }

    public GridPos[] GetGridPosArray()
    {
        // A snapshot of the occupied cells.
        return _trackedObjects.Keys.ToArray();
    }

    public int GetPopulation(GridPos position)
    {
        if (!_trackedObjects.ContainsKey(position))
        {
            return 0;
        }
        return _trackedObjects[position].Count;
    }

    public ITrackedObject FindByUID(int uid)
    {
        if (UIDExists(uid))
        {

            return _uidMappings[uid];
        }

        return null;
    }

    public bool UIDExists(int uid)
    {
        // An id mapped to a null object also counts as absent.
        if (_uidMappings.ContainsKey(uid) && !Equals(_uidMappings[uid], null))
        {
            return true;
        }
        return false;
    }


    /// <summary>
    /// Walks every id in every cell, so the cost grows with the total number of tracked objects;
    /// the matches come back typed as ITrackedObject.
    /// </summary>
    public List<ITrackedObject> FindAllByType<T>() where T : class, ITrackedObject
    {
        var ret = new List<ITrackedObject>();

        foreach (var cellKVP in _trackedObjects)
        {
            for (int i = 0; i < cellKVP.Value.Count; i++)
            {
                int uid = cellKVP.Value[i];
                var obj = FindByUID(uid);

                if (obj is T)
                {
                    ret.Add(obj);
                }
            }
        }

        return ret;
    }

    public List<int> GetTrackedObjectsInCell(GridPos gridPos)
    {
        // Unlike GetPopulation, this throws KeyNotFoundException for an unoccupied cell; it
        // returns the grid's own list.
        return _trackedObjects[gridPos];
    }

    public void Dispose()
    {
        _classInstancePool.ReleaseAllOfType<PooledIntList>();
    }
}
