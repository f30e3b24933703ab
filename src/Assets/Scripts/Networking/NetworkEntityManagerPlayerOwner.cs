/*
 * Drives the player entity that this client owns. Each NetworkUpdate samples input, stores it in
 * ClientOwnedHistory under the current tick, and sends the tick and input to the server as "C". It
 * then runs one predicted Tick. Update and NetworkUpdate both move EntityTimeFluid toward a target
 * two ticks minus 0.3 behind EntityTime, and the movement is drawn at that smoothed time. The
 * server's "O" updates feed movement and stats. "ResetClock" either jumps the clock forward or
 * makes the client skip updates until the server catches up.
 */
using System;
using UnityEngine;
using uLink;
using BitStream = uLink.BitStream;
using NetworkMessageInfo = uLink.NetworkMessageInfo;
using NetworkPlayer = uLink.NetworkPlayer;
using RPCMode = uLink.RPCMode;

public class NetworkEntityManagerPlayerOwner : NetworkEntityManagerBase
{
	public void Update()
	{
        RefreshCurrentTick();
		_movement.UpdateToTick(EntityTimeFluid);
	}

    protected override void NetworkStart()
    {
        base.NetworkStart();

        _controller = GetComponent<FPSInputController>();
        _movement = GetComponent<NetMovementClientOwner>();
        _stats = GetComponent<EntityStats>();
        _equip = GetComponent<EquippedHandlerOwner>();
        _interact = GetComponent<WorldItemInteractClient>();

        if (networkView.owner != NetworkPlayer.server) {
            networkView.owner.SetLocalData(gameObject);
        }
        _lastFrameNetworkTime = uLink.NetworkTime.serverTime;
    }

	public override void Tick()
	{
        // 0.05 s per tick gives 20 ticks per second, the same rate RefreshCurrentTick uses to
        // convert seconds into ticks.
        float tickTime = 0.05f;

        EntityTime++;
        ApplyEvents(EntityTime, EEventExecutionSource.StandardTickClient);
		_movement.SaveRewindState();
        _movement.Tick(tickTime, false);

		// NetworkUpdate stored the input before Tick incremented EntityTime, so EntityTime - 1 is
		// the tick holding the input sampled just now.
		var controlsToStampFire = ClientOwnedHistory.GetTime(EntityTime-1, false).InputControls;
		_movement.StampFirePositions(ref controlsToStampFire);

        _equip.UpdateEquiptment(tickTime, ref controlsToStampFire);
        _interact.Think(ref controlsToStampFire);
		_movement.SaveRewindState();
	}

    /// <summary>
    /// Re-simulates one tick. Under ReplayTickClient, ApplyEvents leaves asap events alone.
    /// Equipment, interaction and rewind saves are not run.
    /// </summary>
    public void Replay()
    {
        float tickTime = 0.05f;

        EntityTime++;
        ApplyEvents(EntityTime, EEventExecutionSource.ReplayTickClient);
        _movement.Tick(tickTime, true);
    }

	public void Rewind(int time)
	{
        // When moving forward, events up to the target tick run before the clock is set.
        if (time > EntityTime) {
            ApplyAllToTime(EntityTime, time, EEventExecutionSource.StandardTickClient);
        }
	    EntityTime = time;
		_movement.Rewind(time);
	}

    public override void SkipToTime(int time, EEventExecutionSource source) {
        var lastTime = EntityTime;
        base.SkipToTime(time, source);

        // Blanks the stored input for each tick from the old time through the new one. Going from
        // 100 to 103 resets four entries.
        for (; lastTime <= time; lastTime++)
        {
            ClientOwnedHistory.GetForSave(lastTime).Data.InputControls = new InputControls();
        }
    }

