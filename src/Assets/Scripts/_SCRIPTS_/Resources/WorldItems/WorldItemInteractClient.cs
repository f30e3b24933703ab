using System;
using UnityEngine;
using uLink;
using Assets.Scripts.Core;
using Emotes;

/// <summary>
/// Main class for processing input that is used to interact with usable world items (e.g. usable doors)
/// Attached to human prefab and standing reference prefabs.
/// 
/// Referenced in CharacterMotorSetup - as part of it's setup method.
/// </summary>
public class WorldItemInteractClient : HurtMonoBehavior {
	/// <summary>
	/// Compared squared in CheckDistanceBreakTouch: 5.1 squared is 26.01.
	/// </summary>
	private const float TOUCHING_BREAK_DIST = 5.1f; //Dist required to break connection between us and prop.	
	/// <summary>
	/// A touch ends when the raycast has not re-hit for this many seconds, unless the item is in
	/// use.
	/// </summary>
	private const float TOUCHING_USE_TIMEOUT = 0.5f;

	private Transform _camTransform;
	private IUsableClient _currentlyTouching;
	private float _lastTouch;

	private bool _using;
	private bool _touching;
	public PlayerIdentity OwnerIdentity;
	private bool _lastUseButton;

	private Transform _thirdPersonCamPos;
	private CharacterMotorSimple _character;
	private EmoteManagerOwner _emoteManager;

	private Vector3 _lastTouchPosition;

	private void Start() {
		_camTransform = GetComponentInChildren<CamPivot>().gameObject.transform; 
		_thirdPersonCamPos = GetComponentInChildren<CamPosition>().transform; 
		_character = GetComponent<CharacterMotorSimple>();
		_emoteManager = GetComponent<EmoteManagerOwner>();
	}

	/// <summary>
	/// Called in the CharacterMotorSimple, if ourself.
	/// </summary>
	/// <param name="input">Input.</param>
	public void Think(ref InputControls input) {
		CheckVicinity();

		//Begin use / end use
		if (_touching && HasTouching()) {
			// Reacts only to press and release edges. _lastUseButton holds the previous frame's
			// state.
			if (input.Use && !_lastUseButton) {
				if (!_using) {
					BeginUse(); //Works for both touches
				} else if (_using && !_currentlyTouching.HoldToUse()) {
					EndTouch();
				}
			} else if (!input.Use && _lastUseButton) {
				// Hold-style items end on release.
				if (_using && _currentlyTouching.HoldToUse()) {
					EndTouch();
				}
			}
		}
		// Updated every frame, so a button already held when a target comes into view does not
		// count as a press.
		_lastUseButton = input.Use;
	}

	/// <summary>
	/// Given we don't use Ray receivcers from the UnityEngine, I use my own server sided receiver stuff here.
	/// Only called if it's our object.
	/// </summary>
	public void CheckVicinity() {
		//Forward vector of the camera
		Vector3 camForwardVector;
		//Position of the camera
		Vector3 camPositionVector; 

		if (_character.State.Perspective == EPerspective.FirstPerson) {
			camForwardVector = _camTransform.rotation * Vector3.forward;
			camPositionVector = _camTransform.position;
		} else {
			camForwardVector = _thirdPersonCamPos.rotation * Vector3.forward;
			camPositionVector = _thirdPersonCamPos.position;
		}

		// no action is interactable when in a vehicle or emoting
		if (_character.InsideVehicle != null || 
			_emoteManager.CurrentlyEmoting || 
			_emoteManager.CurrentlyExiting) {
			EndTouch();
			return;
		}

		RaycastHit raycastToUsableObject;
		int mask = LayerMaskManager.Interactions;

		//see if we can find an interactable
		if (!_using && Physics.Raycast(
			camPositionVector,
			camForwardVector,
			out raycastToUsableObject,
			10, //Useable range, this doesn't do anything anyway.
			mask)) {
			
			//try assigning to a usableclient
			IUsableClient usableFound = raycastToUsableObject.transform.gameObject.GetComponentByInterface<IUsableClient>();

			//if we found an interactable, check eyesight and distance.
			if (usableFound != null) {
				// First person skips the eyesight check but enforces 3 m from the pivot. Third
				// person skips the 3 m check, but EyesightCheck casts only 3 m from the same
				// pivot.
				if (_character.State.Perspective == EPerspective.FirstPerson || //skip it on first person
					EyesightCheck(_camTransform.position, raycastToUsableObject.point, raycastToUsableObject.collider, mask)) {
					if (_character.State.Perspective == EPerspective.ThirdPerson || //skip it on third person
						(raycastToUsableObject.point - _camTransform.position).sqrMagnitude < 3f * 3f) {
						
						_lastTouch = Time.time;
						_lastTouchPosition = raycastToUsableObject.point;

						// Only a change of target ends the previous touch. Hitting the same target
						// just refreshes _lastTouch.
						if (_currentlyTouching != usableFound) {
							EndTouch(); //ensure that the last touch is dispatched;
							BeginTouch(usableFound); //begin a new touch
						}
					}
				}
			}
		}

		// This timeout never ends a touch that is in use.
		if (HasTouching() && Time.time - _lastTouch > TOUCHING_USE_TIMEOUT && !_using) {
			EndTouch();
		}

		CheckDistanceBreakTouch();
	}

