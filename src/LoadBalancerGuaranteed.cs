/*
 * Runs the same remove, add and run cycle as LoadBalancer, but each run frame visits a fixed
 * number of entries instead of spending a cost budget. A full sweep therefore takes about
 * FrameDivideCount frames, however expensive the items are. The add phase sets that count from the
 * dictionary size and staggers each new item's first update with a random offset. The cost
 * returned by SlowUpdate is ignored here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LoadBalancerGuaranteed : Singleton<LoadBalancerGuaranteed>
{
    /// <summary>
    /// Sets roughly how many frames one sweep is divided into; it is read only in the add phase.
    /// </summary>
    public int FrameDivideCount = 8;

    private readonly Dictionary<ISlowUpdatable, LoadBalancerItem> _currentList;
    private readonly List<ISlowUpdatable> _unRegisterList;
    private readonly List<ISlowUpdatable> _registerList;

    private Dictionary<ISlowUpdatable, LoadBalancerItem>.Enumerator _enumerator;
    [SerializeField]
    private int _nextState;

    public double CycleRate;

    private double _startTime;

    [SerializeField]
    private int _countPerFrame;



    public LoadBalancerGuaranteed()
    {
        _currentList = new Dictionary<ISlowUpdatable, LoadBalancerItem>();
        _enumerator = _currentList.GetEnumerator();
        _unRegisterList = new List<ISlowUpdatable>();
        _registerList = new List<ISlowUpdatable>();

        _nextState = 2;
    }

    private void RunFrame()
    {
        double time = uLink.NetworkTime.localTime;
        // Before the first add phase the count is 0, so the loop does nothing and this sends the
        // state machine to the remove phase.
        if (_countPerFrame <= 0)
        {
            _nextState = 0;
        }

        //itterate over every entry until we go out of budget
        for (int i = 0; i < _countPerFrame; i++)
        {
            if (_enumerator.MoveNext())
            {
                var current = _enumerator.Current.Value;
                // Items equal to null are queued for removal. Every visited entry uses one slot of
                // the frame's count, whether or not it was updated.
                if (!current.Item.Equals(null))
                {
					if (current.Item.GetBehavior().isActiveAndEnabled && current.LastUpdate + current.TargetRate < time)
                    {
                        try
                        {
							current.Item.SlowUpdate((float)(time - current.LastUpdate));
                            current.LastUpdate = time;
                        }
                        catch (Exception e)
                        {
							Debug.LogError("Exception in LoadBalancerGuaranteed: " + e.Message + "\n" + e.StackTrace, current.Item.GetBehavior());
                            // Rethrowing leaves the enumerator past this item, so the next frame
                            // resumes after it.
                            throw;
                        }

                    }
                }
                else
                {
                    _unRegisterList.Add(current.Item);
                }
            }
            else
            {
                // At the end of the sweep, this records sweeps per second and starts the remove
                // phase on the next frame.
                CycleRate = 1 / (uLink.NetworkTime.localTime - _startTime);
                _nextState = 0;
                break;
            }
        }
    }

    public void Update()
    {
        double time = uLink.NetworkTime.localTime;
        if (_nextState == 0) //do removing updates
        {
            for (int i = 0; i < _unRegisterList.Count; i++)
            {
                LoadBalancerItem lbi;
                if (_currentList.TryGetValue(_unRegisterList[i], out lbi))
                {
                    _currentList.Remove(_unRegisterList[i]);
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
                newEntry.TargetRate = 1 / item.GetThinksPerSecond();
                // The first update comes between one and two intervals after registration. For
                // example, TargetRate 0.5 and Random.value 0.4 give LastUpdate of now + 0.2, so
                // the item is due after now + 0.7.
                newEntry.LastUpdate = time + (newEntry.TargetRate * UnityEngine.Random.value); //add some randomness to last update time to avoid updates being in lockstep
                _currentList[item] = newEntry;
            }
            _registerList.Clear();
            _enumerator = _currentList.GetEnumerator();
            _startTime = uLink.NetworkTime.localTime;
            // For example, 20 items with FrameDivideCount 8 give ceil(2.5) + 1 = 4 per frame, so
            // the entries take 5 frames. The +1 keeps the count at 1 or more when the dictionary
            // is empty.
            _countPerFrame = Mathf.CeilToInt((float)_currentList.Count / FrameDivideCount) + 1;
            _nextState++;
        }
        else if (_nextState == 2)
        {
            RunFrame();
        }
    }

    public void RegisterItem(ISlowUpdatable item)
    {
        // This cancels a pending removal; an item already in the dictionary is then left as it is.
        _unRegisterList.Remove(item); //allow for WAY quick remove->readds if the update hasnt run yet
        if (_currentList.ContainsKey(item))
        {
            return;
        }

        _registerList.Add(item);
    }

    public void DeRegisterItem(ISlowUpdatable item)
    {
        _registerList.Remove(item);
        _unRegisterList.Add(item);
    }

    public void Clear()
    {
        _registerList.Clear();
        _unRegisterList.Clear();
        _currentList.Clear();
        // The enumerator is rebuilt because the old one is invalid once the dictionary changes.
        _enumerator = _currentList.GetEnumerator();
    }
}
