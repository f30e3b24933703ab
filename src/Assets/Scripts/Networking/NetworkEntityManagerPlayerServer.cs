/*
 * Simulates a player on the server from the owning client's input. "C" checks the client's tick
 * against scene time, feeds the input to movement, and sends state at once. If no input came this
 * frame, Update sends state instead and ticks the entity with empty input once it falls more than
 * 20 ticks behind scene time. Owner and proxy updates are each rate-limited by a tick interval,
 * and a change of proxy rate is sent to proxies as a buffered "CUR".
 */
using UnityEngine;
using uLink;
using BitStream = uLink.BitStream;
using NetworkMessageInfo = uLink.NetworkMessageInfo;
using RPCMode = uLink.RPCMode;

public class NetworkEntityManagerPlayerServer : NetworkEntityManagerBase
{
    protected override void NetworkStart()
    {
        // Set before base.NetworkStart so it runs on components that are already cached.
        AlreadyUpdated = false;
        _movement = GetComponent<NetMovementServerPlayerOwned>();
        _equip = GetComponent<EquippedHandlerServer>();
        _interact = GetComponent<WorldItemInteractServer>();
        _stats = GetComponent<EntityStats>();
        _character = GetComponent<CharacterMotorSimple>();
        base.NetworkStart();
        ChangeProxyUpdateRate();
        _proxyLastUpdateTime = 0;
        _ownerLastUpdateTime = 0;
    }

    private void ChangeProxyUpdateRate()
    {
        // Buffered RPC, so proxies that join later also receive the current rate.
        this.RPC("CUR", RPCMode.OthersExceptOwnerBuffered, new object[]
        {
            ProxyTicksPerUpdate
        });
        _proxyTicksPerUpdateLast = ProxyTicksPerUpdate;
    }

    public void Update()
    {
        // Set by C when the client's input already sent state this frame, which avoids a second
        // send.
        if (!AlreadyUpdated)
        {
            SendStateSyncs();
        }
        // Only an entity more than 20 ticks behind scene time is ticked here, one tick per frame,
        // with every input cleared.
        if (EntityTime < GameManager.GetSceneTime() - 20)
        {
	        _input.Forward = false;
	        _input.Backward = false;
	        _input.StrafeRight = false;
	        _input.StrafeLeft = false;
	        _input.Primary = false;
	        _input.Secondary = false;
	        _input.Jump = false;
	        _input.Use = false;
	        _character.InputControls = _input;
            Tick();
        }
        AlreadyUpdated = false;
    }

    private void SendStateSyncs()
    {
        SendOwnerUpdate();
        SendProxyUpdate();
    }

    public override void NetworkUpdate(double amount)
    {
    }

    public override void Tick()
    {
        if (ProxyTicksPerUpdate != _proxyTicksPerUpdateLast)
        {
            ChangeProxyUpdateRate();
        }
        float tickTime = 0.05f;

        EntityTime++;
        ApplyEvents(EntityTime, EEventExecutionSource.StandardTickServer);
        _movement.Tick(tickTime);
        // Hitbox history is recorded every tick, indexed by the new tick.
        GetComponent<HitboxHistoryManager>().WriteHistory(EntityTime);
        _equip.Think(tickTime, ref _input);
        _interact.Think(ref _input);
    }

    private void SendProxyUpdate()
    {
        // At most one proxy update per ProxyTicksPerUpdate ticks; with 3, ticks 10 and 13. The
        // time-only update is limited by the same check.
        if (EntityTime - _proxyLastUpdateTime < ProxyTicksPerUpdate)
        {
            return;
        }
        if (_movement.NeedsProxyUpdate)
        {
            var frameLease = Singleton<HNetworkManager>.Instance.BitStreamPool.GetFrameLease();
            frameLease.Stream.WriteInt32(EntityTime);
            _movement.WriteProxyUpdate(frameLease.Stream);
            RPCS("P", RPCMode.OthersExceptOwner, false, frameLease);
            _proxyLastUpdateTime = EntityTime;
        }
        if (_movement.NeedsTimeUpdate)
        {
            UnreliableRPC("T", RPCMode.OthersExceptOwner, EntityTime);
            _movement.NeedsTimeUpdate = false;
        }
    }

    private void SendOwnerUpdate()
    {
        if (EntityTime - _ownerLastUpdateTime < OwnerTicksPerUpdate)
        {
            return;
        }
        // Sends nothing unless movement or stats has changes.
        if (!_movement.NeedsOwnerUpdate && !_stats.NeedsOwnerUpdate)
        {
            return;
        }
        var frameLease = Singleton<HNetworkManager>.Instance.BitStreamPool.GetFrameLease();
        frameLease.Stream.WriteInt32(EntityTime);
        // The packed header holds the movement bit, then the stats bit, then the movement flags,
        // the layout O on the owner reads.
        _packer.Reset();
        _packer.WriteBit(_movement.NeedsOwnerUpdate);
        _packer.WriteBit(_stats.NeedsOwnerUpdate);
        _movement.WriteOwnerFlags(_packer);
        _packer.WriteToStream(frameLease.Stream);

        if (_movement.NeedsOwnerUpdate) {
            _movement.WriteOwnerUpdate(frameLease.Stream);
        }
        if (_stats.NeedsOwnerUpdate) {
            _stats.WriteOwnerUpdate(frameLease.Stream, false);
        }
        RPCS("O", RPCMode.Owner, false, frameLease);
        _ownerLastUpdateTime = EntityTime;
    }

    [uLink.RPC]
    public void C(BitStream stream, NetworkMessageInfo info)
    {
        // Input is accepted only from the client that owns this entity.
        if (info.sender != networkView.owner)
        {
            return;
        }
        int num = stream.ReadInt32();
        // A tick more than 20 off scene time either way is dropped, and the client is told to
        // reset its clock.
        if (num > GameManager.GetSceneTime() + 20 || num < GameManager.GetSceneTime() - 20)
        {
            this.RPC("ResetClock", RPCMode.Owner, GameManager.GetSceneTime());
            return;
        }
	    InputControls inputControls;
        inputControls = new InputControls();

        InputControls.ReadFromStream(stream, ref inputControls);
        
		_movement.ReadClientUpdate(num, ref inputControls, info);
        _input = inputControls;
        SendStateSyncs();
        AlreadyUpdated = true;
    }

    public int ProxyTicksPerUpdate = 3;

    public int OwnerTicksPerUpdate = 2;

    private BitPacker _packer = new BitPacker();

	private bool AlreadyUpdated;

	private NetMovementServerPlayerOwned _movement;

	private EntityStats _stats;

	private EquippedHandlerServer _equip;

	private WorldItemInteractServer _interact;

	private int _proxyTicksPerUpdateLast = 1;

	private int _proxyLastUpdateTime;

	private int _ownerLastUpdateTime;

	private InputControls _input;
	private CharacterMotorSimple _character;
}
