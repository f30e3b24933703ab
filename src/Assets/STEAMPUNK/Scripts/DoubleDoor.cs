/*
 * Two-leaf door that swings both sides about their local up axis together: one normalized rotation
 * moves between 0 and 1, and each side's angle is that value times its own open angle. The
 * coroutine, collider handling and the SetState, FinishMove and OnStateSet hooks follow the single
 * door's pattern, with FinishMove left to subclasses.
 */
using uLink;
using UnityEngine;
using System.Collections;

public class DoubleDoor : HurtMonoBehavior {

	public bool IsOpen;
	
	public Transform LeftSide;
	public Transform RightSide;
	

	public BoxCollider DoorCollider;

	public float LeftSideRotationOpen;
	public float RightSideRotationOpen;

	private float _targetRotation;
	private float _rotation;
	private Coroutine _currentMovement;
	public float RotationSpeed = 50f;

	public Vector2 DisableLimits;

	public virtual void OnNetInstantiate() {
		_targetRotation = 0f;
		_rotation = 0f;
		IsOpen = false;

		// LeftSide may be unassigned and is then skipped; RightSide is used without a check.
		if (LeftSide) { 
			LeftSide.localRotation = Quaternion.identity;
		}
		RightSide.localRotation = Quaternion.identity;
	}

	private IEnumerator Move(bool open) {

		// On the server IsOpen still holds the old state, so the collider is on while a closed
		// door starts to open.
		if (Network.isServer) {
			DoorCollider.enabled = !IsOpen;
		}

		yield return null;
		while (true) {
			_rotation = Mathf.MoveTowards(_rotation, _targetRotation, RotationSpeed * Time.deltaTime);

			if (LeftSide) { 
				// Example: LeftSideRotationOpen -90, RightSideRotationOpen 90 and _rotation 0.5
				// put the sides at -45 and 45 degrees.
				LeftSide.localRotation = Quaternion.AngleAxis(LeftSideRotationOpen*_rotation, Vector3.up);
			}
			RightSide.localRotation = Quaternion.AngleAxis(RightSideRotationOpen*_rotation, Vector3.up);

			// The collider is turned off past DisableLimits.x in either direction; only the end
			// hook turns it back on.
			if (_rotation > DisableLimits.x) {
				DoorCollider.enabled = false;
			}

			if (Mathf.Abs( _rotation - _targetRotation) < 0.01f) {
				_currentMovement = null;
				FinishMove(open);
				yield break;
			}
			yield return null;	
		}

	}

	protected virtual void FinishMove(bool open) {
		
	}

	/// <summary>
	/// Stopping the running coroutine lets a new command reverse the door mid-swing from its
	/// current rotation.
	/// </summary>
	protected void SetState(bool open) {
		if (_currentMovement != null) {
			StopCoroutine(_currentMovement);
			_currentMovement = null;
		}
		_targetRotation = open?1:0;

		_currentMovement = StartCoroutine(Move(open));

		OnStateSet(open);
	}

	

	protected virtual void OnStateSet(bool open) {
		
	}
}
