/*
 * Plays back a remote player on this client. The server sends movement snapshots ("P") and
 * time-only updates ("T"), and each one sets a target tick a few ticks behind the server. Every
 * frame, Update advances EntityTimeFluid by at most one tick, pulls it toward that target, ticks
 * EntityTime forward to match, and draws movement at the smoothed time. "CUR" supplies how often
 * the server sends proxy updates, which widens the delay.
 */
using UnityEngine;
using uLink;
using BitStream = uLink.BitStream;
using NetworkMessageInfo = uLink.NetworkMessageInfo;
using NetworkPlayer = uLink.NetworkPlayer;

public class NetworkEntityManagerPlayerProxy : NetworkEntityManagerBase
{
    public void Awake() {
        _movement = GetComponent<NetMovementProxy>();
        _equip = GetComponent<EquippedHandlerProxy>();
    }

    protected override void NetworkStart() {
        base.NetworkStart();

        TicksPerUpdate = 1;
        _tempInputControls = default(InputControls);

        if (networkView.owner != NetworkPlayer.server) {
            networkView.owner.SetLocalData(gameObject);
        }

        _lastFrameNetworkTime = uLink.NetworkTime.serverTime;
        EntityTimeFluid = EntityTime;

        _desiredTick = 0;
    }

    public override void Tick()
    {
	    EntityTime++;
        ApplyEvents(EntityTime, EEventExecutionSource.StandardTickProxy);
        // Movement should NOT replay because every movement event is FORCED to be on a tick. Forcing a tick replays all the ticks.
        if (_equip)
	    _equip.UpdateEquiptment(0.05f, ref _tempInputControls);
    }

    public override void NetworkUpdate(double amount)
    {
    }

    public void Update()
    {
        // A negative tick is never stepped or drawn.
        if (EntityTime < 0)
            return;
        RefreshCurrentTick();
        var intVal = (int)EntityTimeFluid;
        // More than 20 ticks behind skips straight to the target, running only pending events. A
        // smaller lag is stepped one tick at a time.
        if (intVal - EntityTime > 20) {
            SkipForwardTime(intVal);
        }
        else
        {
            while (intVal > EntityTime) {
                Tick();
            }
        }
        _movement.UpdateToTick(EntityTimeFluid);
    }

    private void SkipForwardTime(int toTime) {
        ApplyAllToTime(EntityTime, toTime, EEventExecutionSource.StandardTickProxy);
        EntityTime = toTime;

    }

    private void RefreshCurrentTick()
    {
        var realTime = uLink.NetworkTime.serverTime;
        double elapsedTicks = (realTime - _lastFrameNetworkTime) * 20.0;

        // At most one tick's worth of time per frame, so a long frame slows playback rather than
        // jumping it.
        if (elapsedTicks > 1)
            elapsedTicks = 1;

        EntityTimeFluid += elapsedTicks;
        _desiredTick += elapsedTicks;
        _lastFrameNetworkTime = realTime;

        var diffIdeal = _desiredTick - EntityTimeFluid;
        // A gap of more than 60 ticks snaps to the target. Smaller gaps are closed in proportion
        // to the elapsed ticks.
        if (diffIdeal > 60) {
            EntityTimeFluid = _desiredTick;
            return;
        }
        EntityTimeFluid = EntityTimeFluid + (diffIdeal * elapsedTicks);
    }


    /// <summary>
    /// Places the target behind the server tick by the update interval plus the prediction time in
    /// ticks. With 3 ticks per update and 0.02 s prediction, 0.4 ticks, tick 100 gives 96.6.
    /// </summary>
    private void RecalculateTargetTime(int time, NetworkMessageInfo info)
    {
        var secondsPerTick = 0.05f;
        var predictionTicks = PredictionAmount / secondsPerTick;
        _desiredTick = time - (TicksPerUpdate + predictionTicks);
    }

    [uLink.RPC]
    public void P(BitStream stream, NetworkMessageInfo info) {
        var time = stream.ReadInt32();
        RecalculateTargetTime(time, info);
        _movement.ReadServerUpdate(time, stream, info);
    }

    [uLink.RPC]
    public void T(int time, NetworkMessageInfo info)
    {
        var num = time;
        RecalculateTargetTime(num, info);
    }

    [uLink.RPC]
    public void CUR(BitStream stream, NetworkMessageInfo info)
    {
        TicksPerUpdate = stream.ReadByte();
    }


	private double _lastFrameNetworkTime;

    private double _desiredTick;

    public int TicksPerUpdate;

	public float PredictionAmount = 0.02f;

	public double MaxFluctuationShift = 0.15;

	private NetMovementProxy _movement;
	private EquippedHandlerProxy _equip;
	private InputControls _tempInputControls;


}
