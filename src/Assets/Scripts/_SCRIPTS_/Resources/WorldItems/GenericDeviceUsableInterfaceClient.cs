/*
 * Opens and closes a named interaction window on the client while this device is in use. The
 * window is looked up only off the server. _isUsing lets OnNetDestroy close a window that is still
 * open when the object goes away.
 */
using UnityEngine;
using uLink;
using System;

public class GenericDeviceUsableInterfaceClient : BaseUsableDeviceClient {

	private IInteractionWindow _window;
	public string WindowName;
	public bool _isUsing;

	public void Start() {
		if (!uLink.Network.isServer) {
			_window = SimpleWindowManager.GetWindow(WindowName) as IInteractionWindow;
		}
	}
	
	public override void OnNetInstantiate() {
		_isUsing = false;
	}	

	public override void OnStartUse() {
		_window.SetContext(gameObject);
		_window.Open();
		_isUsing = true;
	}

	public override void OnEndUse() {
		_window.Close();
		_isUsing = false;
	}

	public void OnNetDestroy() {
		if (Environment.HasShutdownStarted || uLink.Network.isServer || _window == null) {
			return;
		}

		if (_isUsing) {
			_window.Close();
		}
	}

}
