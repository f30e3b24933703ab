/*
 * Runs a character's emote on the server. BeginEmoteServer checks that the character can emote,
 * then starts a coroutine that overrides equipment, may force third person and disable controls,
 * waits the entry time, may crouch, and then runs the shared update loop. A buffered RPC tells
 * other peers the emote has started. EndEmoteServer can be reached from a death event, from
 * OnDisable, or from the end-self coroutine once the configured duration passes. It clears the
 * buffered start RPC and runs Reset, which restores crouching and, unless the end is instant,
 * waits the exit time before releasing equipment.
 */
using UnityEngine;
using System.Collections;

namespace Emotes
{
	public class EmoteManagerServer : EmoteManagerCommon
	{
		EquippedHandlerServer _equippedHandlerServer;
		Coroutine _endSelfCoroutine;

		EntityStats _stats;

		public EmoteManagerServer()
		{
		}

		protected override void Awake()
		{
			base.Awake();

			_equippedHandlerServer = GetComponent<EquippedHandlerServer>();
			_stats = GetComponent<EntityStats>();
			_stats.OnEventPublished += StatsOnOnEventPublished;
		}

		void StatsOnOnEventPublished(EntityEventData eventData, EntityEffectSourceData sourceData)
		{
			if (eventData.EventType == EEntityEventType.Die)
			{
				if (CurrentlyEmoting)
					EndEmoteServer(true);
			}
		}

		public void BeginEmoteServer(EEmoteType type)
		{
			// The emote is refused while one is already running, while a different emote is still
			// exiting, when the character is dead, in a vehicle or airborne; in each case the
			// owner gets a notification.
			if (CurrentlyEmoting || (type != CurrentEmote && CurrentlyExiting) || StatManager.Dead || CharacterMotor.InsideVehicle != null || !CharacterMotor.IsGrounded)
			{
				Singleton<AlertManager>.Instance.GenericTextNotificationServer("Alerts/Cant Emote", networkView.owner);
				return;
			}
			SetData(type);

			if (_endSelfCoroutine != null)
				StopCoroutine(_endSelfCoroutine);

			if (CurrentEmoteCoroutine != null)
				StopCoroutine(CurrentEmoteCoroutine);

			StartCoroutine(BeginEmoteServerAsync());
			// OthersBuffered also delivers the start to peers that join later, which is why
			// EndEmoteServer removes this buffered call.
			RPC("RPCStartEmote", uLink.RPCMode.OthersBuffered, type);
		}

		public IEnumerator BeginEmoteServerAsync()
		{
			Timer = 0;
			CurrentlyEmoting = true;

			_equippedHandlerServer.SetEquipOverride(true, true);

			if (CurrentEmoteConfiguration.EndSelf)
			{
				if (_endSelfCoroutine != null)
					StopCoroutine(_endSelfCoroutine);

				_endSelfCoroutine = StartCoroutine(EndSelf());
			}

			if (CurrentEmoteConfiguration.ForcesThirdPerson)
			{
				PerspectiveCache = CharacterMotor.State.Perspective;
				CharacterMotor.ChangePerspective(EPerspective.ThirdPerson);
				CharacterMotor.LockPerspective(true);
			}

			if (CurrentEmoteConfiguration.DisablesMovement)
			{
				CharacterMotor.DisableControls();
			}

			yield return CurrentEmoteConfiguration.EntryTimeWaiter;

			if (CurrentEmoteConfiguration.Crouch)
			{
				CrouchingCache = CharacterMotor.State.IsCrouching;
				CharacterMotor.State.IsCrouching = true;
			}

			yield return StartCoroutine(UpdateEmote());
		}

		protected override void TickEmote()
		{
			_equippedHandlerServer.SetEquipOverride(true, true);
		}

		IEnumerator EndSelf()
		{
			yield return CurrentEmoteConfiguration.DurationWaiter;
			EndEmoteServer();
		}

		public void EndEmoteServer(bool instant = false)
		{
			if (CurrentlyEmoting == false)
				return;
			// End requests are ignored before 0.2 seconds have passed, and also before the entry
			// time when the emote is not cancellable early. So a death at 0.1 seconds leaves the
			// emote running.
			if ((!CurrentEmoteConfiguration.CancellableEarly && Timer < CurrentEmoteConfiguration.EntryTime) || Timer < 0.2f)
				return;

			CurrentlyEmoting = false;
			CurrentlyExiting = true;

			RemoveRPCsByName("RPCStartEmote");
			RPC("RPCEndEmote", uLink.RPCMode.Others);
			if (CurrentEmoteCoroutine != null)
				StopCoroutine(CurrentEmoteCoroutine);
			CurrentEmoteCoroutine = StartCoroutine(Reset(instant));
		}

		IEnumerator Reset(bool instant)
		{
			if (CurrentEmoteConfiguration.Crouch)
			{
				CharacterMotor.State.IsCrouching = CrouchingCache;
			}

			if (!instant)
			{
				yield return CurrentEmoteConfiguration.ExitTimeWaiter;
			}
			_equippedHandlerServer.SetEquipOverride(false, true);
			CurrentlyExiting = false;
			EndMovement();
		}

		void OnDisable()
		{
			EndEmoteServer(true);
		}
	}
}
