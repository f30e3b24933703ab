/*
 * Server side of the pillbox door: Awake subscribes to the usable device's begin-use event, whose
 * handler checks that the user may toggle the door and then flips its state. OnStateSet replaces
 * the buffered DOP RPC, so clients, including ones that join later, receive only the latest state.
 */
using uLink;
using UnityEngine;

public class DoorPillboxServer : DoorPillbox {
	
	private BaseUsableDevice _usable;

	private void Awake() {
		_usable = GetComponent<BaseUsableDevice>();
		_usable.OnBeginUseEvent += OnBeginUseEvent;
	}

	/// <summary>
	/// A dead player is refused, the network view's owner is accepted, and anyone else must be in
	/// the device's touching set.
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


	private void OnBeginUseEvent(WorldItemInteractServer usedBy) {
		if (!HasAuthority(usedBy.Owner)) { 
			return;
		}


		// Toggles that arrive while the door is still sliding are ignored.
		if (IsMoving) {
			return;
		}

		// Inside an ownership stake only players on its authorized list may toggle the door;
		// others get a notification.
		OwnershipStakeServer ownerStake = Singleton<ConstructionManager>.Instance.GetOwnerStake(transform.position);
		if (ownerStake != null) {
			bool authorized = ownerStake.AuthorizedPlayers.Contains(usedBy.OwnerIdentity);
		
			if (!authorized) {
				Singleton<AlertManager>.Instance.GenericTextNotificationServer("Alerts/Not Authorized", usedBy.Owner);					
				return;
			}
		}

		SetState(!IsOpen);
	}

	protected override void OnStateSet(bool open) {
		RemoveRPCsByName("DOP");
		RPC("DOP", RPCMode.OthersBuffered, open);
	}
}
