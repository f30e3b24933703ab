/*
 * Client-side pillbox door that replays the server's state from the DOP RPC: it animates the door
 * and switches the interaction verb the player sees.
 */
using uLink;
using UnityEngine;

public class DoorPillboxClient : DoorPillbox {
	private AudioSource _source;
	public AudioClip OpenSound;
	public AudioClip CloseSound;

	private BaseUsableDeviceClient _usable;
	private bool _isMoving;
	private void Awake() {
		_source = GetComponent<AudioSource>();
		_usable = GetComponent<BaseUsableDeviceClient>();
	}

	[RPC]
	public void DOP(bool isOpen) {
		IsOpen = isOpen;
		SetState(isOpen);
		_usable.DisplayData.InteractionVerb = IsOpen ? EInteractionVerb.Close : EInteractionVerb.Open;
		_source.clip = isOpen ? OpenSound : CloseSound;
		// The open sound plays at once and the close sound half a second later.
		_source.PlayDelayed(IsOpen ? 0f : 0.5f);
	}
}
