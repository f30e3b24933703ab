/*
 * Turns the local player's device input into InputControls snapshots and a look direction. Awake
 * registers press and release callbacks for button actions, and those callbacks write into
 * _lastInput; Update adds up look axes and scroll, and keeps Jump and PrimaryFire presses, across
 * frames. Each SampleInput call uses up those buffers. It builds a new snapshot, turns buffered
 * mouse motion into a direction through GetDirectionVector, reports Jump, Crouch and
 * ChangePerspective only on the sample where they turn on, and clears the kept flags. For the
 * locally owned view, sensitivities are read from configuration on network instantiation and
 * written back on destroy.
 */
using System;
using System.Runtime.CompilerServices;
using Rewired;
using UnityEngine;
using uLink;

public class FPSInputController : HurtMonoBehavior
{
    /// <summary>
    /// Rewired player taken from GameManager in Awake; every callback registration, axis read and
    /// button read goes through it.
    /// </summary>
    private Rewired.Player _playerInput;
    /// <summary>
    /// Between samples, the callbacks write button states here; after SampleInput it holds the last
    /// snapshot, with PrimaryTrigger cleared so that flag only reports presses made since the
    /// previous sample.
    /// </summary>
    public InputControls _lastInput;
    /// <summary>
    /// Snapshot from the previous sample before edge filtering, so SampleInput can tell a button
    /// that just turned on from one that is still held.
    /// </summary>
    private InputControls _lastInputRaw;

    private bool _hasFocus;
    /// <summary>
    /// Yaw in degrees, pulled back by 360 once it passes ±360.
    /// </summary>
    private float _rotationX;
    /// <summary>
    /// Pitch in degrees, clamped to MinY..MaxY; positive values look up because it rotates about
    /// Vector3.left.
    /// </summary>
    private float _rotationY;

    /// <summary>
    /// Look deltas are added here every frame and applied and zeroed only in GetDirectionVector, so
    /// motion from frames between samples is not lost.
    /// </summary>
    private float _mouseBufferX;
    private float _mouseBufferY;

    /// <summary>
    /// Signed scroll total; SampleInput emits one wheel step for each MouseWheelIncrementSize it
    /// holds.
    /// </summary>
    private float _mouseWheelAccum;

    /// <summary>
    /// Stays true once Jump is seen held in any frame until SampleInput clears it, so a tap between
    /// samples still counts.
    /// </summary>
    private bool _jumpSinceLastUpdate;

    private bool _primarySinceLastUpdate;

    public Vector2[] _smoothMouseBuffer;

    public float xSensitivity = 3f;

    public float ySensitivity = 3f;

    public float MinY = -60f;

    public float MaxY = 60f;

    /// <summary>
    /// Forward (+Z); GetDirectionVector tilts it by pitch and then turns it by yaw.
    /// </summary>
    private Vector3 _baseDirectionVector = new Vector3(0f, 0f, 1f);

    public float MouseWheelIncrementSize = 0.1f;

    public bool SmoothMouse = true;

    public int SmoothSteps = 3;

    /// <summary>
    /// Applied to both sensitivities while the character is sighted, e.g. 3 * 0.6 = 1.8 per unit of
    /// mouse delta.
    /// </summary>
    public float SightedSensitivityScale = 0.6f;

    /// <summary>
    /// Rotation from before this sample's delta; it is blended 30% into the output angle to smooth
    /// it.
    /// </summary>
    private Vector2 _lastMouseSample = Vector2.zero;

    private CharacterMotorSimple _character;

