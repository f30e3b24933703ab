using UnityEngine;

/// <summary>
/// Made this just so I didn't have to duplicate code for torch.
/// </summary>
public class FireTorchServer : OnOffDeviceServer {
	private TimeManager _timeManager;

	public override void Awake() {
		base.Awake();
		_timeManager = TimeManager.Instance;
	}

	public override void StartUse(WorldItemInteractServer usedBy) {
		// At night a use toggles the torch. By day it only sends an alert to the user.
		if (!_timeManager.GetIsDay()) {
			base.StartUse(usedBy);
		} else {
			AlertManager.Instance.GenericTextNotificationServer("Alerts/Torch Daytime Error", usedBy.Owner);
		}
	}

	public override float SlowUpdate(float tickSizes) {
		// A torch still lit at daybreak is switched off, and that also updates clients through
		// RPCSync.
		if (_timeManager.GetIsDay() && IsOn) {
			//turn off torch
			SetPowered(false);
			return 0.1F;
		}
		return 0;
	}
}
