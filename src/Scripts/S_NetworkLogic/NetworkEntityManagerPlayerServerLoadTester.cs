/*
 * Drives a server-side player entity from made-up input for load testing. NetworkUpdate builds
 * InputControls from Perlin noise over entity time, hands them to the movement component, keeps
 * them for Tick, and sends state syncs. Tick advances EntityTime by one, applies events and runs
 * movement, equipment and interaction with a fixed step. It also re-announces the proxy update
 * rate when ProxyTicksPerUpdate changes. Proxy packets are throttled to one every
 * ProxyTicksPerUpdate ticks. Update sends a sync only in frames where NetworkUpdate has not
 * already sent one.
 */
using UnityEngine;

public class NetworkEntityManagerPlayerServerLoadTester : NetworkEntityManagerBase
{
    private bool AlreadyUpdated = false;

    private NetMovementServerPlayerOwned _movement;
    private EquippedHandlerServer _equip;
    private WorldItemInteractServer _interact;
    private int _proxyLastUpdateTime;
    private InputControls _input;
    public int ProxyTicksPerUpdate = 3;
    /// <summary>
    /// Holds the rate last announced, so Tick can tell when the public value has been changed.
    /// </summary>
    private int _proxyTicksPerUpdateLast = 1;
    public int OwnerTicksPerUpdate = 2;
    public bool Moving = true;

    protected override void NetworkStart()
    {
        AlreadyUpdated = false;
        _movement = GetComponent<NetMovementServerPlayerOwned>();
        _equip = GetComponent<EquippedHandlerServer>();
        _interact = GetComponent<WorldItemInteractServer>();

        base.NetworkStart();
        ChangeProxyUpdateRate();
        _proxyLastUpdateTime = 0;
        // Buffered, so clients that join later still receive the proxy display name.
        RPC("UpdateName", uLink.RPCMode.OthersExceptOwnerBuffered, "Dingo");
    }

    private void ChangeProxyUpdateRate()
    {
        // Also buffered for late joiners, and the rate is recorded so it is re-sent only on
        // change.
        RPC("CUR", uLink.RPCMode.OthersExceptOwnerBuffered, ProxyTicksPerUpdate);
        _proxyTicksPerUpdateLast = ProxyTicksPerUpdate;
    }

    public void Update()
    {
        if (!AlreadyUpdated)
        {
            SendStateSyncs();
        }
        AlreadyUpdated = false;
    }

    private void SendStateSyncs()
    {
        SendProxyUpdate();
    }

    public override void NetworkUpdate(double amount)
    {
        int clientTick = EntityTime + 1;

        InputControls input = new InputControls();


        // Offsetting by subID keeps each test entity on its own path, e.g. subID 3 at EntityTime
        // 100 gives 130, so Forward tests the noise at 130/30 ≈ 4.33 against 0.2.
        int asSeenByServerNow = EntityTime + (networkView.viewID.subID * 10);
        if (Moving)
        {
            input.Forward = Mathf.PerlinNoise(asSeenByServerNow / 30f, 0) > 0.2f;
            input.Backward = Mathf.PerlinNoise(asSeenByServerNow / 20f, 0) > 0.7f;
            input.StrafeLeft = Mathf.PerlinNoise(asSeenByServerNow / 40f, 0) > 0.4f;
            input.StrafeRight = Mathf.PerlinNoise(asSeenByServerNow / 100f, 0) > 0.4f;
            input.Jump = Mathf.PerlinNoise(asSeenByServerNow / 10f, 0) > 0.8f;
            input.Primary = Mathf.PerlinNoise(asSeenByServerNow / 8f, 0) > 0.8f;
            input.Reload = Mathf.PerlinNoise(asSeenByServerNow / 3f, 0) > 0.9f;

            // Each axis maps noise to roughly -1..1. The offsets of 1000, 2000 and 3000 sample
            // apart, so the three axes differ, and dividing by 1000 makes the aim drift slowly.
            input.DirectionVector = new Vector3(Mathf.PerlinNoise((asSeenByServerNow + 1000) / 1000f, 0) * 2f - 1f,
                Mathf.PerlinNoise((asSeenByServerNow + 2000) / 1000f, 0) * 2f - 1f,
                Mathf.PerlinNoise((asSeenByServerNow + 3000) / 1000f, 0) * 2f - 1f);
        }
        else
        {
            input.Forward = false;
            input.Backward = false;
            input.StrafeLeft = false;
            input.StrafeRight = false;
            input.Jump = false;
            input.Primary = false;
            input.Reload = false;
            input.DirectionVector = Vector3.forward;
        }

        // The input is passed by reference, so the stored copy is the one left after movement has
        // read it.
        _movement.ReadClientUpdate(clientTick, ref input, null);

        _input = input;

        //It works, but we can get more than one state sync this way, cause we won't always reach the
        //"last" update. Make a duplicate in our update, and a flag to disable the duplicate send here
        SendStateSyncs();
        AlreadyUpdated = true;
    }

    public override void Tick()
    {
        if (ProxyTicksPerUpdate != _proxyTicksPerUpdateLast)
        {
            ChangeProxyUpdateRate();
        }

        // A fixed step of 0.05 is used on every tick, whatever the real frame time.
        float amount = 0.05f;
        EntityTime++;
        ApplyEvents(EntityTime, EEventExecutionSource.StandardTickServer);
        _movement.Tick(amount);

        _equip.Think(amount, ref _input);
        _interact.Think(ref _input);
    }

    /// <summary>
    /// Send a packet of information to all proxies in the game, for me.
    /// </summary>
    private void SendProxyUpdate()
    {
        // With a rate of 3 and a last send at tick 10, ticks 11 and 12 return here and tick 13
        // sends. An early return also skips the time update below.
        if (EntityTime - _proxyLastUpdateTime < ProxyTicksPerUpdate)
        {
            return;
        }

        if (_movement.NeedsProxyUpdate)
        {
            BitStreamPooled packet = HNetworkManager.Instance.BitStreamPool.GetFrameLease();
            packet.Stream.WriteInt32(EntityTime);
            _movement.WriteProxyUpdate(packet.Stream);
            RPCS("P", uLink.RPCMode.Others, false, packet);
            // The timestamp moves only when a packet was sent, so a tick with nothing to send
            // doesn't delay the next one.
            _proxyLastUpdateTime = EntityTime;
        }

        if (_movement.NeedsTimeUpdate)
        {
            // Time is sent unreliably and the flag is cleared, so it goes out once until movement
            // raises it again.
            UnreliableRPC("T", uLink.RPCMode.Others, EntityTime);
            _movement.NeedsTimeUpdate = false;
        }
    }
}