    /// <summary>
    /// Looks up the character motor and the current Rewired player, so GameManager's input must
    /// already exist when this component wakes.
    /// </summary>
    private void Awake()
    {
        _jumpSinceLastUpdate = false;
        _primarySinceLastUpdate = false;
        _character = GetComponent<CharacterMotorSimple>();
        _playerInput = Singleton<GameManager>.Instance.CurrentPlayerInput;
        // Each handler is registered for press here and for release below, so GetButton reads true
        // in the press event and false in the release event, and the handler can mirror the held
        // state.
        _playerInput.AddInputEventDelegate(OnCrouchAction, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "Crouch");
        _playerInput.AddInputEventDelegate(OnSprintAction, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "Sprint");
        _playerInput.AddInputEventDelegate(OnHotbar1Action, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "Hotbar1");
        _playerInput.AddInputEventDelegate(OnHotbar2Action, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "Hotbar2");
        _playerInput.AddInputEventDelegate(OnHotbar3Action, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "Hotbar3");
        _playerInput.AddInputEventDelegate(OnHotbar4Action, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "Hotbar4");
        _playerInput.AddInputEventDelegate(OnHotbar5Action, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "Hotbar5");
        _playerInput.AddInputEventDelegate(OnHotbar6Action, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "Hotbar6");
        _playerInput.AddInputEventDelegate(OnHotbar7Action, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "Hotbar7");
        _playerInput.AddInputEventDelegate(OnHotbar8Action, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "Hotbar8");
        _playerInput.AddInputEventDelegate(OnDropItemAction, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "DropItem");
        _playerInput.AddInputEventDelegate(OnReloadAction, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "Reload");
        _playerInput.AddInputEventDelegate(OnPickupAllAction, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "PickupAll");
        _playerInput.AddInputEventDelegate(OnChatAction, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "Chat");
        _playerInput.AddInputEventDelegate(OnUseAction, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "Use");
        _playerInput.AddInputEventDelegate(OnChangePerspectiveAction, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "ChangePerspective");
        _playerInput.AddInputEventDelegate(OnPrimaryAction, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "PrimaryFire");

        // Release registrations; without them Crouch, Sprint and the others would stay true after
        // the button is let go.
        _playerInput.AddInputEventDelegate(OnCrouchAction, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, "Crouch");
        _playerInput.AddInputEventDelegate(OnSprintAction, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, "Sprint");
        _playerInput.AddInputEventDelegate(OnHotbar1Action, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, "Hotbar1");
        _playerInput.AddInputEventDelegate(OnHotbar2Action, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, "Hotbar2");
        _playerInput.AddInputEventDelegate(OnHotbar3Action, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, "Hotbar3");
        _playerInput.AddInputEventDelegate(OnHotbar4Action, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, "Hotbar4");
        _playerInput.AddInputEventDelegate(OnHotbar5Action, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, "Hotbar5");
        _playerInput.AddInputEventDelegate(OnHotbar6Action, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, "Hotbar6");
        _playerInput.AddInputEventDelegate(OnHotbar7Action, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, "Hotbar7");
        _playerInput.AddInputEventDelegate(OnHotbar8Action, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, "Hotbar8");
        _playerInput.AddInputEventDelegate(OnDropItemAction, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, "DropItem");
        _playerInput.AddInputEventDelegate(OnReloadAction, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, "Reload");
        _playerInput.AddInputEventDelegate(OnPickupAllAction, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, "PickupAll");
        _playerInput.AddInputEventDelegate(OnChatAction, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, "Chat");
        _playerInput.AddInputEventDelegate(OnUseAction, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, "Use");
        _playerInput.AddInputEventDelegate(OnChangePerspectiveAction, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, "ChangePerspective");
        _playerInput.AddInputEventDelegate(OnPrimaryAction, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, "PrimaryFire");
    }

    /// <summary>
    /// Uses OR, so a release never clears the flag; a press stays latched until SampleInput clears
    /// PrimaryTrigger after one snapshot.
    /// </summary>
    private void OnPrimaryAction(InputActionEventData inputActionEventData)
    {
        // Ignored while input is locked. Without window focus the event passes only if the flag is
        // already set, so a held button can still be released but not newly pressed.
        if (!HasFocus && !_lastInput.PrimaryTrigger || Singleton<UIFocusManager>.Instance.InputLocked)
        {
            return;
        }
        _lastInput.PrimaryTrigger |= inputActionEventData.GetButton();
    }

