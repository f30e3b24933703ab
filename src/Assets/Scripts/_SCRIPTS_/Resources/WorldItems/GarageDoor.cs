using UnityEngine;
using uLink;
using System.Collections;
using System;

/// <summary>
/// Shared door base for the client and server subclasses. _rotation runs from 0 (closed) to 1
/// (open) and is scaled by RotationOpen degrees about local X.
/// </summary>
public class GarageDoor : HurtMonoBehavior {

	public bool IsOpen;
	public Transform Door;
	public BoxCollider DoorCollider;
	public float RotationSpeed = 50.0f;
	public float RotationOpen;
	public Vector2 DisableLimits; // when the door should disable collider

	private float _targetRotation;
	private float _rotation;
	private Coroutine _currentMovement;

	// This script is on both, so we need to handled some of the stuff here.
	
	public virtual void OnNetInstantiate() {
		// Every network spawn starts closed. The server's buffered DOP call then applies the real
		// state on clients.
		_targetRotation = 0;
		_rotation = 0;
		IsOpen = false;
		Door.localRotation = Quaternion.identity;
	}

	private IEnumerator Move(bool open) {

		if (uLink.Network.isServer) {
			// IsOpen still holds the state from before the move. On the server the collider is
			// switched on when opening from closed and off when closing from open.
			DoorCollider.enabled = !IsOpen;
		}
		
		yield return null;

		while (true) {

			// RotationSpeed applies to the 0..1 progress. With the default 50 at 60 fps, each step
			// covers about 0.83, so a full move takes two frames.
			_rotation = Mathf.MoveTowards(_rotation, _targetRotation, RotationSpeed * Time.deltaTime);
			Door.localRotation = Quaternion.AngleAxis(RotationOpen * _rotation, Vector3.right);

			//so that we can go under it while it's in motion
			if (_rotation > DisableLimits.x) {
				DoorCollider.enabled = false;
			}
			
			// 0.01 counts as arrived. From here FinishMove decides the final collider and IsOpen
			// state.
			if (Mathf.Abs(_rotation - _targetRotation) < 0.01f) {
				// This is cleared before FinishMove, because FinishMove may call SetState again.
				// SetState would otherwise stop this coroutine in place of an old one.
				_currentMovement = null;
				FinishMove(open);
				yield break;
			}

			yield return null;
		}
	}

	/// <summary>
	/// Finishes the move event, called after the move is complete.
	/// Called on client and server for different reasons.
	/// </summary>
	/// <param name="open">If set to <c>true</c> open.</param>
	protected virtual void FinishMove(bool open) {
	}

	/// <summary>
	/// Sets the state of the current door.
	/// Shared base code, does basic movement.
	/// </summary>
	/// <param name="open">If set to <c>true</c> open.</param>
	protected void SetState(bool open) {
		// Only one move runs at a time. A new state restarts from the current _rotation, so
		// reversing midway continues from where the door is.
		if (_currentMovement != null) {
			StopCoroutine(_currentMovement);
			_currentMovement = null;
		}

		// 1 is fully open and 0 is closed.
		_targetRotation = open ? 1 : 0;
		_currentMovement = StartCoroutine(Move(open));
		// Runs after the move starts. The server override sends DOP to clients from here.
		OnStateSet(open);
	}

	protected virtual void OnStateSet(bool open) {
	}
}


public class GarageDoorClient : GarageDoor {

	private AudioSource _source;
	public AudioClip MoveSound;
	public AudioClip ClunkSound;
	private BaseUsableDeviceClient _usable;

	private void Awake() {
		_source = GetComponent<AudioSource>();
		_usable = GetComponent<BaseUsableDeviceClient>();

		UpdateAudio(false);
	}
	
	protected override void FinishMove(bool open) {
		UpdateAudio(false);
		// On clients the collider follows the final state: off when open, on when closed.
		DoorCollider.enabled = !open;
	}

