/*
 * Slides a door transform in a straight line between a closed and an open local position over
 * MoveTime seconds, switching its box colliders on and off around the move. SetState starts each
 * move: it cancels any running slide, starts the Move coroutine and then calls OnStateSet.
 * FinishMove runs when the slide completes, before IsOpen and IsMoving are updated. Subclasses
 * override these two hooks for networking and sound.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DoorPillbox : HurtMonoBehavior {
	public bool IsOpen;

	public List<BoxCollider> DoorColliders;
	public Transform DoorTransform;
	public Vector3 OpenPosition;
	public Vector3 ClosedPosition;
	public float MoveTime = 1f;
	private Vector3 _targetPosition;
	private Coroutine _currentMovement;
	protected bool IsMoving;

	/// <summary>
	/// Snaps the door to closed with no animation and clears both state flags.
	/// </summary>
	public void OnNetInstantiate() {
		_targetPosition = ClosedPosition;
		DoorTransform.localPosition = ClosedPosition;
		IsOpen = false;
		IsMoving = false;
	}

	/// <summary>
	/// On the server IsOpen still holds the old state here, so colliders start enabled when a
	/// closed door begins to open; a client sets IsOpen before calling SetState.
	/// </summary>
	private IEnumerator Move(bool open) {
		IsMoving = true;
		SetCollidersEnabled(!IsOpen);
		var startTime = Time.time;
		var endTime = startTime + MoveTime;

		yield return null;

		while (true) {
			var time = Time.time;
			// n is the fraction of MoveTime elapsed, e.g. 0.5 s into a 1 s move gives 0.5;
			// Vector3.Lerp clamps it, so the last frame lands exactly on the end position.
			var n = (time - startTime) / (endTime - startTime);
			
			// After the first 10 percent of the move the colliders stay off until the end step
			// sets them.
			if (n > 0.1f) {
				SetCollidersEnabled(false);
			}

			// Lerp runs from OpenPosition at 0 to ClosedPosition at 1, so opening inverts n to
			// start closed and finish open.
			if (open) {
				n = 1 - n;
			}

			_targetPosition = Vector3.Lerp(OpenPosition, ClosedPosition, n);

			if (DoorTransform) {
				DoorTransform.localPosition = _targetPosition;
			}

			if (time > endTime) {
				_currentMovement = null;
				FinishMove(open);
				SetCollidersEnabled(!open);
				IsOpen = open;
				IsMoving = false;
				yield break;
			}

			yield return null;
		}
	}

	private void SetCollidersEnabled(bool value) {
		for (int i = 0; i < DoorColliders.Count; i++) {
			DoorColliders[i].enabled = value;
		}
	}

	protected virtual void FinishMove(bool open) {
	}

	/// <summary>
	/// Stopping the running coroutine first lets a new command replace a move midway, restarting
	/// the timed slide from the closed or open end.
	/// </summary>
	protected void SetState(bool open) {
		if (_currentMovement != null) {
			StopCoroutine(_currentMovement);
			_currentMovement = null;
		}
		_targetPosition = open ? OpenPosition : ClosedPosition;
		_currentMovement = StartCoroutine(Move(open));

		OnStateSet(open);
	}

	protected virtual void OnStateSet(bool open) {
	}
}