    /// <summary>
    /// Shared pattern for the state handlers below: same focus and lock guard, and the button state
    /// is assigned directly, so the release event sets it back to false.
    /// </summary>
    private void OnCrouchAction(InputActionEventData inputActionEventData)
    {
        if (!HasFocus && !_lastInput.Crouch || Singleton<UIFocusManager>.Instance.InputLocked)
        {
            return;
        }
        // Held state read into the next snapshot; SampleInput edge-filters Crouch, so it is
        // reported on only one sample per press.
        _lastInput.Crouch = inputActionEventData.GetButton();
    }

    private void OnSprintAction(InputActionEventData inputActionEventData)
    {
        if (!HasFocus && !_lastInput.Sprint || Singleton<UIFocusManager>.Instance.InputLocked)
        {
            return;
        }
        _lastInput.Sprint = inputActionEventData.GetButton();
    }

    /// <summary>
    /// Same guarded assignment as Crouch, one handler per hotbar slot; SampleInput copies these
    /// values through without edge filtering.
    /// </summary>
    private void OnHotbar1Action(InputActionEventData inputActionEventData)
    {
        if (!HasFocus && !_lastInput.Hotbar1 || Singleton<UIFocusManager>.Instance.InputLocked)
        {
            return;
        }
        _lastInput.Hotbar1 = inputActionEventData.GetButton();
    }

    private void OnHotbar2Action(InputActionEventData inputActionEventData)
    {
        if (!HasFocus && !_lastInput.Hotbar2 || Singleton<UIFocusManager>.Instance.InputLocked)
        {
            return;
        }
        _lastInput.Hotbar2 = inputActionEventData.GetButton();
    }

    private void OnHotbar3Action(InputActionEventData inputActionEventData)
    {
        if (!HasFocus && !_lastInput.Hotbar3 || Singleton<UIFocusManager>.Instance.InputLocked)
        {
            return;
        }
        _lastInput.Hotbar3 = inputActionEventData.GetButton();
    }

    private void OnHotbar4Action(InputActionEventData inputActionEventData)
    {
        if (!HasFocus && !_lastInput.Hotbar4 || Singleton<UIFocusManager>.Instance.InputLocked)
        {
            return;
        }
        _lastInput.Hotbar4 = inputActionEventData.GetButton();
    }

    private void OnHotbar5Action(InputActionEventData inputActionEventData)
    {
        if (!HasFocus && !_lastInput.Hotbar5 || Singleton<UIFocusManager>.Instance.InputLocked)
        {
            return;
        }
        _lastInput.Hotbar5 = inputActionEventData.GetButton();
    }

    private void OnHotbar6Action(InputActionEventData inputActionEventData)
    {
        if (!HasFocus && !_lastInput.Hotbar6 || Singleton<UIFocusManager>.Instance.InputLocked)
        {
            return;
        }
        _lastInput.Hotbar6 = inputActionEventData.GetButton();
    }

    private void OnHotbar7Action(InputActionEventData inputActionEventData)
    {
        if (!HasFocus && !_lastInput.Hotbar7 || Singleton<UIFocusManager>.Instance.InputLocked)
        {
            return;
        }
        _lastInput.Hotbar7 = inputActionEventData.GetButton();
    }

    private void OnHotbar8Action(InputActionEventData inputActionEventData)
    {
        if (!HasFocus && !_lastInput.Hotbar8 || Singleton<UIFocusManager>.Instance.InputLocked)
        {
            return;
        }
        _lastInput.Hotbar8 = inputActionEventData.GetButton();
    }

    private void OnReloadAction(InputActionEventData inputActionEventData)
    {
        if (!HasFocus && !_lastInput.Reload || Singleton<UIFocusManager>.Instance.InputLocked)
        {
            return;
        }
        _lastInput.Reload = inputActionEventData.GetButton();
    }

