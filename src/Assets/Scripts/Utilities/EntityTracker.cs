/*
 * Indexes tracked objects in a GeoGrid of square cells CellSize wide; Register returns the UID
 * used to look objects up and to deregister them. Neighbour queries cull whole cells around a
 * position, then drop stale UIDs and null or destroyed objects, and keep those within range by
 * cached position. Both filtered queries return shared buffers that the next call or any
 * Deregister clears, so callers must copy results they keep.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EntityTracker : Singleton<EntityTracker>
{
	private GeoGrid _geoGrid;

	public float CellSize = 50f;

	private readonly List<KeyValuePair<float, ITrackedObject>> _sortBuffer;
	private readonly List<ITrackedObject> _unSortedBuffer;

	public bool IsDebug;

    private DuplicateKeyComparer _comparer;

	public EntityTracker()
	{
		_sortBuffer = new List<KeyValuePair<float, ITrackedObject>>();
		_unSortedBuffer = new List<ITrackedObject>();
	    _comparer = new DuplicateKeyComparer();
	}

	public Vector2 Offset
	{
		get
		{
			return new Vector2(CellSize / 2, CellSize / 2);
		}
	}

	private void Start()
	{
		Reinitalize();
	}

	/// <summary>
	/// Disposes the old grid and builds one with the current CellSize; registrations held by the
	/// old grid aren't moved over.
	/// </summary>
	public void Reinitalize()
	{
		if (_geoGrid != null)
		{
			_geoGrid.Dispose();
		}
		_geoGrid = new GeoGrid(CellSize);
	}

	public List<PooledIntList> GetNearestNeighboursRaw(Vector3 position, float range)
	{
		// Cell radius is ceil(range / CellSize), so range 120 with 50-unit cells gives 3; results
		// are not filtered by distance.
		return _geoGrid.RangeCull(position, Mathf.CeilToInt(range/CellSize));
	}

	public List<KeyValuePair<float, ITrackedObject>> GetNearestNeighbours(Vector3 position, float range)
	{
		// Uses one more ring of cells than the raw query, so range 120 gives 4, before filtering
		// by exact distance.
		var allNeighboursOrdered = _geoGrid.RangeCull(position, Mathf.CeilToInt(range / CellSize) + 1);

		_sortBuffer.Clear();

		for (int i = 0; i < allNeighboursOrdered.Count; i++)
		{
			var currentList = allNeighboursOrdered[i];
			for (int j = 0; j < currentList.Count; j++)
			{
                if (!_geoGrid.UIDExists(currentList[j]))
                {
                    continue;
                }
				var trackedObject = _geoGrid.FindByUID(currentList[j]);
			    // Equals(null) also catches destroyed Unity objects behind the interface.
			    if (trackedObject == null || trackedObject.Equals(null))
			    {
                    continue;
                }

				if (trackedObject.GetGameObject() == null)
				{
					continue;
				}

				var dist = Vector3.Distance(position, trackedObject.GetCachedPosition());
				// Keeps only objects strictly inside range, while the unsorted query also keeps
				// objects exactly at range.
				if (dist < range)
				{
					_sortBuffer.Add(new KeyValuePair<float, ITrackedObject>(dist,trackedObject)); 
				}
			}
		}
        _sortBuffer.Sort(_comparer);
		return _sortBuffer;
	}

	public List<ITrackedObject> GetNearestNeighboursUnsorted(Vector3 position, float range)
	{
		var allNeighboursOrdered = _geoGrid.RangeCull(position, Mathf.CeilToInt(range / CellSize) + 1);

		_unSortedBuffer.Clear();

		for (int i = 0; i < allNeighboursOrdered.Count; i++)
		{
			var currentList = allNeighboursOrdered[i];
			for (int j = 0; j < currentList.Count; j++)
			{
				if (!_geoGrid.UIDExists(currentList[j]))
				{
					continue;
				}
				var trackedObject = _geoGrid.FindByUID(currentList[j]);
				if (trackedObject == null || trackedObject.Equals(null))
				{
					continue;
				}

				if (trackedObject.GetGameObject() == null)
				{
					continue;
				}

				var dist = Vector3.Distance(position, trackedObject.GetCachedPosition());
				if (dist <= range)
				{
					_unSortedBuffer.Add(trackedObject);
				}
			}
		}
		return _unSortedBuffer;
	}

	public int Register(ITrackedObject trackedObject)
	{
		return _geoGrid.Register(trackedObject);
	}

	public void Deregister(int trackedId, ITrackedObject trackedObject)
	{
		if (_geoGrid != null)
		{
			_geoGrid.Deregister(trackedId, trackedObject);
		}
		
		_unSortedBuffer.Clear();
		_sortBuffer.Clear();	
	}

    public ITrackedObject GetObjectByUID(int uid)
    {
        return _geoGrid.FindByUID(uid);
    }

    public T GetObjectByUID<T>(int uid) where T : class, ITrackedObject
    {
        var obj = _geoGrid.FindByUID(uid);
        // Returns null when the object isn't a T.
        if (obj is T)
        {
            return obj as T;
        }
        return null;
    }

	public GridPos GetGridPos(Vector3 position)
	{
		return new GridPos(position, Offset, CellSize);
	}
}
