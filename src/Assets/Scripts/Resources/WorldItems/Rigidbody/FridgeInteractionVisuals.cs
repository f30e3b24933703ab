/*
 * Animates a fridge door on clients. The two RPCs set a target angle and play a sound, and Update
 * then swings the door toward that angle each frame, about its local up axis.
 */
using UnityEngine;
using uLink;

public class FridgeInteractionVisuals : HurtMonoBehavior {
	public Transform Door;
	public Transform Handle;

	private AudioSource _source;
	public AudioClip OpeningSound;
	public AudioClip ClosingSound;

	public float RotationSpeed = 0.1f;
	public float ClosingSoundDelay = 0.3f;	//sync'ing audio and door animation

	private float _targetRotation;
	private float _currentRotation;

	void Awake () {
		_source = gameObject.GetComponent<AudioSource>();
	}
	
	// Update is called once per frame
	public void Update () {
		if (Mathf.Approximately(_currentRotation, _targetRotation)) {
			return;
		}

		// MoveTowards caps each step at RotationSpeed * deltaTime degrees and lands exactly on the
		// target, so the Approximately check above stops further updates.
		_currentRotation = Mathf.MoveTowards(_currentRotation, _targetRotation, RotationSpeed * Time.deltaTime);
		Door.localRotation = Quaternion.AngleAxis(_currentRotation, Vector3.up);
	}

	
	[uLink.RPC]
	public void StartUseClientVisual() {
		// The negative angle opens the door 45 degrees one way, and EndUseClientVisual turns it
		// back to 0.
		_targetRotation = -45f;
		_source.enabled = true;
		_source.clip = OpeningSound;
		_source.Play();
	}

	
	[uLink.RPC]
	public void EndUseClientVisual() {
		_targetRotation = 0f;
		_source.clip = ClosingSound;
		_source.PlayDelayed(ClosingSoundDelay);
	}
}
