/*
 * Picks detail levels for tracked vehicles around the object this is attached to, splitting the
 * work over two background threads and a main-thread coroutine. One thread gathers every tracked
 * SimpleVehicleLOD about once a second into a shared list. The other sorts that list every 100 ms
 * by priority relative to the position Update last stored, then copies it into a read list. The
 * coroutine walks the read list every 0.1 s and lets each entry choose its level against the
 * running cost. OnDestroy clears the flag that both thread loops test.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;

public class PlayerOwnerLODManager : MonoBehaviour
{
	private Vector3 _lastPos;
	
	/// <summary>
	/// Replaced in Awake from the options, and later pushed in again by OptionsManager when options
	/// change.
	/// </summary>
	public int Budget = 100;
	
	[Tooltip("Under heavy load the LOD system attempts to draw this many as a ratio of HI/LOW")]
	[Range(0f,1f)]
	public float HighLODBias = 0.3f;
	
	/// <summary>
	/// Touched only by the gathering thread, so it needs no lock.
	/// </summary>
	private List<IPriorityLOD> _LODables = new List<IPriorityLOD>(1000);
	
	/// <summary>
	/// Shared by both threads and guarded by _sortLock, so the sorter never sees a half-filled
	/// list.
	/// </summary>
	private List<IPriorityLOD> _sortingList = new List<IPriorityLOD>(1000);
	
	/// <summary>
	/// Guarded by _readLock, the only lock the coroutine takes, so it waits only while the copy is
	/// made and not during the sort.
	/// </summary>
	private List<IPriorityLOD> _sortedList = new List<IPriorityLOD>(1000);
	
	private UnityEngine.Object _sortLock = new UnityEngine.Object();
	
	private UnityEngine.Object _readLock = new UnityEngine.Object();

	/// <summary>
	/// Volatile so the background loops see the write made by OnDestroy on the main thread.
	/// </summary>
	private volatile bool _running = true;

	void Awake()
	{
		Budget = Singleton<OptionsManager>.Instance.CurrentOptions.Graphics.DynamicLODBudget;
		HighLODBias = Singleton<OptionsManager>.Instance.CurrentOptions.Graphics.DynamicLODBias;

		Loom.StartSingleThread(BuildLODListThreaded,System.Threading.ThreadPriority.Normal,true);
		Loom.StartSingleThread(SortLODListThreaded,System.Threading.ThreadPriority.Normal,true);
		
		StartCoroutine(SetLODLevels());
	}
	
	private void BuildLODListThreaded()
	{
	 	while (_running)
		{
		var en = RefTrackedBehavior<SimpleVehicleLOD>.GetEnumerator();
		_LODables.Clear();
		
		while (en.MoveNext())
		{
			_LODables.Add(en.Current.Value);
		}
		en.Dispose();
		
		lock (_sortLock)
		{
			_sortingList.Clear();
			_sortingList.AddRange(_LODables);
		}
		Thread.Sleep(1000);
		}
	}
	
	private void SortLODListThreaded()
	{
		PriorityComparer p = new PriorityComparer();
		
		Thread.Sleep(100);
		while(_running)
		{
			// The position is read once per pass, so every comparison in one sort uses the same
			// point.
			p.RelativePosition = _lastPos;
			lock (_sortLock)
			{
				_sortingList.Sort(p);
				
				// Locks are always taken as _sortLock then _readLock, and the coroutine holds only
				// _readLock.
				lock (_readLock)
				{
					_sortedList.Clear();
					_sortedList.AddRange(_sortingList);
				}
			}
	
			Thread.Sleep(100);
		}
	}
	
	void Update()
	{
		_lastPos = transform.position;
	}

	void OnDestroy()
	{
		_running = false;
	}
	
	void BetterThread()
	{
	}
	
	void GetVehicles()
	{
		var en = RefTrackedBehavior<SimpleVehicleLOD>.GetEnumerator();
		
		while (en.MoveNext())
		{
			_LODables.Add(en.Current.Value);
		}
		en.Dispose();
	}
	
	IEnumerator SetLODLevels()
	{
		WaitForSeconds timer = new WaitForSeconds(0.1f);
		
		while (true)
		{
			int cost = 0;
			
			lock(_readLock)
			{
			for(int i = 0; i < _sortedList.Count; i++)
			{
				IPriorityLOD t = _sortedList[i];
				
				// Each SetLOD gets the cost spent by the entries ahead of it, the budget, the
				// bias, its rank and the list size, and returns what it adds. For example, with a
				// budget of 100 and three entries each returning 40, the third sees a cost of 80
				// already spent.
				cost += t.SetLOD(cost,Budget,HighLODBias,i,_sortedList.Count);
			}
			}
			
			yield return timer;
		}
	}
	
	
}

public class PriorityComparer : IComparer<IPriorityLOD>
{
	public Vector3 RelativePosition;
	
	public int Compare(IPriorityLOD x, IPriorityLOD y)
	{
		// Ascending order, so entries with a lower priority value sort first and are handed the
		// budget first.
		return x.GetPriority(RelativePosition) - y.GetPriority(RelativePosition);
	}
}