	[uLink.RPC]
	public void DOP(bool isOpen) {
		IsOpen = isOpen;
		SetState(isOpen);

		// The prompt shows what the next use will do.
		_usable.DisplayData.InteractionVerb = IsOpen ? EInteractionVerb.ClosesShut : EInteractionVerb.Open;
		UpdateAudio(true);
	}

	private void UpdateAudio(bool isMoving) {
		if (isMoving) {
			_source.clip = MoveSound;
			_source.loop = true;
			_source.Play();
		} else {
			_source.clip = ClunkSound;
			_source.loop = false;
			_source.Play();
		}
	}
}



public class GarageDoorServer : GarageDoor {

	private BaseUsableDevice _usable;
	public uLink.NetworkPlayer? LastUsedBy;
	public Vector3 DoorCheckScale = Vector3.one; // We can change it in the editor for better check size

	//----------------------
	//  Core
	//----------------------

	private void Awake() {
		_usable = GetComponent<BaseUsableDevice>();
		_usable.OnBeginUseEvent += OnBeginUseEvent;
	}

	public override void OnNetInstantiate() {
		base.OnNetInstantiate();
		LastUsedBy = null;
	}

	//----------------------
	//  Helper Methods
	//----------------------

	/// <summary>
	/// Determines whether the specified player has authority using this gate.
	/// Currently only the builder/creator and anyone else with permissions.
	/// </summary>
	/// <returns><c>true</c> if the specified player has authority; otherwise, <c>false</c>.</returns>
	/// <param name="player">Player.</param>
	public bool HasAuthority(uLink.NetworkPlayer player) {

		GameObject playerEntity = GameManagerUtilities.GetPlayerEntity(player);
		PlayerStatManager stats = playerEntity.GetComponent<PlayerStatManager>();

		// Dead players get no authority, and that includes the owner.
		if (stats.Dead) {
			return false;
		}

		// The network owner is allowed without the _usable permission check.
		if (networkView.owner == player) {
			return true;
		}

		if (_usable == null) {
			Debug.LogError("User trying to get permissions on storage without usable");
			return false;
		}

		return _usable.IsAllowed(stats.InteractServer);
	}

	//----------------------
	//  Events
	//----------------------

	void OnBeginUseEvent(WorldItemInteractServer usedBy) {
		if (!HasAuthority(usedBy.Owner)) {
			return;
		}

		OwnershipStakeServer ownerStake = ConstructionManager.Instance.GetOwnerStake(transform.position);

		// See if we have a stake near us, if we do make sure the person using this has perms at stake
		if (ownerStake != null && !ownerStake.AuthorizedPlayers.Contains(usedBy.OwnerIdentity )) {
			AlertManager.Instance.GenericTextNotificationServer("Alerts/Not Authorized", usedBy.Owner);
			return;
		}

		// Kept so an obstruction alert goes to whoever last toggled the door.
		LastUsedBy = usedBy.Owner;
		// IsOpen only changes in FinishMove. A repeated use during a move therefore targets the
		// same direction again instead of reversing.
		SetState(!IsOpen);
	}

	//----------------------
	//  RPC Calls
	//----------------------

	protected override void OnStateSet(bool open) {
		// The older buffered DOP is dropped, so late joiners receive only the latest state.
		RemoveRPCsByName("DOP");
		RPC("DOP", uLink.RPCMode.OthersBuffered, open); //playAnimation
	}

	private void SendObstructedNotification() {
		if (!LastUsedBy.HasValue) {
			return;
		}

		AlertManager.Instance.GenericTextNotificationServer("Alerts/Door Obstructed", LastUsedBy.Value);
	}

	/// <summary>
	/// This can really only be called on the server.
	/// </summary>
	/// <param name="open">If set to <c>true</c> open.</param>
	protected override void FinishMove(bool open) {

		// The collider is switched back on only after a close is found unobstructed. A blocked
		// close reopens the door and IsOpen stays true.
		if (open == false) {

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