    private void OnPickupAllAction(InputActionEventData inputActionEventData)
    {
        if (!HasFocus && !_lastInput.PickupAll || Singleton<UIFocusManager>.Instance.InputLocked)
        {
            return;
        }
        _lastInput.PickupAll = inputActionEventData.GetButton();
    }

    private void OnChatAction(InputActionEventData inputActionEventData)
    {
        if (!HasFocus && !_lastInput.Chat || Singleton<UIFocusManager>.Instance.InputLocked)
        {
            return;
        }
        _lastInput.Chat = inputActionEventData.GetButton();
    }

    private void OnUseAction(InputActionEventData inputActionEventData)
    {
        if (!HasFocus && !_lastInput.Use || Singleton<UIFocusManager>.Instance.InputLocked)
        {
            return;
        }
        _lastInput.Use = inputActionEventData.GetButton();
    }

    private void OnChangePerspectiveAction(InputActionEventData inputActionEventData)
    {
        if (!HasFocus && !_lastInput.ChangePerspective || Singleton<UIFocusManager>.Instance.InputLocked)
        {
            return;
        }
        _lastInput.ChangePerspective = inputActionEventData.GetButton();
    }

    private void OnDropItemAction(InputActionEventData inputActionEventData)
    {
        if (!HasFocus && !_lastInput.DropItem || Singleton<UIFocusManager>.Instance.InputLocked)
        {
            return;
        }
        _lastInput.DropItem = inputActionEventData.GetButton();
    }

    /// <summary>
    /// Saves sensitivities for the owned view, then unregisters every callback that Awake added.
    /// </summary>
    private void OnDestroy()
    {
        if (networkView.isMine)
        {
            // Uses the same keys that OnNetInstantiate reads back.
            ConfigurationManager.SetFloat("xsens", xSensitivity);
            ConfigurationManager.SetFloat("ysens", ySensitivity);
        }
        // Skips unregistering when there is no player input, the game is quitting, or the Rewired
        // player is no longer playing.
        if (_playerInput == null || Singleton<GameManager>.IsQuitting() || !_playerInput.isPlaying)
        {
            return;
        }
        // A NullReferenceException thrown while removing delegates is caught so destruction can
        // finish.
        try
        {
            _playerInput.RemoveInputEventDelegate(OnCrouchAction, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "Crouch");
            _playerInput.RemoveInputEventDelegate(OnSprintAction, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "Sprint");
            _playerInput.RemoveInputEventDelegate(OnHotbar1Action, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "Hotbar1");
            _playerInput.RemoveInputEventDelegate(OnHotbar2Action, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "Hotbar2");
            _playerInput.RemoveInputEventDelegate(OnHotbar3Action, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "Hotbar3");
            _playerInput.RemoveInputEventDelegate(OnHotbar4Action, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "Hotbar4");
            _playerInput.RemoveInputEventDelegate(OnHotbar5Action, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "Hotbar5");
            _playerInput.RemoveInputEventDelegate(OnHotbar6Action, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "Hotbar6");
            _playerInput.RemoveInputEventDelegate(OnHotbar7Action, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "Hotbar7");
            _playerInput.RemoveInputEventDelegate(OnHotbar8Action, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "Hotbar8");
            _playerInput.RemoveInputEventDelegate(OnDropItemAction, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "DropItem");
            _playerInput.RemoveInputEventDelegate(OnReloadAction, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "Reload");
            _playerInput.RemoveInputEventDelegate(OnPickupAllAction, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "PickupAll");
            _playerInput.RemoveInputEventDelegate(OnChatAction, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "Chat");
            _playerInput.RemoveInputEventDelegate(OnUseAction, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "Use");
            _playerInput.RemoveInputEventDelegate(OnChangePerspectiveAction, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "ChangePerspective");
            _playerInput.RemoveInputEventDelegate(OnPrimaryAction, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, "PrimaryFire");

            _playerInput.RemoveInputEventDelegate(OnCrouchAction, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, "Crouch");
            _playerInput.RemoveInputEventDelegate(OnSprintAction, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, "Sprint");
            _playerInput.RemoveInputEventDelegate(OnHotbar1Action, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, "Hotbar1");
            _playerInput.RemoveInputEventDelegate(OnHotbar2Action, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, "Hotbar2");
            _playerInput.RemoveInputEventDelegate(OnHotbar3Action, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, "Hotbar3");
            _playerInput.RemoveInputEventDelegate(OnHotbar4Action, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, "Hotbar4");
            _playerInput.RemoveInputEventDelegate(OnHotbar5Action, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, "Hotbar5");
            _playerInput.RemoveInputEventDelegate(OnHotbar6Action, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, "Hotbar6");
            _playerInput.RemoveInputEventDelegate(OnHotbar7Action, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, "Hotbar7");
            _playerInput.RemoveInputEventDelegate(OnHotbar8Action, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, "Hotbar8");
            _playerInput.RemoveInputEventDelegate(OnDropItemAction, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, "DropItem");
            _playerInput.RemoveInputEventDelegate(OnReloadAction, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, "Reload");
            _playerInput.RemoveInputEventDelegate(OnPickupAllAction, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, "PickupAll");
            _playerInput.RemoveInputEventDelegate(OnChatAction, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, "Chat");
            _playerInput.RemoveInputEventDelegate(OnUseAction, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, "Use");
            _playerInput.RemoveInputEventDelegate(OnChangePerspectiveAction, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, "ChangePerspective");
            _playerInput.RemoveInputEventDelegate(OnPrimaryAction, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, "PrimaryFire");
            return;
        }
        catch (NullReferenceException)
        {
            return;
        }
    }

