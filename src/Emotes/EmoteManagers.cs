/*
 * Runs character emotes as client-side coroutines. A fixed table maps emote types to
 * EmoteConfigurations built by chained setters, and SetData must pick the entry before BeginEmote
 * or ExitEmote run, since both read CurrentEmoteConfiguration. BeginEmote forces perspective and
 * controls, fires animator triggers, waits the entry time, then hands off to UpdateEmote, which
 * re-applies the constraints each frame; ExitEmote ends the animation, waits the exit time and
 * undoes them. The owner subclass turns input into start and end RPCs and runs the coroutines in
 * the handlers; the proxy starts them directly by name.
 */
namespace Emotes
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    public class EmoteConfiguration
    {
        public bool CancellableEarly = true;
        public bool DisablesMovement;
        public WaitForSeconds DurationWaiter;
        public bool ForcesThirdPerson;
        public bool EndSelf;
        public const float MinimumCancelWait = .2f;
        public WaitForSeconds ExitTimeWaiter;
        public bool Crouch;
        public float EntryTime;
        public WaitForSeconds EntryTimeWaiter;

        public EmoteConfiguration()
        {
            // Emotes without SetEntryTime still wait 0.2 seconds before crouching and ticking, but
            // EntryTime stays 0, so the owner's cancel prompt can show from the first tick.
            EntryTimeWaiter = new WaitForSeconds(MinimumCancelWait);
        }

        /// <summary>
        /// Each setter returns this so a configuration can be built in one chained expression, as
        /// BuildMappings does.
        /// </summary>
        public EmoteConfiguration SetDisablesMovement(bool disablesMovement)
        {
            DisablesMovement = disablesMovement;
            return this;
        }

        public EmoteConfiguration SetExitTime(float exitTime)
        {
       
            // Until this is called ExitTimeWaiter is null, and yielding null in ExitEmote waits
            // just one frame before movement is restored.
            ExitTimeWaiter = new WaitForSeconds(exitTime);
            return this;
        }

        public EmoteConfiguration SetForceThirdPerson(bool forceThirdPerson)
        {
            ForcesThirdPerson = forceThirdPerson;
            return this;
        }

        public EmoteConfiguration SetEndSelf(bool endSelf)
        {
            EndSelf = endSelf;
            return this;
        }

        public EmoteConfiguration SetDuration(float duration)
        {
            DurationWaiter = new WaitForSeconds(duration);
            return this;
        }

        public EmoteConfiguration SetCrouch(bool crouch)
        {
            Crouch = crouch;
            return this;
        }

        public EmoteConfiguration SetCancellableEarly(bool cancellable)
        {
            CancellableEarly = cancellable;
            return this;
        }

        public EmoteConfiguration SetEntryTime(float entryTime)
        {
            EntryTime = entryTime;
            // The float and the waiter are set together: the waiter delays BeginEmote, and the
            // float is compared with Timer in the owner's TickEmote.
            EntryTimeWaiter = new WaitForSeconds(entryTime);
            return this;
        }
    }

    public abstract class EmoteManagerCommon : HurtMonoBehavior
    {
        public Animator[] Animators;
        protected PlayerStatManager StatManager;

        public bool CurrentlyExiting;
        protected CharacterMotorSimple CharacterMotor;
        protected EEmoteType CurrentEmote;
        protected EmoteConfiguration CurrentEmoteConfiguration;
        public bool CurrentlyEmoting;
        protected float Timer;
        protected bool CrouchingCache;
        protected EPerspective PerspectiveCache;
        private Dictionary<EEmoteType, EmoteConfiguration> _emoteMapping;
        protected Coroutine CurrentEmoteCoroutine;

        /// <summary>
        /// Initialize runs last, after the mapping and both component lookups, so subclass setup
        /// can use them.
        /// </summary>
        protected virtual void Awake()
        {
            if (_emoteMapping == null)
            {
                BuildMappings();
            }

            StatManager = GetComponent<PlayerStatManager>();
            CharacterMotor = GetComponent<CharacterMotorSimple>();

            Initialize();
        }

        private void BuildMappings()
        {
            // Seven emotes are listed; any other EEmoteType passed to SetData throws
            // KeyNotFoundException. Example: Surrender disables movement, forces third person,
            // crouches after a 2-second entry and takes 4 seconds to exit.
            _emoteMapping = new Dictionary<EEmoteType, EmoteConfiguration>()
            {
                {EEmoteType.Salute, new EmoteConfiguration().SetForceThirdPerson(true) },
                {EEmoteType.Bird, new EmoteConfiguration().SetForceThirdPerson(true) },
                {EEmoteType.HandsUp, new EmoteConfiguration().SetForceThirdPerson(true).SetCancellableEarly(false).SetEntryTime(.5f).SetExitTime(2f) },
                {EEmoteType.Facepalm, new EmoteConfiguration().SetForceThirdPerson(true).SetEndSelf(true).SetDuration(5.1f)},
                {EEmoteType.Surrender, new EmoteConfiguration().SetDisablesMovement(true).SetForceThirdPerson(true).SetCrouch(true).SetEntryTime(2f).SetExitTime(4f)},
                {EEmoteType.Airhump, new EmoteConfiguration().SetDisablesMovement(true).SetForceThirdPerson(true)},
                {EEmoteType.Point, new EmoteConfiguration().SetForceThirdPerson(true)}
            };
        }

        protected void SetData(EEmoteType emote)
        {
            CurrentEmoteConfiguration = _emoteMapping[emote];
            CurrentEmote = emote;
        }

        protected IEnumerator BeginEmote(EEmoteType emote)
        {
            // Only clients run emotes; on any other peer the coroutine ends before touching state.
            if (!uLink.Network.isClient)
            {
                Debug.LogError("Calling this from the server?");
                yield break;
            }
            CurrentlyEmoting = true;

            if (CurrentEmoteConfiguration.ForcesThirdPerson)
            {
                // The perspective is saved before the switch so EndMovement can return to it.
                PerspectiveCache = CharacterMotor.State.Perspective;
                CharacterMotor.ChangePerspective(EPerspective.ThirdPerson);
                CharacterMotor.LockPerspective(true);
            }

            if (CurrentEmoteConfiguration.DisablesMovement)
            {
                CharacterMotor.DisableControls();
            }

            yield return null;

            for (int a = 0; a < Animators.Length; a++)
            {
                var animator = Animators[a];
                // Inactive or disabled animators are skipped, here and in the exit loop.
                if (!animator.isActiveAndEnabled)
                {
                    continue;
                }
                // Clearing a leftover EndEmote trigger leaves only this start pending when the
                // animator next evaluates; EmoteIndex carries the enum's integer value.
                animator.ResetTrigger("EndEmote");
                animator.SetInteger("EmoteIndex", (int)emote);
                animator.SetTrigger("StartEmote"); 
            }

            yield return CurrentEmoteConfiguration.EntryTimeWaiter;

            if (CurrentEmoteConfiguration.Crouch)
            {
                // The crouch state is saved only after the entry wait, and ExitEmote puts it back.
                CrouchingCache = CharacterMotor.State.IsCrouching;
                CharacterMotor.State.IsCrouching = true;
            }

            // UpdateEmote runs as its own coroutine and this one waits for it, so BeginEmote does
            // not finish until the emote loop ends.
            yield return StartCoroutine(UpdateEmote());
        }

        protected IEnumerator UpdateEmote()
        {
            while (CurrentlyEmoting)
            {
                if (CurrentEmoteConfiguration != null)
                {
                    // Timer adds each frame's deltaTime while emoting; the owner's TickEmote
                    // compares it with EntryTime.
                    Timer += Time.deltaTime;
                    TickMovement();
                    TickEmote();
                }
                else
                {
                    CurrentlyEmoting = false;
                }
                yield return null;
            }
        }

        /// <summary>
        /// Re-applies the configuration's constraints every frame, so crouch, controls or
        /// perspective changed elsewhere during the emote are set back on the next tick.
        /// </summary>
        protected void TickMovement()
        {
            if (CurrentEmoteConfiguration.Crouch)
            {
                CharacterMotor.State.IsCrouching = true;
            }

            if (CurrentEmoteConfiguration.DisablesMovement)
            {
                CharacterMotor.DisableControls();
            }

            if (CurrentEmoteConfiguration.ForcesThirdPerson)
            {
                CharacterMotor.ChangePerspective(EPerspective.ThirdPerson);
            }
        }

        /// <summary>
        /// Undoes only what the configuration imposed: perspective is unlocked and set back to the
        /// value saved in BeginEmote, and controls are re-enabled; crouch is handled in ExitEmote.
        /// </summary>
        protected void EndMovement()
        {
            if (CurrentEmoteConfiguration.ForcesThirdPerson)
            {
                CharacterMotor.LockPerspective(false);
                CharacterMotor.ChangePerspective(PerspectiveCache);
            }

            if (CurrentEmoteConfiguration.DisablesMovement)
            {
                CharacterMotor.EnableControls();
            }

        }

        protected IEnumerator ExitEmote()
        {
            if (!uLink.Network.isClient)
            {
                Debug.LogError("Calling this from the server?");
                yield break;
            }
            // Clearing CurrentlyEmoting ends UpdateEmote's loop; CurrentlyExiting stays true
            // through the exit wait, which keeps the owner from opening the emote menu meanwhile.
            CurrentlyEmoting = false;
            CurrentlyExiting = true;

            for (int a = 0; a < Animators.Length; a++)
            {
                var animator = Animators[a];
                if (!animator.isActiveAndEnabled)
                {
                    continue;
                }
                animator.SetTrigger("EndEmote");
                // StartEmote is reset so a start the animator has not yet consumed is not acted on
                // after the end.
                animator.ResetTrigger("StartEmote");
            }

            // Crouch is restored at once, but perspective and controls only after the exit wait: 4
            // seconds later for Surrender, 2 for HandsUp.
            if (CurrentEmoteConfiguration.Crouch)
            {
                CharacterMotor.State.IsCrouching = CrouchingCache;
            }

            yield return CurrentEmoteConfiguration.ExitTimeWaiter;

            EndMovement();
            CurrentlyExiting = false;
        }

        protected virtual void Initialize()
        {

        }

        protected virtual void TickEmote()
        {

        }

    }

    public class EmoteManagerOwner : EmoteManagerCommon
    {
        PlayerHudManager _hudManager;
        private EEmoteType _lastEmote;

        protected override void Initialize()
        {
            _hudManager = GetComponent<PlayerHudManager>();
            // The menu action is bound for press, release and double press, and each emote gets a
            // hotkey action whose name equals its EEmoteType name, so input action names must
            // match the enum names.
            Singleton<GameManager>.Instance.CurrentPlayerInput.AddInputEventDelegate(OnEmoteMenuButton, Rewired.UpdateLoopType.Update, Rewired.InputActionEventType.ButtonJustPressed, "EmoteMenu");
            Singleton<GameManager>.Instance.CurrentPlayerInput.AddInputEventDelegate(OnEmoteMenuButton, Rewired.UpdateLoopType.Update, Rewired.InputActionEventType.ButtonJustReleased, "EmoteMenu");
            Singleton<GameManager>.Instance.CurrentPlayerInput.AddInputEventDelegate(OnEmoteMenuButtonDoublePressed, Rewired.UpdateLoopType.Update, Rewired.InputActionEventType.ButtonDoublePressed, "EmoteMenu");

            var itemNames = Enum.GetNames(typeof(EEmoteType)).ToArray();
            for (int a = 0; a < itemNames.Length; a++)
            {
                Singleton<GameManager>.Instance.CurrentPlayerInput.AddInputEventDelegate(OnEmoteHotkeyButton, Rewired.UpdateLoopType.Update, Rewired.InputActionEventType.ButtonJustPressed, itemNames[a]);
                Singleton<GameManager>.Instance.CurrentPlayerInput.AddInputEventDelegate(OnEmoteHotkeyButton, Rewired.UpdateLoopType.Update, Rewired.InputActionEventType.ButtonJustReleased, itemNames[a]);
            }
        }

        private void OnEmoteMenuButtonDoublePressed(Rewired.InputActionEventData obj)
        {
            // Input is dropped while the HUD refuses it or UI focus locks it, the same test in all
            // three handlers.
            if (!_hudManager.AcceptInput || Singleton<UIFocusManager>.Instance.InputLocked)
            {
                return;
            }
            // A double press replays the last emote passed to RPCStartEmote; before any start,
            // _lastEmote holds the enum's default value.
            if (!CurrentlyEmoting)
            {
                try
                {
                    BeginEmoteOwner(_lastEmote);
                }
                catch (Exception)
                {

                }
            }
        }

        private void OnEmoteMenuButton(Rewired.InputActionEventData obj)
        {
            if (!_hudManager.AcceptInput || Singleton<UIFocusManager>.Instance.InputLocked)
            {
                return;
            }
            try
            {
                // Releasing the menu button closes the browser if open; pressing it ends a running
                // emote, or opens the browser unless an exit is in progress or the character is in
                // a vehicle, wiring its button event to BeginEmoteOwner.
                if(obj.eventType == Rewired.InputActionEventType.ButtonJustReleased && Singleton<EmoteBrowserWindow>.Instance.IsOpen)
                {
                    Singleton<EmoteBrowserWindow>.Instance.Close();
                }
                if (obj.eventType == Rewired.InputActionEventType.ButtonJustPressed)
                {
                    if (CurrentlyEmoting)
                    {
                        EndEmoteOwner();
                    }
                    else if(!CurrentlyExiting && CharacterMotor.InsideVehicle == null)
                    {
                        Singleton<EmoteBrowserWindow>.Instance.Open();
                        Singleton<EmoteBrowserWindow>.Instance.OnEmoteButtonPressed.AddListener(BeginEmoteOwner);
                    }
                }
            }
            catch (Exception)
            {
                
            }

        }

        private void OnEmoteHotkeyButton(Rewired.InputActionEventData obj)
        {
            if (!_hudManager.AcceptInput || Singleton<UIFocusManager>.Instance.InputLocked)
            {
                return;
            }
            try
            {
                // The action name is parsed back into EEmoteType; a name that does not parse
                // throws and is swallowed by the catch.
                var parsed = (EEmoteType)Enum.Parse(typeof(EEmoteType), obj.actionName);
                if (obj.eventType == Rewired.InputActionEventType.ButtonJustPressed)
                {
                    // While emoting, only the current emote's hotkey ends it and other hotkeys are
                    // ignored; release events are bound but do nothing here.
                    if (CurrentlyEmoting)
                    {
                        if (CurrentEmote == parsed)
                        {
                            EndEmoteOwner();
                        }
                    }
                    else
                    {
                        BeginEmoteOwner(parsed);
                    }
                }
            }
            catch (Exception)
            {

            }



        }

        public void BeginEmoteOwner(EEmoteType emote)
        {
            if (!uLink.Network.isClient)
            {
                return;
            }
            // Sends the start request to the server; the emote begins only when RPCStartEmote
            // runs.
            this.RPC("RPCStartEmote", uLink.RPCMode.Server, emote);
        }

        [uLink.RPC]
        public void RPCStartEmote(EEmoteType type)
        {
            // On a non-client peer BeginEmote returns at once, so only _lastEmote and the
            // configuration change there.
            _lastEmote = type;
            SetData(type);

            if (CurrentEmoteCoroutine != null)
            {
                // Stopping the previous start or exit coroutine keeps it from carrying on with its
                // waits alongside the new start.
                StopCoroutine(CurrentEmoteCoroutine);
            }

            CurrentEmoteCoroutine = StartCoroutine(BeginEmote(type));

        }

        protected override void TickEmote()
        {
            if (Timer > CurrentEmoteConfiguration.EntryTime)
            {
                // Once Timer passes EntryTime the prompt is rebuilt every tick: the translated
                // template gets the translated name of the key mapped to EmoteMenu as its format
                // argument.
                var cancelString = LocalizationUtilities.TryTranslation("UI/Emotes/Cancel Emote");
                var keyString = LocalizationUtilities.TryTranslation("UI/InputElements/" + Singleton<OptionsManager>.Instance.ControlMappingQuery.GetMapping("EmoteMenu"));
                Singleton<EquipmentContextHUD>.Instance.SetTextRaw(string.Format(cancelString, keyString));
            }

        }

        public void EndEmoteOwner()
        {
            if (!uLink.Network.isClient)
            {
                return;
            }
            this.RPC("RPCEndEmote", uLink.RPCMode.Server);
        }

        [uLink.RPC]
        public void RPCEndEmote()
        {
            if (!uLink.Network.isClient)
            {
                return;
            }

            if (CurrentEmoteCoroutine != null)
            {
                StopCoroutine(CurrentEmoteCoroutine);
            }

            // The cancel prompt is cleared even when the object is inactive.
            Singleton<EquipmentContextHUD>.Instance.SetTextRaw(String.Empty);

            // Unity does not start coroutines on an inactive GameObject, so in that case the exit
            // animation and movement restore are skipped.
            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            CurrentEmoteCoroutine = StartCoroutine(ExitEmote());

        }

        private void OnDestroy()
        {
            // Unbinds the same delegates Initialize bound, skipped when the GameManager or its
            // input is already gone; any error is logged rather than thrown.
            if (!Singleton<GameManager>.HasInstance() || Singleton<GameManager>.Instance.CurrentPlayerInput == null)
            {
                return;
            }
            try
            {
                Singleton<GameManager>.Instance.CurrentPlayerInput.RemoveInputEventDelegate(OnEmoteMenuButton, Rewired.UpdateLoopType.Update, Rewired.InputActionEventType.ButtonJustPressed, "EmoteMenu");
                Singleton<GameManager>.Instance.CurrentPlayerInput.RemoveInputEventDelegate(OnEmoteMenuButton, Rewired.UpdateLoopType.Update, Rewired.InputActionEventType.ButtonJustReleased, "EmoteMenu");
                Singleton<GameManager>.Instance.CurrentPlayerInput.RemoveInputEventDelegate(OnEmoteMenuButtonDoublePressed, Rewired.UpdateLoopType.Update, Rewired.InputActionEventType.ButtonDoublePressed, "EmoteMenu");
                var itemNames = Enum.GetNames(typeof(EEmoteType)).ToArray();
                for (int a = 0; a < itemNames.Length; a++)
                {
                    Singleton<GameManager>.Instance.CurrentPlayerInput.RemoveInputEventDelegate(OnEmoteHotkeyButton, Rewired.UpdateLoopType.Update, Rewired.InputActionEventType.ButtonJustPressed, itemNames[a]);
                    Singleton<GameManager>.Instance.CurrentPlayerInput.RemoveInputEventDelegate(OnEmoteHotkeyButton, Rewired.UpdateLoopType.Update, Rewired.InputActionEventType.ButtonJustReleased, itemNames[a]);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("Error in EmoteManagerOwner.OnDestroy: \n" + ex.Message + ex.StackTrace);
            }
        }
    }

    public class EmoteManagerProxy : EmoteManagerCommon
    {
        public void StartEmoteProxy(EEmoteType type)
        {
            SetData(type);
            // StopCoroutine with a string stops only coroutines started with the string overload,
            // which is how these are started, so a repeat call replaces the running BeginEmote.
            StopCoroutine("BeginEmote");
            StartCoroutine("BeginEmote", type);
        }

        public void EndEmoteProxy()
        {
            StopCoroutine("ExitEmote");
            StartCoroutine("ExitEmote");

        }
    }
}