	public override void NetworkUpdate(double amount)
	{
		// Set by ResetClock when the client is ahead. Each skipped update sends nothing and does
		// not tick, so the server catches up.
		if (_slowDownWaitTicks > 0)
		{
			_slowDownWaitTicks--;
			return;
		}
		_movement.BeginUpdate();

		var frameLease = Singleton<HNetworkManager>.Instance.BitStreamPool.GetFrameLease();
		var inputControls = _controller.SampleInput();
		_movement.SaveRewindState();
		ClientOwnedHistory.GetForSave(EntityTime).Data.InputControls = inputControls;
		frameLease.Stream.WriteInt32(EntityTime);
        InputControls.WriteToStream(frameLease.Stream, ref inputControls);
        RPCS("C", RPCMode.Server, false, frameLease);
        
        Tick();

		RecalculateTargetTime(EntityTime);
		RefreshCurrentTick();
		_movement.UpdateToTick(EntityTimeFluid);
		_movement.EndUpdate();
	}


    private void RefreshCurrentTick()
    {
        var realTime = uLink.NetworkTime.serverTime;
        // Elapsed server time converted to ticks at 20 per second.
        var diff = (realTime - _lastFrameNetworkTime) * 20.0;

        // After a gap of more than 5 ticks (0.25 s), or a drift of more than 20 ticks, the
        // smoothed time snaps to the target instead of blending.
        if (diff > 5) {
            EntityTimeFluid = _desiredTick;
            _lastFrameNetworkTime = realTime;
            return;
        }
        if (Math.Abs(EntityTimeFluid - EntityTime) > 20) {
            EntityTimeFluid = _desiredTick;
            return;
        }
        EntityTimeFluid += diff;
        _desiredTick += diff;
        _lastFrameNetworkTime = realTime;

        var diffIdeal = _desiredTick - EntityTimeFluid;
        if (diffIdeal > 60) {
            EntityTimeFluid = _desiredTick;
            return;
        }
        // Pulls the smoothed time toward the target in proportion to the elapsed ticks. A gap of
        // 0.4 with 0.5 ticks elapsed adds 0.2.
        EntityTimeFluid = EntityTimeFluid + (diffIdeal * diff);
    }

    /// <summary>
    /// With EntityTime 100, the target becomes 98.3.
    /// </summary>
    private void RecalculateTargetTime(int time)
    {
        // This adjustment is based off how often serverside movement packets will arrive. The lower this number, the higher chance the player will be able to see around walls.
        _desiredTick = EntityTime - 2 + 0.3;
    }

    [uLink.RPC]
	public void O(BitStream stream, NetworkMessageInfo info)
	{
		var time = stream.ReadInt32();

        _bitPacker.ReadFromStream(stream);
        
        // The two header bits must come first, in the same order as the server's SendOwnerUpdate
        // writes them. The movement payload comes before the stats payload.
        var hasMovementUpdate = _bitPacker.ReadBit();
        var hasStatsUpdate = _bitPacker.ReadBit();

		if (hasMovementUpdate)
		{
			_movement.BeginUpdate();
			_movement.ReadOwnerUpdate(time, stream, _bitPacker, info);
			_movement.EndUpdate();
		}
        if (hasStatsUpdate)
        {
            _stats.ReadOwnerUpdate(stream);
        }
	}

	[uLink.RPC]
	public void CUR(BitStream stream, NetworkMessageInfo info)
	{
	}

	[uLink.RPC]
	public void ResetClock(BitStream stream, NetworkMessageInfo info)
	{
		var time = stream.ReadInt32();
		// If the server's scene time is ahead, the client jumps forward. If the client is ahead,
		// for example at tick 130 against 100, it skips the next 30 NetworkUpdates.
		if (time > EntityTime)
		{
            GameManager.ResetSceneTime(time);
			EntityTime = time;
		}
		else
		{
			_slowDownWaitTicks = EntityTime - time;
		}
	}

    private FPSInputController _controller;

	public readonly HistoryBufferSeq<NetMovementServerPlayerOwned.ClientOwnedState> ClientOwnedHistory = new HistoryBufferSeq<NetMovementServerPlayerOwned.ClientOwnedState>();

	private NetMovementClientOwner _movement;

	private WorldItemInteractClient _interact;

	private EntityStats _stats;

	private double _lastFrameNetworkTime;

	private double _desiredTick;

    private readonly BitPacker _bitPacker = new BitPacker();


	private EquippedHandlerOwner _equip;

	private int _slowDownWaitTicks;
}