    /// <summary>
    /// Only the owning client loads stored sensitivities; the current field values are used when a
    /// key is absent.
    /// </summary>
    public void OnNetInstantiate()
    {
        if (uLink.Network.isClient && networkView.isMine)
        {
            xSensitivity = ConfigurationManager.GetFloat("xsens", xSensitivity);
            ySensitivity = ConfigurationManager.GetFloat("ysens", ySensitivity);
        }
    }

    /// <summary>
    /// Ignored on the server; on clients it snaps the look angles to the rotation sent by
    /// FPSInputControllerServer.
    /// </summary>
    [uLink.RPC]
    private void RPCResetViewAngle(Quaternion viewAngle, uLink.NetworkMessageInfo info)
    {
        if (uLink.Network.isServer)
        {
            return;
        }
        ResetViewAngle(viewAngle);
    }

    /// <summary>
    /// Yaw comes straight from euler y. Euler x lies in 0..360 and is mapped to -180..180, then
    /// negated to match the left-axis pitch; e.g. x = 350 gives -10, so _rotationY = 10 and the
    /// view looks 10° up.
    /// </summary>
    public void ResetViewAngle(Quaternion viewAngle)
    {
        _rotationX = viewAngle.eulerAngles.y;
        float pitch = viewAngle.eulerAngles.x;
        if (pitch > 180f)
        {
            pitch -= 360f;
        }
        _rotationY = -pitch;
    }

    private void OnApplicationFocus(bool focus)
    {
        // Keeps HasFocus in step with the application window; the button handlers read it.
        _hasFocus = focus;
    }

    private void Start()
    {
        _hasFocus = true; // the window has focus when the player spawns; OnApplicationFocus follows later changes
        // Gives the snapshot a valid forward direction before the first sample.
        _lastInput.DirectionVector = Vector3.forward;
        _mouseBufferX = 0f;
        _mouseBufferY = 0f;
        _mouseWheelAccum = 0;
    }

    public bool HasFocus
    {
        get { return _hasFocus; }
        set { _hasFocus = value; }
    }

