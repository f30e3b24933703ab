/*
 * A client proxy that forwards IUsableClient calls to a usable found on Target or, when Target is
 * unset, on an ancestor. A found target that is itself a redirect is dropped, so chains are never
 * followed. Display data, touch calls and IsActive handle a missing target, and a false IsActive
 * stops the interaction code from touching this object.
 */
using UnityEngine;
using uLink;

public class UsableRedirectClient : UnityEngine.MonoBehaviour, IUsableClient {
	public GameObject Target;
	private IUsableClient _usableTarget;

	public void Awake() {
		if (Target != null) {
			_usableTarget = Target.GetComponentByInterface<IUsableClient>();
		} else {
			_usableTarget = transform.GetComponentByInterfaceInAncestors<IUsableClient>();
		}

		//Incase this is ourselves or points to itself, we want to remove it
		if (_usableTarget is UsableRedirectClient) {
			_usableTarget = null;
		}
	}

	public InteractionDisplayData GetDisplayData() {
		// With no target, a default InteractionDisplayData is returned, so the popup still gets a
		// value.
		return _usableTarget != null ? _usableTarget.GetDisplayData() : new InteractionDisplayData();
	}

	public void StartTouchClient() {
		if (_usableTarget != null) {
			_usableTarget.StartTouchClient();
		}
	}

	public void EndTouchClient() {
		if (_usableTarget != null) {
			_usableTarget.EndTouchClient();
		}
	}

	public void StartUse(WorldItemInteractClient usedBy) {
		_usableTarget.StartUse(usedBy);
	}

	public void EndUse(WorldItemInteractClient usedBy) {
		_usableTarget.EndUse(usedBy);
	}

	public Vector3 GetPosition() {
		return _usableTarget.GetPosition();
	}

	public bool HoldToUse() {
		return _usableTarget.HoldToUse();
	}

	public void ClientCloseInteraction() {
		_usableTarget.ClientCloseInteraction();
	}

	public bool IsActive() {
		return _usableTarget != null && _usableTarget.IsActive();
	}
}
