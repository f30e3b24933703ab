/*
 * Spreads SlowUpdate calls over many frames. Each registered ISlowUpdatable gets a pooled
 * LoadBalancerItem, and Update cycles through three states: 0 applies queued removals, 1 applies
 * queued additions and takes a fresh enumerator, and 2 sweeps the dictionary a slice per frame
 * within a cost budget. When a sweep ends, the cycle starts again at 0. RegisterItem and
 * DeRegisterItem only queue changes, so the dictionary is never modified while a sweep is under
 * way. An optional per-type performance record collects costs during a sweep and becomes readable
 * through Dump once the sweep completes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using uLink;
using UnityEngine;

public class LoadBalancerItem
{
	public ISlowUpdatable Item;
	public double LastUpdate;
	public double TargetRate;
}
/// <summary>
/// Holds the accumulated SlowUpdate cost and call count for one type-and-object key over one full
/// sweep.
/// </summary>
public class LoadBalancerPerformanceFrame
{
	public float TotalCost;
	public int Calls;
	public override string ToString()
	{
		return string.Format("Cost: {0}\tCalls: {1}", TotalCost, Calls);
	}
}
public class LoadBalancer : Singleton<LoadBalancer>
{
	/// <summary>
	/// RunFrame overwrites this from the server config on every run frame, so the inspector value
	/// lasts only until the first sweep frame.
	/// </summary>
	public float FrameBudget = 100;

	private readonly Dictionary<ISlowUpdatable, LoadBalancerItem> _currentList;
	private readonly List<ISlowUpdatable> _unRegisterList;
	private readonly List<ISlowUpdatable> _registerList;

	/// <summary>
	/// Marks the current sweep position. It is replaced after every add phase and in Clear, because
	/// a Dictionary enumerator becomes invalid once the dictionary changes.
	/// </summary>
	private Dictionary<ISlowUpdatable, LoadBalancerItem>.Enumerator _enumerator;
	[SerializeField]
	private int _nextState;

	/// <summary>
	/// Gives sweeps per second, measured over the last complete sweep: a sweep lasting 0.25 s gives
	/// 4.
	/// </summary>
	public double CycleRate;

	private double _startTime;

	private Dictionary<string, LoadBalancerPerformanceFrame> _perfCache;
	private Dictionary<string, LoadBalancerPerformanceFrame> _lastPerfCache;
	public bool MonitorPerformance = false;

	public LoadBalancer()
	{
		_currentList = new Dictionary<ISlowUpdatable, LoadBalancerItem>();
		_enumerator = _currentList.GetEnumerator();
		_unRegisterList = new List<ISlowUpdatable>();
		_registerList = new List<ISlowUpdatable>();

		_perfCache = new Dictionary<string, LoadBalancerPerformanceFrame>();
		_lastPerfCache = new Dictionary<string, LoadBalancerPerformanceFrame>();

		// The object starts in the run state with an enumerator over the empty dictionary, so the
		// first RunFrame ends a sweep at once and moves into the remove and add phases.
		_nextState = 2;
	}

	public override void Awake()
	{
		base.Awake();
		MonitorPerformance = false;
	}

	public string Dump()
	{
		if (!MonitorPerformance)
		{
			return "You need to enable Monitoring Performance";
		}
		if (_lastPerfCache == null)
		{
			return "Please wait a few seconds!";
		}
		StringBuilder sb = new StringBuilder("Loadbalancer Info:");
		sb.AppendLine("Cycle rate: " + CycleRate);
		sb.AppendLine("Frame budget: " + FrameBudget);
		sb.AppendLine("FPS: " + DumpFPS.Instance.GetFPS());
		// Sorting by TotalCost, highest first, puts the most expensive entries at the top of the
		// report.
		var query = _lastPerfCache.OrderByDescending(pair => pair.Value.TotalCost);
		foreach (var pair in query)
		{
			sb.AppendLine(pair.ToString());
		}
		return sb.ToString();
	}

	private string GetTypeKey(LoadBalancerItem lbi)
	{
		// The key combines the behaviour's type with its GameObject name, so objects of the same
		// type with different names are recorded separately.
		return string.Format("{0}-{1}", lbi.Item.GetBehavior().GetType(), lbi.Item.GetBehavior().gameObject.name);
	}

	private void RunFrame()
	{
		double time = uLink.NetworkTime.localTime;

		float budgetCost = 0;

		FrameBudget = GameManager.Instance.ServerConfig.FrameBudget;

		//itterate over every entry until we go out of budget
		while (budgetCost < FrameBudget)
		{
			if (_enumerator.MoveNext())
			{
				var current = _enumerator.Current.Value;
				// Items that compare equal to null are not updated; they are queued and dropped in
				// the next remove phase.
				if (!current.Item.Equals(null))
				{
					// An item runs only while its behaviour is active and enabled and after more
					// than TargetRate seconds have passed. SlowUpdate receives the elapsed seconds
					// and returns a cost, which counts against the frame budget.
					if (current.Item.GetBehavior().isActiveAndEnabled && current.LastUpdate + current.TargetRate < time)
					{
						try
						{
							float cost = current.Item.SlowUpdate((float)(time - current.LastUpdate));

							if (MonitorPerformance)
							{
								string key = GetTypeKey(current);
								if (!_perfCache.ContainsKey(key))
								{
									_perfCache[key] = new LoadBalancerPerformanceFrame();
								}
								//update perf cache
								if (budgetCost + cost > FrameBudget)
								{
									// When this call crosses the budget, only the overshoot is
									// recorded: with a budget of 100, 90 already spent and a cost
									// of 15, the record gains 5.
									_perfCache[key].TotalCost += budgetCost + cost - FrameBudget;
								}
								else
								{
									_perfCache[key].TotalCost += cost;
								}
								_perfCache[key].Calls++;
							}

							budgetCost += cost;
							current.LastUpdate = time;
						}
						catch (Exception e)
						{
						    Debug.LogError("Exception in SlowUpdate: " + e.Message + "\n" + e.StackTrace, current.Item.GetBehavior());
							// Rethrowing leaves the enumerator past this item and its LastUpdate
							// unchanged, so the next frame continues with the following item and
							// this one is tried again next sweep.
							throw;
						}

					}
				}
				else
				{
					_unRegisterList.Add(current.Item);
				}
				//ensure we always interate each item
				budgetCost += 1;
			}
			else
			{
				// At the end of the sweep, this records the rate, swaps in the finished
				// performance record and hands over to the remove phase.
				CycleRate = 1 / (uLink.NetworkTime.localTime - _startTime);
				if (MonitorPerformance)
				{
					_lastPerfCache = _perfCache;
					_perfCache = new Dictionary<string, LoadBalancerPerformanceFrame>();
				}
				_nextState = 0;
				return;
			}
		}
	}

	public void Update()
	{
		double time = uLink.NetworkTime.localTime;
		// States advance from 0 to 1 to 2, and RunFrame returns to 0, so queued changes are
		// applied only between sweeps, one phase per frame.
		if (_nextState == 0) //do removing updates
		{
			for (int i = 0; i < _unRegisterList.Count; i++)
			{
				LoadBalancerItem lbi;
				if (_currentList.TryGetValue(_unRegisterList[i], out lbi))
				{
					_currentList.Remove(_unRegisterList[i]);
					// Clearing Item before release stops the pooled record from keeping the object
					// referenced.
					lbi.Item = null;
					Singleton<ClassInstancePool>.Instance.ReleaseInstance(lbi);
				}
			}
			_unRegisterList.Clear();
			_nextState++;
		}
		else if (_nextState == 1) //do add updates
		{
			for (int i = 0; i < _registerList.Count; i++)
			{
				var item = _registerList[i];
				var newEntry = Singleton<ClassInstancePool>.Instance.GetNewInstance<LoadBalancerItem>();
				newEntry.Item = item;
				newEntry.LastUpdate = time;
				// For example, 4 thinks per second gives 0.25 s between updates. Setting
				// LastUpdate to now delays the first call by one interval.
				newEntry.TargetRate = 1 / item.GetThinksPerSecond();
				_currentList[item] = newEntry;
			}
			_registerList.Clear();
			_enumerator = _currentList.GetEnumerator();
			_startTime = uLink.NetworkTime.localTime;
			_nextState++;
		}
		else if (_nextState == 2)
		{
			RunFrame();
		}
	}

	public void RegisterItem(ISlowUpdatable item)
	{
		// If the item is in the dictionary and pending removal, this cancels the removal and the
		// item stays registered.
		_unRegisterList.Remove(item); //allow for WAY quick remove->readds if the update hasnt run yet
		if (_currentList.ContainsKey(item))
		{
			return;
		}

		_registerList.Add(item);
	}

	public void DeRegisterItem(ISlowUpdatable item)
	{
		// An item that was queued but never added simply leaves the queue. The remove phase
		// ignores entries the dictionary does not hold.
		_registerList.Remove(item);
		_unRegisterList.Add(item);
	}

	public void Clear()
	{
		_registerList.Clear();
		_unRegisterList.Clear();
		_currentList.Clear();
		// A new enumerator is needed because the old one is invalid after Clear. _nextState is
		// left as it is.
		_enumerator = _currentList.GetEnumerator();
	}
}
