/*
 * A server-side toggle. Each begin-use flips IsOn through SetPowered, which drops the old buffered
 * RPCSync before sending a new one. That way, clients, including later joiners, get only the
 * latest state.
 */
using UnityEngine;
using UnityEngine.Events;

public class OnOffDeviceServer : SlowUpdater {
	public bool IsOn;
	
	private BaseUsableDevice _usable;

	public virtual void Awake() {
		_usable = GetComponent<BaseUsableDevice>();
		_usable.OnBeginUseEvent += StartUse;
	}

	public override void NetworkStart() {
		IsOn = false;
	}

	public virtual void StartUse(WorldItemInteractServer usedBy) {
		SetPowered(!IsOn);
	}

	protected void SetPowered(bool powered) {
		IsOn = powered;
		RemoveRPCsByName("RPCSync");
		RPC("RPCSync", uLink.RPCMode.OthersBuffered, IsOn);
	}
}
