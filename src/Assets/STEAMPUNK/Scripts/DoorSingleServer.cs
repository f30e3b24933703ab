/*
 * Server authority for a single door: Awake subscribes to the usable device's begin-use event,
 * whose handler checks the player's authority and any ownership stake before toggling the door and
 * recording who used it. Each state change replaces the buffered DOP RPC for clients. When a
 * closing swing ends, the door is checked for obstruction and, if blocked, reopened with a notice
 * to the last user; IsOpen changes only when a move completes.
 */
using uLink;
using UnityEngine;
using System;

public class DoorSingleServer : DoorSingle {
	private BaseUsableDevice _usable;
	public NetworkPlayer? LastUsedBy;
	public Vector3 DoorCheckScale = Vector3.one;
	
	protected virtual void Awake() {
		_usable = GetComponent<BaseUsableDevice>();
		_usable.OnBeginUseEvent += OnBeginUseEvent;
	}

	public override void OnNetInstantiate() {
		base.OnNetInstantiate();
		LastUsedBy = null;
	}

	/// <summary>
	/// Dead players are refused, the network view's owner is accepted, and others must be touching
	/// the usable device.
	/// </summary>
	public bool HasAuthority(NetworkPlayer player) {
		GameObject go = GameManagerUtilities.GetPlayerEntity(player);
		PlayerStatManager stat = go.GetComponent<PlayerStatManager>();
		if (stat.Dead) {
			return false;
		}
		if (this.networkView.owner == player) { // always the first to know
			return true;
		}

		if (_usable == null) {
			Debug.LogError ("User trying to get permissions on storage without usable");
			return false;
		}

		

		return _usable.IsAllowed(stat.InteractServer);
	}


	protected virtual void OnBeginUseEvent(WorldItemInteractServer usedBy) {
		if (!HasAuthority(usedBy.Owner)) { 
			return;
		}

		OwnershipStakeServer ownerStake = Singleton<ConstructionManager>.Instance.GetOwnerStake(transform.position);
		if (ownerStake != null) {
			
			bool authorized = ownerStake.AuthorizedPlayers.Contains(usedBy.OwnerIdentity);
			if (!authorized) {
				Singleton<AlertManager>.Instance.GenericTextNotificationServer("Alerts/Not Authorized", usedBy.Owner);					
				return;
			}
		}

		// Recorded only for authorized toggles, so an obstruction notice goes to whoever last
		// moved the door.
		LastUsedBy = usedBy.Owner;


		SetState(!IsOpen);
	}

	/// <summary>
	/// Removing the old buffered DOP before sending keeps one buffered state for late-joining
	/// clients.
	/// </summary>
	protected override void OnStateSet(bool open) {
		RemoveRPCsByName("DOP");
		RPC("DOP", RPCMode.OthersBuffered, open);
	}

	void SendObstructedNotification() {
		if (!LastUsedBy.HasValue) {
			return;
		}

		Singleton<AlertManager>.Instance.GenericTextNotificationServer("Alerts/Door Obstructed", LastUsedBy.Value);
	}

	/// <summary>
	/// A blocked close calls SetState(true), which starts an opening swing and rebroadcasts DOP, so
	/// clients see the door swing back; IsOpen stays unchanged until that swing finishes.
	/// </summary>
	protected override void FinishMove(bool open) {
		if (!open) {
			if (PhysicsHelpers.IsDoorBlocked(DoorCollider, DoorCheckScale)) {
				SendObstructedNotification();
				SetState(true);
			} else {
				DoorCollider.enabled = true;
				IsOpen = false;
			}
		} else {
			DoorCollider.enabled = false;
			IsOpen = true;
		}
		
		
	}
}