	private void BeginTouch(IUsableClient touching) {
		_touching = true;
		_currentlyTouching = touching;
		_currentlyTouching.StartTouchClient();

		InteractionDisplayData displayData = _currentlyTouching.GetDisplayData();
		Singleton<InteractPopupOverlay>.Instance.OpenOverlay(displayData);
	}

	/// <summary>
	/// Called if it belongs to us, we end our current touch on a given object.
	/// </summary>
	public void EndTouch() {
		if (_touching) {
			// Use ends before touch, so the target sees EndUse before EndTouchClient.
			if (_using) {
				EndUse();
			}
			_touching = false;

			if (HasTouching()) {
				_currentlyTouching.EndTouchClient();
			}

			//setting this flag allows us to safely call EndTouch in OnDestroy without worrying
			//about trying to access the instance after it has been destroyed.
			if (Singleton<InteractPopupOverlay>.HasInstance()) {
				Singleton<InteractPopupOverlay>.Instance.CloseOverlay();
			}
		}

		// Cleared even when not touching, so HasTouching is false afterwards.
		_currentlyTouching = null;
	}

	private void BeginUse() {
		_using = true;
		_currentlyTouching.StartUse(this);
	}

	public void EndUse() {
		if (_using) {
			// Cleared before the call, so a throwing EndUse still leaves this side not using.
			_using = false;
			if (HasTouching()) {
				// The target can be destroyed between HasTouching and EndUse. The exception is
				// logged and not rethrown.
				try {
					_currentlyTouching.EndUse(this);
				} catch (Exception ex) {
					Debug.Log("End use failed race condition " + ex.Message + "\n" + ex.StackTrace); //erroneous race condition may cause this twice.
				}
			}
		}
	}

	/// <summary>
	/// Unfortunately raycash's only trigger against colliders, thus we do our own with a mask, so we can skip pass receivers.
	/// </summary>
	/// <returns><c>true</c> if the ray hits, <c>false</c> otherwise.</returns>
	/// <param name="origin">Ray's origin location.</param>
	/// <param name="target">Target to cast to.</param>
	/// <param name="expected">Collider we should get back.</param>
	/// <param name="mask">Mask to use.</param>
	private bool EyesightCheck(Vector3 origin, Vector3 target, Collider expected, int mask) {
		RaycastHit hit;
		if (Physics.Raycast(origin, target  - origin, out hit, 3, mask)) {
			// The hit must be the expected collider. Anything on the mask in between blocks it.
			return hit.collider == expected;
		}
		return false;
	}

	private void CheckDistanceBreakTouch() {
		//safety check, we have no current object to check so just dump out early.
		if (_touching && !HasTouching()) {
			EndTouch();
			return;
		}

		// Distance runs from the first-person pivot to the last hit point, even in third person.
		if (_touching && Vector3.SqrMagnitude(_lastTouchPosition - _camTransform.position) > Mathf.Pow(TOUCHING_BREAK_DIST, 2)) {
			EndTouch();
		}
	}

	public Vector3 LookDirection {
		get {
			return _camTransform.TransformDirection(Vector3.forward);
		}
	}

	private bool HasTouching() {
		// IsNullOrDestroyed also covers a destroyed object behind the interface reference.
		return !_currentlyTouching.IsNullOrDestroyed() && _currentlyTouching.IsActive();
	}

	private void OnDestroy() {
		// Ends any use and touch, so the target and the overlay are not left open.
		EndTouch();
	}


}