    /// <summary>
    /// Runs on clients only. It gathers input every frame, while SampleInput may run at a different
    /// rate and consumes what was gathered.
    /// </summary>
    private void Update()
    {
        if (uLink.Network.isServer)
        {
            return;
        }
        bool uiFocused = Singleton<UIFocusManager>.Instance.UIFocused;
        // Look and scroll are not gathered while UI has focus, so moving the pointer in menus does
        // not turn the view.
        if (!uiFocused)
        {
            _mouseBufferX += _playerInput.GetAxis("LookX");
            _mouseBufferY += _playerInput.GetAxis("LookY");
            float scroll = _playerInput.GetAxis("Scroll");
            // Scroll of 0.001 or less is ignored as noise.
            if (Math.Abs(scroll) > 0.001)
            {
                // Scroll in the same direction adds to the total; a reversal drops the leftover,
                // because Max or Min then picks the new value. E.g. accum 0.05 with scroll 0.1
                // gives 0.15, and accum -0.05 with scroll 0.1 gives 0.1.
                _mouseWheelAccum = scroll > 0 ? Math.Max(scroll, _mouseWheelAccum + scroll) : Math.Min(scroll, _mouseWheelAccum + scroll);
            }
        }

        // Kept as true until the next SampleInput, so a press shorter than the gap between samples
        // still reaches the snapshot.
        _jumpSinceLastUpdate = _jumpSinceLastUpdate || _playerInput.GetButton("Jump");
        _primarySinceLastUpdate = _primarySinceLastUpdate || _playerInput.GetButton("PrimaryFire");
    }

    /// <summary>
    /// Applies the buffered deltas and zeroes the buffers, so each call uses up the motion gathered
    /// since the last one; SampleInput calls it once per non-UI sample.
    /// </summary>
    public Vector3 GetDirectionVector()
    {
        _lastMouseSample = new Vector2(_rotationX, _rotationY);
        bool isSighted = _character.IsSighted();
        // Sensitivity is scaled down while the character is sighted.
        _rotationX += _mouseBufferX * xSensitivity * (isSighted ? SightedSensitivityScale : 1f);
        _rotationY += _mouseBufferY * ySensitivity * (isSighted ? SightedSensitivityScale : 1f);

        _mouseBufferX = 0; _mouseBufferY = 0;

        // When yaw is about to wrap, the previous sample is shifted by the same 360 so the blend
        // does not sweep the long way round. E.g. previous 359, new 362: new wraps to 2 and
        // previous becomes -1, so the blend gives 0.7*2 + 0.3*(-1) = 1.1.
        _lastMouseSample.x = _rotationX > 360? _lastMouseSample.x - 360f : _lastMouseSample.x;
        _lastMouseSample.x = _rotationX < -360 ? _lastMouseSample.x + 360f : _lastMouseSample.x;

        _rotationX = _rotationX > 360? _rotationX - 360f : _rotationX;
        _rotationX = _rotationX < -360 ? _rotationX + 360f : _rotationX;
        // Stops the pitch from going past MinY or MaxY.
        _rotationY = Mathf.Clamp(_rotationY, MinY, MaxY);

        // Output angle is 70% of the current value plus 30% of the previous one, e.g. previous 10
        // and current 20 give 17°.
        Quaternion qX = Quaternion.AngleAxis((_rotationX * 0.70f + _lastMouseSample.x * 0.3f), Vector3.up);
        Quaternion qY = Quaternion.AngleAxis((_rotationY * 0.70f + _lastMouseSample.y * 0.3f), Vector3.left);
        // Pitch is applied first, around the local left axis, and yaw second, around world up, so
        // turning always stays level with the ground.
        Vector3 direction = qY * _baseDirectionVector;
        direction = qX * direction;

        return direction;
    }

