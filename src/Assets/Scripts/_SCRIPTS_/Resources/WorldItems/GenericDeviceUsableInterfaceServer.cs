/*
 * Sends the open and close visual RPCs to other peers once per use session. The first begin-use
 * opens, and end-use closes only after the base class's _currentlyUsing count reaches zero.
 */
using UnityEngine;

public class GenericDeviceUsableInterfaceServer : BaseUsableDevice, IUsable {
	bool _alreadyUsing;
	public bool HasOpenAnimation;

	public override void OnBeginUse(WorldItemInteractServer player) {
		if (_alreadyUsing) {
			return;
		}
		if (HasOpenAnimation) {
			RPC("StartUseClientVisual", uLink.RPCMode.Others);
		}
		_alreadyUsing = true;
	}

	public override void OnEndUse(WorldItemInteractServer player) {
		if (!_alreadyUsing || _currentlyUsing.Count != 0) {
			return;
		}
		if (HasOpenAnimation) {
			RPC("EndUseClientVisual", uLink.RPCMode.Others);
		}
		_alreadyUsing = false;
	}
}
