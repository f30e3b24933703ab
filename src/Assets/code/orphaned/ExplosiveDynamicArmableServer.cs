/*
 * Runs the server side of a placed explosive that a player arms or defuses by holding use for
 * ArmDiffuseTime seconds. Beginning use schedules _actionTime, CustomUpdate toggles the armed
 * state once that time passes, and ending use early cancels it. Each change resyncs the
 * hold-to-use display data.
 */
using uLink;
using UnityEngine.Events;
using UnityEngine;

[RequireComponent(typeof(BaseUsableDevice))]
public class ExplosiveDynamicArmableServer : ExplosiveDynamicServer
{
	private BaseUsableDevice _usable;
	private float _actionTime = -1;
	public float ArmDiffuseTime = 5f;

	public override void OnNetInstantiate() {
		base.OnNetInstantiate();
		_usable = GetComponent<BaseUsableDevice>();
		_usable.OnBeginUseEvent += StartUse;
		_usable.OnEndUseEvent += EndUse;
		_actionTime = -1;
		UpdateInteractDisplayData();
	}

	protected override void CustomUpdate(float time) {
		// A value of -1 marks no pending action.
		if (_actionTime > 0 && _actionTime < time) {
			if (IsArmed) {
				DiffuseServer();
			} else {
				ArmServer();
			}
			_actionTime = -1f;
		}
	}
	private void DiffuseServer() {
		var user = _usable.GetCurrentUser();
		if (user == null) {
			return;
		}
		// Defusing hands one C4 to the current user's storage and destroys the device; if nobody
		// is using it, nothing happens.
		GlobalItemManager.Instance.GiveItem(EItemCode.C4Explosive, 1, user.GetComponentByInterface<IStorable>());
		HNetworkManager.Instance.NetDestroy(networkView);
		_hasExploded = true;
	}

	public void StartUse(WorldItemInteractServer usedBy) {
		var time = Time.time;
		_actionTime = time + ArmDiffuseTime;
		UpdateInteractDisplayData();
	}

	public void EndUse(WorldItemInteractServer usedBy) {
		_actionTime = -1f;
		UpdateInteractDisplayData();
	}

	void UpdateInteractDisplayData() {
		_usable.DisplayData.InteractionVerb = IsArmed ? EInteractionVerb.Diffuse : EInteractionVerb.Arm;
		_usable.DisplayData.HoldEndTime = _actionTime;
		// The hold start is only set while an action is pending; otherwise both times are -1.
		_usable.DisplayData.HoldStartTime = _actionTime > 0 ? Time.time : -1f;
		_usable.DisplayData.HoldToUse = true;
		_usable.SyncDisplayData(false);
	}
}