    /// <summary>
    /// Builds one snapshot from live buttons, the states the callbacks wrote, buffered look and
    /// scroll, and the flags kept since the last sample, then resets the per-sample state.
    /// </summary>
    public InputControls SampleInput()
    {
        InputControls lastInput = _lastInput;
        if (!Singleton<UIFocusManager>.Instance.UIFocused)
        {
            bool mouseWheelDown;
            bool mouseWheelUp;
            mouseWheelDown = false;
            mouseWheelUp = false;
            // At most one step per direction per sample, and the remainder carries over; e.g.
            // accum 0.25 with increment 0.1 gives Up now, leaves 0.15, and gives another Up on the
            // next sample.
            if (_mouseWheelAccum >= (double)MouseWheelIncrementSize)
            {
                mouseWheelUp = true;
                _mouseWheelAccum -= MouseWheelIncrementSize;
            }
            if (_mouseWheelAccum <= -MouseWheelIncrementSize)
            {
                mouseWheelDown = true;
                _mouseWheelAccum += MouseWheelIncrementSize;
            }

            // Movement and Secondary are read live. Toggle-style buttons come from the callback
            // state in _lastInput. Jump and Primary also count presses kept since the last sample.
            lastInput = new InputControls
            {
                DirectionVector = GetDirectionVector(),
                StrafeLeft = _playerInput.GetButton("StrafeLeft"),
                StrafeRight = _playerInput.GetButton("StrafeRight"),
                Forward = _playerInput.GetButton("MoveForwards"),
                Backward = _playerInput.GetButton("MoveBackwards"),
                Jump = (_jumpSinceLastUpdate || _playerInput.GetButton("Jump")),
                Crouch = _lastInput.Crouch,
                Sprint = _lastInput.Sprint,
                Primary = _playerInput.GetButton("PrimaryFire") || _primarySinceLastUpdate,
                PrimaryTrigger = _lastInput.PrimaryTrigger,
                Secondary = _playerInput.GetButton("SecondaryFire"),
                Hotbar1 = _lastInput.Hotbar1,
                Hotbar2 = _lastInput.Hotbar2,
                Hotbar3 = _lastInput.Hotbar3,
                Hotbar4 = _lastInput.Hotbar4,
                Hotbar5 = _lastInput.Hotbar5,
                Hotbar6 = _lastInput.Hotbar6,
                Hotbar7 = _lastInput.Hotbar7,
                Hotbar8 = _lastInput.Hotbar8,
                DropItem = _lastInput.DropItem,
                Reload = _lastInput.Reload,
                PickupAll = _lastInput.PickupAll,
                Chat = _lastInput.Chat,
                Use = _lastInput.Use,
                ChangePerspective = _lastInput.ChangePerspective,
                MouseWheelDown = mouseWheelDown,
                MouseWheelUp = mouseWheelUp
            };
        }
        else
        {
            // While UI has focus the snapshot starts from _lastInput, so DirectionVector, hotbar,
            // Primary and similar fields carry over, while movement, jump, crouch, sprint, use and
            // wheel are forced off and buffered scroll is dropped.
            lastInput.Jump = false;
            lastInput.Crouch = false;
            lastInput.Sprint = false;
            lastInput.Forward = false;
            lastInput.Backward = false;
            lastInput.StrafeLeft = false;
            lastInput.StrafeRight = false;
            lastInput.Use = false;
            lastInput.MouseWheelDown = false;
            lastInput.MouseWheelUp = false;
            _mouseWheelAccum = 0f;
        }
        // Copy taken before edge filtering, so the next call compares against the held state; a
        // jump held for three samples reports true only on the first.
        InputControls lastInputRaw = lastInput;
        lastInput.Jump = !_lastInputRaw.Jump && lastInput.Jump;
        lastInput.ChangePerspective = !_lastInputRaw.ChangePerspective && lastInput.ChangePerspective;
        lastInput.Crouch = !_lastInputRaw.Crouch && lastInput.Crouch;
        // The kept flags are cleared only after they have gone into this snapshot.
        _jumpSinceLastUpdate = false;
        _primarySinceLastUpdate = false;
        _lastInputRaw = lastInputRaw;
        _lastInput = lastInput;
        // Only the stored copy is cleared; the returned snapshot still carries PrimaryTrigger
        // once.
        _lastInput.PrimaryTrigger = false;
        return lastInput;
    }
}
