/*
 * Pools uLink bitstreams in two ways: a fixed ring of 1000 frame leases that are reused from frame
 * to frame, and a queue of long-term streams that callers must hand back through Release. Only
 * long-term streams are registered in _streamMapping under their inner BitStream, so a raw stream
 * can be released or counted by SourceId. _currentlyInUse is the number of long-term streams
 * handed out minus the number released.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using uLink;
using BitStream = uLink.BitStream;

//This class is an object pool for managing bitstreams.
//This has been designed to work completely transparently.
//There is no need to understand how this class works to use it, it just operates behind the scenes and returns the correct thing however you call it.
public class BitStreamPool {
    //How many temporary bitstreams are pooled waiting for an update.
    //This is how many RPCs can be sent per tick before running out and having to create a non-reusable bitstream
    private const int FRAME_LEASE_POOL_SIZE = 1000;

    /// <summary>
    /// Holds every long-term stream this pool has created, whether queued or leased, keyed by its
    /// inner stream; entries are never removed.
    /// </summary>
    public Dictionary<BitStream, BitStreamPooled> _streamMapping;

    private readonly Queue<BitStreamPooled> _longTermPool;
    private readonly BitStreamPooled[] _frameLeasePool;
    /// <summary>
    /// Index of the last frame lease handed out. It keeps counting past the array size so that
    /// EndFrame can report the overflow.
    /// </summary>
    private int _frameLeaseIndex = -1;

    private int _currentlyInUse;
    private int _nextWarning = 50000;

	public BitStreamPool() {
        _longTermPool = new Queue<BitStreamPooled>();
        _frameLeasePool = new BitStreamPooled[FRAME_LEASE_POOL_SIZE];
		_streamMapping = new Dictionary<BitStream, BitStreamPooled>();
        _currentlyInUse = 0;
		
        // Prefills 50 long-term streams so that early requests need no allocation.
        for (var i = 0; i < 50; i++) {
            var pooled = new BitStreamPooled { FrameLease = false };
			var stream = pooled;
			_longTermPool.Enqueue(stream);
			_streamMapping[stream.Stream] = stream;
        }

        for (var i = 0; i < FRAME_LEASE_POOL_SIZE; i++) {
            _frameLeasePool[i] = new BitStreamPooled { FrameLease = true };
        }
    }

    /// <summary>
    /// Clears the slot before returning it, so anything written in an earlier frame is discarded,
    /// and a holder must be finished with it before the ring comes round again. After 1000 leases
    /// in one frame, each further call allocates a fresh, unpooled stream.
    /// </summary>
    public BitStreamPooled GetFrameLease() {
        _frameLeaseIndex++;
        if (_frameLeaseIndex >= FRAME_LEASE_POOL_SIZE)
        {
            return new BitStreamPooled() { FrameLease = true };
        }

		var frameLease = _frameLeasePool[_frameLeaseIndex];
		frameLease.Clear();
		return frameLease;
    }

    public void EndFrame() {
        // For example, if the index reached 1004, the log reports 4.
        if (_frameLeaseIndex >= FRAME_LEASE_POOL_SIZE) {
            Debug.Log("Frame lease stream pool exceeded by " + (_frameLeaseIndex - FRAME_LEASE_POOL_SIZE));
        }
        _frameLeaseIndex = 0;
    }

    public BitStreamPooled GetStream(bool longterm = false, int sourceId = 0) {
        if (!longterm) {
            return GetFrameLease();
        }

        // The count rises before the queue is checked, so a newly allocated stream counts as in
        // use too. With the starting threshold, the first warning comes at 50001 and the next at
        // 60001.
        _currentlyInUse++;

        if (_currentlyInUse > _nextWarning) {
            _nextWarning += 10000;
            Debug.Log("BitStreamPool in use getting very large: " + _currentlyInUse);
        }

        // An empty queue makes the pool grow: a new stream is allocated and registered for later
        // release.
        if (_longTermPool.Count == 0) {
            var stream = new BitStreamPooled();

            _streamMapping[stream.Stream] = stream;

			stream.SourceId = sourceId;
			return stream;
        }

        var streamLongterm = _longTermPool.Dequeue();
		streamLongterm.SourceId = sourceId;
		streamLongterm.IsWild = true;
        return streamLongterm;
    }

    public void Release(BitStreamPooled instance) {
        if (instance == null) {
            return;
        }
        // Frame leases are ignored here because only the ring reclaims them.
        if (instance.FrameLease) return;
        _currentlyInUse--;
        
        instance.Clear();
        instance.IsWild = false;
        _longTermPool.Enqueue(instance);
	}

    public void Release(BitStream stream) {
        if (stream == null) {
            return;
        }

		BitStreamPooled pooled;
		// Unknown streams and frame leases are ignored, and the count is left unchanged.
		if (!_streamMapping.TryGetValue(stream, out pooled) || pooled.FrameLease) return;

        _currentlyInUse--;

        pooled.Clear();
        pooled.IsWild = false;
        _longTermPool.Enqueue(pooled);
    }

    public void DumpStreamLeaks(StringBuilder sb) {
        // Groups every registered long-term stream by SourceId, so the counts include streams
        // already back in the queue.
        var groupedWild = _streamMapping.GroupBy(x => x.Value.SourceId);
        foreach (var group in groupedWild)
        {
            sb.AppendLine("\t" + group.Key + " - " + group.Count());
        }
    }

    public string[] DumpStreamLeaksRaw() {
        var groupedWild = _streamMapping.GroupBy(x => x.Value.SourceId);
        var results = new List<string>();
        foreach (var group in groupedWild) {
            results.Add(group.Count().ToString());
        }

        return results.ToArray();
    }

    public string[] DumpStreamLeakNamesRaw() {
        var groupedWild = _streamMapping.GroupBy(x => x.Value.SourceId);
        var results = new List<string>();
        foreach (var group in groupedWild) {
            results.Add("BitStream: " + group.Key);
        }

        return results.ToArray();
    }

    public int GetCountInUse() {
        return _currentlyInUse;
    }
}
