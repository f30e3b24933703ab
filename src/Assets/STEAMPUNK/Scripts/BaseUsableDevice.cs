/*
 * Server-side usable device that tracks which player interaction components touch it and which are
 * using it, passing each change on through UnityAction fields. Clients ask to start or stop use
 * with the AU and AEU RPCs. AU grants use when the player is touching, or is within
 * MinDistanceDontDeny, and the device isn't held exclusively; otherwise it alerts the player and
 * sends UseDenied back. SyncDisplayData pushes display data to other peers as a buffered RPC.
 */
using System.Linq;
using System.Collections.Generic;
using uLink;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;


public class BaseUsableDevice : RefTrackedBehavior<BaseUsableDevice>, IUsable  {
	[NonSerialized]
	public InteractionDisplayData DisplayData = new InteractionDisplayData();

    /// <summary>
    /// Players touching the device; IsAllowed only tests membership here.
    /// </summary>
    protected HashSet<WorldItemInteractServer> _currentlyInteracting = new HashSet<WorldItemInteractServer>();

	/// <summary>
	/// Players granted use; each stays until AEU or EndTouch removes it.
	/// </summary>
	protected HashSet<WorldItemInteractServer> _currentlyUsing = new HashSet<WorldItemInteractServer>();

	public UnityAction<WorldItemInteractServer> OnStartTouch;

	public UnityAction<WorldItemInteractServer> OnEndTouch;

	public UnityAction<WorldItemInteractServer> OnBeginUseEvent;

	public UnityAction<WorldItemInteractServer> OnEndUseEvent;

	public bool IsHoldToUse;

	public bool ExclusiveUse;

	/// <summary>
	/// A positive value lets a player who is not touching still be granted use inside this radius;
	/// the default -1 turns the fallback off.
	/// </summary>
	public float MinDistanceDontDeny = -1f;

	public override void OnNetInstantiate() {
		base.OnNetInstantiate();
		
		_currentlyInteracting.Clear();
		_currentlyUsing.Clear();
	}

	public void StartTouch(WorldItemInteractServer usedBy) {
        _currentlyInteracting.Add(usedBy);
        if (OnStartTouch != null) {
            OnStartTouch(usedBy);
        }
    }

    /// <summary>
    /// Leaving touch also ends any active use, so OnEndUse fires before OnEndTouch and the player
    /// leaves the touching set last.
    /// </summary>
    public void EndTouch(WorldItemInteractServer usedBy) {
        if (_currentlyUsing.Contains(usedBy)) {
            _currentlyUsing.Remove(usedBy);
            OnEndUse(usedBy);
        }

        if (OnEndTouch != null) {
            OnEndTouch(usedBy);
        }

		_currentlyInteracting.Remove(usedBy);
	}

	public bool IsAllowed(WorldItemInteractServer player) {
		return _currentlyInteracting.Contains(player);
	}

	public Vector3 GetPosition() {
		return base.transform.position;
	}

	public bool HoldToUse() {
        return IsHoldToUse;
	}

	/// <summary>
	/// The light and full forms use separate RPC names, so each keeps its own buffered copy, and
	/// the old buffered call is removed before the new one is sent. The pooled stream goes back to
	/// the pool only when nothing still references it after the send.
	/// </summary>
	public void SyncDisplayData(bool isLight = true) {
		var stream = Singleton<HNetworkManager>.Instance.BitStreamPool.GetStream(true);
		DisplayData.WriteInteractionData(stream.Stream, isLight);

		RemoveRPCsByName(isLight? "SyncDD" : "SyncDF");
		RPCS(isLight ? "SyncDD" : "SyncDF", RPCMode.OthersBuffered, true, stream);
		if(!stream.HasReference())
			Singleton<HNetworkManager>.Instance.BitStreamPool.Release(stream);
	}

	#region Networking

	/// <summary>
	/// Request to use server side
	/// </summary>
	[RPC]
	public void AU(NetworkMessageInfo info) {
		var user = GameManagerUtilities.GetPlayerEntity(info.sender).GetComponent<WorldItemInteractServer>();
		if (user == null) {
			return;
		}


		// With ExclusiveUse set, any current user blocks every new request, including a repeat
		// request from that same user.
		var isInUse = (ExclusiveUse && _currentlyUsing.Count > 0);
		
		if (IsAllowed(user) && !isInUse) {
			_currentlyUsing.Add(user);
			OnBeginUse(user);
		} else if(!isInUse && MinDistanceDontDeny > 0 && Vector3.SqrMagnitude(user.transform.position - this.transform.position) < MinDistanceDontDeny * MinDistanceDontDeny) {
			_currentlyUsing.Add(user);
			OnBeginUse(user);
		} else {
			// The alert names the cause: an exclusive device already in use, or no touch recorded
			// on the server.
			Singleton<AlertManager>.Instance.GenericTextNotificationServer(isInUse? "Somebody already using" : "No touch on server ", info.sender);
			this.RPC("UseDenied", info.sender);
		}
	}

	/// <summary>
	/// Request to end use server side
	/// </summary>
	[RPC]
	public void AEU(NetworkMessageInfo info) {
		var user = GameManagerUtilities.GetPlayerEntity(info.sender).GetComponent<WorldItemInteractServer>();
		if (user != null && _currentlyUsing.Contains(user)) {
			_currentlyUsing.Remove(user);
			OnEndUse(user);
		}
	}

	#endregion

    public virtual void OnBeginUse(WorldItemInteractServer player) {
        if (OnBeginUseEvent != null) {
            OnBeginUseEvent(player);
        }
    }

    public virtual void OnEndUse(WorldItemInteractServer player) {
        if (OnEndUseEvent != null) {
            OnEndUseEvent(player);
        }
    }

	public HashSet<WorldItemInteractServer> GetCurrentlyInteracting() {
		return _currentlyInteracting;
	}

	/// <summary>
	/// Returns null when nobody is using the device; HashSet order is unspecified, so with several
	/// users which one comes back is not defined.
	/// </summary>
	public WorldItemInteractServer GetCurrentUser() {
		return _currentlyUsing.FirstOrDefault();
	}
}
