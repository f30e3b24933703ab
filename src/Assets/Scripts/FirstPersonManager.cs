/*
 * Keeps this object's rotation matched to the focused player's CamPivot each LateUpdate, tracking
 * the pivot from the ClientReady game state until the state changes again.
 */
using Assets.Scripts.Core;
using UnityEngine;

/// <summary>
/// Handles transferring rotation from current controlled creature to first person arms
/// </summary>
public class FirstPersonManager : Singleton<FirstPersonManager>
{
	private Transform _focusedPlayerTransform;
	private CharacterAnimationInputs _focusedPlayerCharacterAnimationInputs;

	public Animator Animator;

	public override void Awake()
	{
		base.Awake();
		Singleton<GameManager>.Instance.OnGameStateChange += OnGameStateChange;
		Animator = GetComponentInChildren<Animator>();
	}

	/// <summary>
	/// On leaving ClientReady with a pivot cached, resets the ancestor CharacterAnimationInputs,
	/// looked up once and then kept, and drops the pivot.
	/// </summary>
	private void OnGameStateChange(EGameState oldState, EGameState newState)
	{
		if (newState == EGameState.ClientReady)
		{
			_focusedPlayerTransform = Singleton<GameManager>.Instance.FocusedPlayer.GetComponentInChildren<CamPivot>().transform;
		}
		else if (_focusedPlayerTransform)
		{
			if (_focusedPlayerCharacterAnimationInputs == null)
			{
				_focusedPlayerCharacterAnimationInputs = _focusedPlayerTransform.GetComponentInAncestors<CharacterAnimationInputs>();
			}
			_focusedPlayerCharacterAnimationInputs.Reset();

			_focusedPlayerTransform = null;
		}
	}

	private void LateUpdate()
	{
		// Skips when the animator is inactive or the pivot is unset or destroyed.
		if (!Animator.isActiveAndEnabled || !_focusedPlayerTransform)
		{
			return;
		}

		transform.rotation = _focusedPlayerTransform.rotation;
	}
}
