/*
 * A shack door that narrows the single-door use check. After HasAuthority passes, only the player
 * whose identity matches the shack's Owner may toggle it, and anyone else gets a Not Authorized
 * alert.
 */
using UnityEngine;
using uLink;

public class ShackDoorServer : DoorSingleServer {
	private ShackDynamicServer _shack;


	protected override void Awake() {
		base.Awake();
		_shack = GetComponent<ShackDynamicServer>();
	}

	protected override void OnBeginUseEvent(WorldItemInteractServer usedBy) {
		if (!HasAuthority(usedBy.Owner)) {
			return;
		}

		//user must own the shack directly
		if (usedBy.OwnerIdentity != _shack.Owner) {
			AlertManager.Instance.GenericTextNotificationServer("Alerts/Not Authorized", usedBy.Owner);
			return;
		}
		LastUsedBy = usedBy.Owner;
		SetState(!IsOpen);
	}
}
