/*
 * Client counterpart of BaseUsableDevice: StartUse and EndUse send AU and AEU to the server and
 * run their overridable hooks at once without waiting for a reply. It keeps the local interactor
 * so that a UseDenied reply or ClientCloseInteraction can end that player's touch. Display data
 * arrives through SyncDD and SyncDF.
 */
using uLink;
using UnityEngine;

/// <summary>
/// Base usable object that should be on all client side usable objects
/// </summary>
public class BaseUsableDeviceClient : HurtMonoBehavior, IUsableClient
{


	public InteractionDisplayData DisplayData = new InteractionDisplayData();

	protected WorldItemInteractClient _localUser;

	public bool IsHoldToUse;

	public virtual void OnNetInstantiate() {
		_localUser = null;
	}


	public InteractionDisplayData GetDisplayData() {
		return DisplayData;
	}

	public virtual void StartTouchClient() {
	}

	public virtual void EndTouchClient() {
	}

	/// <summary>
	/// OnStartUse runs before the server answers; if the server refuses, UseDenied ends the local
	/// touch afterwards.
	/// </summary>
	public void StartUse(WorldItemInteractClient usedBy) {
		this.RPC("AU", RPCMode.Server);
		_localUser = usedBy;
		OnStartUse();
	}

	/// <summary>
	/// _localUser is not cleared here, so ClientCloseInteraction can still end its touch.
	/// </summary>
	public void EndUse(WorldItemInteractClient usedBy) {
		this.RPC("AEU", RPCMode.Server);
		OnEndUse();
	}

	public Vector3 GetPosition() {
		return base.transform.position;
	}

	public virtual bool HoldToUse() {
		return IsHoldToUse;
	}

    public virtual void ClientCloseInteraction() {
        if (_localUser != null) {
            _localUser.EndTouch();
        }
    }

	public virtual bool IsActive() {
		return gameObject.activeInHierarchy;
	}

	#region Networking

	/// <summary>
	/// SyncDD reads the light form and SyncDF the full form, matching the flag that
	/// BaseUsableDevice.SyncDisplayData writes with.
	/// </summary>
	[RPC]
	public void SyncDD(BitStream stream) {
		DisplayData.ReadInteractionData(stream, true);
	}

    [RPC]
    public void SyncDF(BitStream stream) {
        DisplayData.ReadInteractionData(stream, false);
    }

	[RPC]
	public void UseDenied() {
        OnUseDenied();
	    if (_localUser != null) {
	        _localUser.EndTouch();
	    }
	}

    public virtual void OnUseDenied() {
        
    }

	#endregion

    public virtual void OnStartUse()
    {
        
    }

    public virtual void OnEndUse()
    {
        
    }

}
