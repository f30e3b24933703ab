/*
 * Rotating single door: SetState sets a target of 0 for closed or 1 for open and starts a Move
 * coroutine that steps a normalized rotation toward it at RotationSpeed per second. Each frame the
 * door's local rotation is interpolated between ClosedRotation and OpenRotation by that value. The
 * collider is switched off once the rotation passes DisableLimits.x; turning it back on is left to
 * the FinishMove override, and OnStateSet lets subclasses react as a change begins.
 */
using uLink;
using UnityEngine;
using System.Collections;
using System;

public class DoorSingle : HurtMonoBehavior {

	public bool Collide;
	
	public bool IsOpen;

	[Serializable]
	public struct DoorObjectConfiguration{
		public Transform Transform;
		public BoxCollider Collider;
		public Quaternion OpenRotation;
		public Quaternion ClosedRotation;
	}

	[HideInInspector] public DoorObjectConfiguration DoorObject;

	public BoxCollider DoorCollider;

	public float ColliderReductionCoefficient = 0.75f;

	private float _targetNormalizedRotation;
	private float _normalizedRotation;
	private Coroutine _currentMovement;
	public float RotationSpeed = 50f;

	public Vector2 DisableLimits;

	public virtual void OnNetInstantiate() {
		_targetNormalizedRotation = 0f;
		_normalizedRotation = 0f;

		DoorCollider.enabled = true;
		DoorObject.Transform.localRotation = DoorObject.ClosedRotation;
		IsOpen = false;
	}

	/// <summary>
	/// On the server IsOpen still holds the old state here, so the collider is on while a closed
	/// door starts to swing.
	/// </summary>
	private IEnumerator Move(bool open) {

		if (Network.isServer) {
			DoorCollider.enabled = !IsOpen;
		}

		yield return null;
		while (true) {
			// Example: RotationSpeed 2 at 60 fps moves about 0.033 per frame, half a second for a
			// full swing; the default 50 covers it in a couple of frames.
			_normalizedRotation = Mathf.MoveTowards(_normalizedRotation, _targetNormalizedRotation, RotationSpeed * Time.deltaTime);

			DoorObject.Transform.localRotation = Quaternion.Lerp(DoorObject.ClosedRotation, DoorObject.OpenRotation, _normalizedRotation);

			// The collider is turned off past DisableLimits.x whether opening or closing;
			// DisableLimits.y is not read here.
			if (_normalizedRotation > DisableLimits.x) {
				DoorCollider.enabled = false;
			}

			// Within 0.01 of the target counts as arrived.
			if (Mathf.Abs( _normalizedRotation - _targetNormalizedRotation) < 0.01f) {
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
	/// current normalized rotation.
	/// </summary>
	protected void SetState(bool open) {
		if (_currentMovement != null) {
			StopCoroutine(_currentMovement);
			_currentMovement = null;
		}
		_targetNormalizedRotation = open?1:0;

		_currentMovement = StartCoroutine(Move(open));

		OnStateSet(open);
	}

	

	protected virtual void OnStateSet(bool open) {
		
	}
}
