/*
 * The server side of the redirect. Awake resolves an IUsable on Target or, if Target is unset, on
 * an ancestor, and discards it when it is another redirect. Every IUsable member then passes its
 * arguments and result straight through to that target.
 */
using UnityEngine;

public class UsableRedirectServer : RefTrackedBehavior<UsableRedirectServer>, IUsable {
	public GameObject Target;
	private IUsable _usableTarget;

	public void Awake() {
		if (Target != null) {
			_usableTarget = Target.GetComponentByInterface<IUsable>();
		} else {
			_usableTarget = transform.GetComponentByInterfaceInAncestors<IUsable>();
		}

		//Incase this is ourselves or points to itself, we want to remove it
		if (_usableTarget is UsableRedirectServer) {
			_usableTarget = null;
		}
	}
	
	public void StartTouch(WorldItemInteractServer usedBy) {
		_usableTarget.StartTouch(usedBy);
	}

	public void EndTouch(WorldItemInteractServer usedBy) {
		_usableTarget.EndTouch(usedBy);
	}
	
	public bool IsAllowed(WorldItemInteractServer player) {
		return _usableTarget.IsAllowed(player);
	}

	public Vector3 GetPosition() {
		return _usableTarget.GetPosition();
	}

	public bool HoldToUse() {
		return _usableTarget.HoldToUse();
	}
}
