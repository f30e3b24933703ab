/*
 * Keeps a per-entity tick clock and runs network events on it. EntityTime is the whole tick and
 * EntityTimeFluid a smoothed fractional copy that subclasses use for rendering. Events sent
 * through AddEvent are written into a frame-lease stream as a type binding plus a payload, then
 * sent as the "NE" RPC or passed straight to NE on the server. NE rebuilds each event and executes
 * it at once. ApplyEvents and ApplyAllToTime run events held in the tick-indexed history and the
 * asap list. Events stored under a key are resent to a client when it asks with "RQ".
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using uLink;
using System;
using BitStream = uLink.BitStream;
using Network = uLink.Network;
using NetworkMessageInfo = uLink.NetworkMessageInfo;
using NetworkPlayer = uLink.NetworkPlayer;
using RPCMode = uLink.RPCMode;

public class NetworkEntityManagerBase : RefTrackedBehavior<NetworkEntityManagerBase> {
    [NonSerialized]
    public int EntityTime = 0;
    [NonSerialized]
    public double EntityTimeFluid = 0;
    
    public bool TickLocally = false;
    public bool HasBufferedEvents = false;
    public bool IsMine = false;

    /// <summary>
    /// Event lists indexed by their execution tick.
    /// </summary>
    private readonly HistoryBufferSeq<List<NetworkEvent>> _events = new HistoryBufferSeq<List<NetworkEvent>>();
    /// <summary>
    /// Events that must run at the next ApplyEvents or ApplyAllToTime, whatever their tick.
    /// </summary>
    private readonly List<NetworkEvent> _asapEvents = new List<NetworkEvent>();
    /// <summary>
    /// Last event stored under each key, serialized again for each client that asks.
    /// </summary>
    private readonly Dictionary<int, NetworkEvent> _bufferedEvents = new Dictionary<int, NetworkEvent>();

    protected override void NetworkStart() {
        EntityTime = 0;
        EntityTimeFluid = 0;
        _events.Clear();
        _asapEvents.Clear();
        _bufferedEvents.Clear();
        IsMine = networkView.isMine;

        // An entity created with no initial data starts at tick 0.
        if (!networkView.initialData.isEOF) {
            EntityTime = networkView.initialData.ReadInt32();
        }

        EntityTimeFluid = EntityTime;

        // Only a client asks for buffered events. The server answers in RQ, sending them to that
        // client alone.
        if (Network.isClient) {
            //Request buffered RPCs
            if (HasBufferedEvents) {
                this.RPC("RQ", RPCMode.Server);
            }
        }
    }

    [uLink.RPC]
    public void RQ(NetworkMessageInfo info)
    {
        SendKeyBufferedRPCs(info.sender);
    }

    public virtual void NetworkUpdate(double amount) {
    }

    public void ApplyEvents(int time, EEventExecutionSource source) {
        // Replay passes leave asap events alone, so they run only once on a normal tick.
        if (source != EEventExecutionSource.ReplayTickClient) { 
            for (var i = 0; i < _asapEvents.Count; i++) {
                _asapEvents[i].Execute(gameObject, source, ENetworkEventExecutionTiming.Asap);
                _asapEvents[i].HasExecuted = true;
            }
        }

        if (!_events.HasTime(time)) {
            if (source != EEventExecutionSource.ReplayTickClient) {
                _asapEvents.Clear();
            }
            return;
        }
        // Events stored for this tick run whether or not HasExecuted is already set.
        var stuff = _events.GetTime(time, false);
        if (stuff != null) {
            for (var i = 0; i < stuff.Count; i++) {

                stuff[i].Execute(gameObject, source, ENetworkEventExecutionTiming.OnTick);
                stuff[i].HasExecuted = true;
            }
            if (source != EEventExecutionSource.ReplayTickClient) {
                // Moves the asap events that just ran into this tick's list, so the history
                // records them under the tick they actually ran on.
                stuff.AddRange(_asapEvents);
            }
        }

        if (source != EEventExecutionSource.ReplayTickClient) {
            _asapEvents.Clear();
        }
    }

    public virtual void SkipToTime(int time, EEventExecutionSource source) {
        EntityTime = time;
        ApplyAllToTime(EntityTime, time, source);
    }

    /// <summary>
    /// Catches up a range of ticks. Asap events run first, then each tick from max(from + 1, oldest
    /// stored tick) to min(HeadTime, toTime) runs the events not yet executed. For example, from 10
    /// to 15 with stored ticks 12 to 14 runs ticks 12, 13 and 14.
    /// </summary>
    public void ApplyAllToTime(int from, int toTime, EEventExecutionSource source) {
        //Apply all asaps first
        for (var i = 0; i < _asapEvents.Count; i++) {
            _asapEvents[i].Execute(gameObject, source, ENetworkEventExecutionTiming.Asap);
            _asapEvents[i].HasExecuted = true;
            Debug.Log("executing asap event inside applyall " + _asapEvents[i].ToString());
        }
        _asapEvents.Clear();

        var min = _events.GetMinTime();
        for (int i = _events.HeadTime, count = Math.Max(from + 1, min); count <= Math.Min(i, toTime); ++count) {
            var events = _events.GetTime(count, false);
            if (events == null) continue;
            for (int j = 0; j < events.Count; j++) {
                if (events[j].HasExecuted) continue;
                events[j].Execute(gameObject, source, ENetworkEventExecutionTiming.OnTick);
                events[j].HasExecuted = true;
            }
        }
    }


    /// <summary>
    /// Difference of two times, each given as a whole and a fractional part. For example, (5, 0.2)
    /// against (3, 0.7) gives 2 - 0.5 = 1.5.
    /// </summary>
    protected static double GetOffset(int intVal, double fracVal, int intVal2, double fracVal2) {
        var num = intVal - intVal2;
        return num + (fracVal - fracVal2);
    }

    public virtual void Tick() {

    }


    /// <summary>
    /// AllExceptProxy and Owner both map to Owner. AddEvent then adds the server as a receiver for
    /// AllExceptProxy. Unknown values fall back to All.
    /// </summary>
    private RPCMode GetRPCMode(ENetworkEventRecipients recipients) {
        switch (recipients) {
            case ENetworkEventRecipients.All:
                return RPCMode.All;
            case ENetworkEventRecipients.AllExceptProxy:
                return RPCMode.Owner;
            case ENetworkEventRecipients.Clients:
                return RPCMode.Others;
            case ENetworkEventRecipients.Owner:
                return RPCMode.Owner;
            case ENetworkEventRecipients.Proxy:
                return RPCMode.OthersExceptOwner;
            case ENetworkEventRecipients.Server:
                return RPCMode.Server;
            default:
                return RPCMode.All;
        }
    }

    /// <summary>
    /// Stamps the event for the next tick but executes it immediately. The source depends on the
    /// role: server, owning client or non-local.
    /// </summary>
    public void AddLocalEventNextTick(NetworkEvent newEvent) {
        newEvent.ExecutionTime = EntityTime + 1;
        newEvent.Execute(gameObject, Network.isServer ? EEventExecutionSource.ReplayTickServer : (networkView.isOwner ? EEventExecutionSource.ReplayTickClient : EEventExecutionSource.ReplayTickNonLocal), ENetworkEventExecutionTiming.OnTick);
    }

    /// <summary>
    /// Writes the type binding first and then the payload, the order NE reads them back. A key
    /// replaces any earlier event stored under it. Because the object is kept rather than its
    /// bytes, a later resend serializes its current state.
    /// </summary>
    public void AddEvent(NetworkEvent newEvent, bool reliable = true, int bufferOnKey = -1) {
        var stream = Singleton<HNetworkManager>.Instance.BitStreamPool.GetFrameLease();

        stream.Stream.WriteString(InstanceFactory.GetBinding(newEvent.GetType()));
        newEvent.WriteStream(stream.Stream);

        if (bufferOnKey != -1) {
            _bufferedEvents[bufferOnKey] = newEvent;
        }

        var rpcMode = GetRPCMode(newEvent.Recipients);
        // On the server, events meant for the server, or for an owner that is the server itself,
        // go straight to NE with null info, which skips the sender check.
        if ((Network.isServer && rpcMode == RPCMode.Server) || (Network.isServer && networkView.isOwner && rpcMode == RPCMode.Owner) ) {
            NE(new BitStream(stream.Stream._data, false), null);
            return;
        }

        if (reliable) {
            RPCS("NE", rpcMode, true, stream);
            // With a reliable send, the AllExceptProxy event goes to the owner, and a server-side
            // caller runs it locally as well.
            if (newEvent.Recipients == ENetworkEventRecipients.AllExceptProxy) {
                NE(new BitStream(stream.Stream._data, false), null);
            }
        }
        else {
            RPCS("NE", rpcMode, false, stream);
            if (newEvent.Recipients == ENetworkEventRecipients.AllExceptProxy) {
                // With an unreliable send, the same recipients are reached by a second RPC to the
                // server.
                RPCS("NE", RPCMode.Server, false, stream);
            }
        }
    }

    public void RemoveBufferedKey(int key) {
        _bufferedEvents.Remove(key);
    }

    [uLink.RPC]
    public void NE(BitStream stream, NetworkMessageInfo info) {
        //Using the ReplayTick calls from below is a shortcut trick to make them execute directly instead of be buffered. This is super lame and should probably be changed.
        var newEvent = InstanceFactory.CreateInstance<NetworkEvent>(stream.ReadString());
        newEvent.ReadStream(stream);

        // Null info marks a local call. Remote events are accepted only from the server, except
        // for the two event types that clients may send.
        if (info != null && info.sender != NetworkPlayer.server && !(newEvent is NetworkEventClaimAntilagHit) && !(newEvent is NetworkEventUpdateConstructionItemState)) {
            Debug.LogError("Unexpected event from non server " + newEvent.GetType().Name);
            return;
        }

        newEvent.Execute(gameObject, Network.isServer ? EEventExecutionSource.ReplayTickServer : (networkView.isOwner ? EEventExecutionSource.StandardTickClient : EEventExecutionSource.ReplayTickNonLocal), ENetworkEventExecutionTiming.OnTick);
    }

    /// <summary>
    /// Before storing the new event, moves to the asap list each stored tick from the oldest up to
    /// (not including) the smaller of GetMinTimeAfterSave and HeadTime whose first event has not
    /// run.
    /// </summary>
    private void AddLocalEvent(NetworkEvent newEvent) {
        var idx = _events.GetMinTimeAfterSave(newEvent.ExecutionTime);
        var min = Mathf.Min(Math.Max(0, idx), _events.HeadTime);
        var ij = Math.Max(0, _events.GetMinTime());
        for (var k = ij; k < min; k++) {
            var networkEventList2 = _events.GetTime(k, false);
            if (networkEventList2 != null && networkEventList2.Count > 0 && !networkEventList2[0].HasExecuted) {
                _asapEvents.AddRange(networkEventList2);
            }
        }

        var networkEventList3 = _events.GetForSave(newEvent.ExecutionTime);
        // A slot marked NewRecord has any list it holds cleared and reused rather than appended
        // to.
        if (networkEventList3.NewRecord) {
            if (networkEventList3.Data != null) {
                networkEventList3.Data.Clear();
            }
            else {
                networkEventList3.Data = new List<NetworkEvent>();
            }
            networkEventList3.NewRecord = false;
        }
        networkEventList3.Data.Add(newEvent);
    }

    /// <summary>
    /// Sends one reliable NE RPC per buffered event to this player only, each on its own frame
    /// lease.
    /// </summary>
    public void SendKeyBufferedRPCs(NetworkPlayer player) {
        foreach (var kvp in _bufferedEvents) {
            var stream = Singleton<HNetworkManager>.Instance.BitStreamPool.GetFrameLease();

            stream.Stream.WriteString(InstanceFactory.GetBinding(kvp.Value.GetType()));
            kvp.Value.WriteStream(stream.Stream);
            RPCS("NE", player, true, stream);
        }
    }
}
