/*
 * Implements a throwable item with hold-to-charge, release-to-throw and cancel, run separately on
 * the owner client, remote proxies and the server against the per-handler state the base class
 * creates. The owner predicts animation and the charge HUD. The server runs the deciding charge,
 * spawns the thrown world object, reduces the stack and broadcasts throw events. Proxies receive
 * IsCharging and IsCancelling through SetThrowingProxy and turn changes against LastCharging into
 * animator triggers. Every update first waits on UpdateCommon's ready delay, and fluent setters
 * configure the item at definition time.
 */
using Assets.Scripts.Core;
using UnityEngine;

public class ThrowableItem : WeaponBaseItem<ThrowableItem, ThrowableItemEquippedState>, IEquipTriggerFire, ITooltipShotpowerProvider
{
    /// <summary>
    /// Added to the unit aim direction before scaling by throw speed, so it changes both the angle
    /// and the launch speed. It defaults to zero.
    /// </summary>
    private Vector3 _throwVelocityOffset;

    /// <summary>
    /// Spawn offset in camera-pivot local space; it is rotated by the pivot's rotation before use.
    /// </summary>
    private Vector3 _throwPositionOffset;
    /// <summary>
    /// Seconds after a throw before owner or server accept a new charge.
    /// </summary>
    private float _reloadTime = 1f;
    /// <summary>
    /// Charge caps at this many seconds, and a full charge maps to _throwStrength. It must be
    /// positive because Charge is divided by it.
    /// </summary>
    private float _maxChargeTime = 5f;
    private float _throwStrength = 5f;
    /// <summary>
    /// Floor for launch speed. With the defaults any charge under 3 seconds launches at 3.
    /// </summary>
    private float _minimumThrowStrength = 3f;
    private string _prefabName = "WorldItem";

    public ThrowableItem(int itemId, string name, string iconName) : base(itemId, name, iconName)
    {
        // Registers the shot power tooltip panel, which reads GetShotPower.
        AddTooltipPanel(EToolTipPanel.Shotpower);
        AnimationWeaponType(5);
    }

    /// <summary>
    /// Proxies take no action on fire; their throw visuals come from SetThrowingProxy and
    /// UpdateEqippedProxy.
    /// </summary>
    public void TriggerFireProxy(EquippedHandlerBase handler)
    {
    }

    /// <summary>
    /// Shared by owner and server. It clears competing triggers before StartThrow so that a stale
    /// CancelThrow or Drop cannot fire after it.
    /// </summary>
    private void StartCharging(ThrowableItemEquippedState state)
    {
        state.IsCharging = true;
        state.Character.DisableSprintTimeout(0.5f);
        if (state.Animator)
        {
            state.Animator.ResetTrigger("CancelThrow");
            state.Animator.ResetTrigger("Drop");
            state.Animator.SetTrigger("StartThrow");
        }
    }

    protected override void EquipOwner(EquippedHandlerOwner player, ThrowableItemEquippedState state, bool gearSlot = false)
    {
        // The HUD hint is built from the current SecondaryFire and PrimaryFire bindings, each
        // translated, then placed as {0} and {1} in the localized format.
        string secondary = Singleton<OptionsManager>.Instance.ControlMappingQuery.GetMapping("SecondaryFire");
        string primary = Singleton<OptionsManager>.Instance.ControlMappingQuery.GetMapping("PrimaryFire");
        secondary = LocalizationUtilities.TryTranslation($"UI/InputElements/{secondary}");
        primary = LocalizationUtilities.TryTranslation($"UI/InputElements/{primary}");
        string textFormat = LocalizationUtilities.TryTranslation("EquipmentHUD/Throwable Item Context");
        Singleton<EquipmentContextHUD>.Instance.SetTextRaw(string.Format(textFormat, secondary, primary));
        // Clears triggers left from an earlier equip and zeroes ReloadTimer so a throw is allowed
        // at once.
        state.Animator.ResetTrigger("StartThrow");
        state.Animator.ResetTrigger("CancelThrow");
        state.Animator.ResetTrigger("Drop");
        state.ReloadTimer = 0f;
    }

    public override void UpdateEqippedOwner(float delta, ItemInstance itemInstance, EquippedHandlerOwner handler, ref InputControls input, int slotNumber, bool gearSlot = false)
    {
        ThrowableItemEquippedState state = (ThrowableItemEquippedState) EquippedState(handler);
        if (!UpdateCommon(state, delta))
        {
            return;
        }

        // The timer keeps falling below zero while idle; only <= 0 matters.
        state.ReloadTimer -= delta;
        // Holding Secondary charges, and pressing Primary while holding cancels. IsCancelling then
        // stays set until Secondary is released, so the player must release and press again to
        // start a new charge.
        if (input.Secondary && state.ReloadTimer <= 0f && !state.IsCancelling)
        {
            if (input.Primary)
            {
                if (state.IsCharging)
                {
                    state.Animator.ResetTrigger("StartThrow");
                    state.Animator.ResetTrigger("Drop");
                    state.Animator.SetTrigger("CancelThrow");
                }
                state.IsCharging = false;
                state.IsCancelling = true;
                state.Charge = 0f;
            }
            else
            {
                if (!state.IsCharging)
                {
                    StartCharging(state);
                }
                else
                {
                    // Charge counts seconds held and is capped. With a 5 s max it stops at 5
                    // however long the button stays down.
                    state.Charge = Mathf.Min(state.Charge + delta, _maxChargeTime);
                }
                state.IsCharging = true;
            }
        }
        else
        {
            // Only releasing Secondary clears the cancel latch; a reload cooldown alone does not.
            if (!input.Secondary)
            {
                state.IsCancelling = false;
            }
            // Releasing while charging is the throw. On the owner this only plays Drop and resets
            // locals; the spawn happens on the server.
            if (state.IsCharging)
            {
                ThrowClient(state);
            }
            state.IsCharging = false;
            state.Charge = 0f;
        }
        
        // The HUD shows the fraction of max charge; for example 2.5 s of 5 s gives 0.5.
        Singleton<ThrowChargeIndicator>.Instance.SetValue(state.Charge / _maxChargeTime);
        // Stores this frame's state for edge detection on the next frame.
        state.LastCharging = state.IsCharging;
    }

    /// <summary>
    /// Owner-side throw feedback. It starts the same cooldown the server sets, so owner and server
    /// accept the next charge at about the same time.
    /// </summary>
    private void ThrowClient(ThrowableItemEquippedState state)
    {
        state.Animator.ResetTrigger("CancelThrow");
        state.Animator.ResetTrigger("StartThrow");
        state.Animator.SetTrigger("Drop");
        state.IsCharging = false;
        state.Charge = 0f;
        state.ReloadTimer = _reloadTime;
        Singleton<ThrowChargeIndicator>.Instance.SetValue(0f);
    }

    protected override void UnEquipOwner(EquippedHandlerOwner player, ThrowableItemEquippedState state, bool gearSlot = false)
    {
        // Clears the context text and hides the charge indicator this item fed while equipped.
        Singleton<EquipmentContextHUD>.Instance.SetTextRaw(string.Empty);
        Singleton<ThrowChargeIndicator>.Instance.SetActive(false);
        state.Character.HasSightedWeapon = false;
    }

    protected override void EquipProxy(EquippedHandlerProxy player, ThrowableItemEquippedState state, bool gearSlot = false)
    {
        state.Character.HasSightedWeapon = true;
        state.Animator.ResetTrigger("CancelThrow");
        state.Animator.ResetTrigger("StartThrow");
        state.Animator.ResetTrigger("Drop");
    }

    public override void UpdateEqippedProxy(float delta, ItemInstance itemInstance, EquippedHandlerProxy handler, int slotNumber, bool gearSlot = false)
    {
        ThrowableItemEquippedState state = (ThrowableItemEquippedState) EquippedState(handler);
        if (!UpdateCommon(state, delta))
        {
            return;
        }

        // Proxies see only network-driven IsCharging changes, so triggers fire on rising and
        // falling edges. A falling edge with IsCancelling set plays the cancel; otherwise it plays
        // the throw.
        if (state.IsCharging && !state.LastCharging)
        {
            state.Animator.ResetTrigger("CancelThrow");
            state.Animator.ResetTrigger("Drop");
            state.Animator.SetTrigger("StartThrow");
        }
        else if (!state.IsCharging && state.LastCharging)
        {
            if (state.IsCancelling)
            {
                state.Animator.ResetTrigger("StartThrow");
                state.Animator.ResetTrigger("Drop");
                state.Animator.SetTrigger("CancelThrow");
            }
            else
            {
                state.Animator.ResetTrigger("CancelThrow");
                state.Animator.ResetTrigger("StartThrow");
                state.Animator.SetTrigger("Drop");
            }
        }
        state.LastCharging = state.IsCharging;
    }

    protected override void UnEquipProxy(EquippedHandlerProxy player, ThrowableItemEquippedState state, bool gearSlot = false)
    {
        state.Character.HasSightedWeapon = false;
    }

    protected override void EquipServer(EquippedHandlerServer player, ThrowableItemEquippedState state, bool gearSlot = false)
    {
        state.Character.HasSightedWeapon = true;
        // The server starts with no cooldown, matching EquipOwner.
        state.ReloadTimer = 0f;
    }

    public override void UpdateEquippedServer(float delta, ItemInstance itemInstance, EquippedHandlerServer handler, ref InputControls input, int slotNumber, bool gearSlot = false)
    {
        ThrowableItemEquippedState state = (ThrowableItemEquippedState) EquippedState(handler);
        if (!UpdateCommon(state, delta))
        {
            return;
        }

        // Mirrors the owner logic as the deciding side. It also broadcasts
        // NetworkEventTriggerItemThrow on state changes so proxies can follow.
        state.ReloadTimer -= delta;
        if (input.Secondary && state.ReloadTimer <= 0f)
        {
            // While the cancel latch is set, held input does nothing until Secondary is released.
            if (!state.IsCancelling)
            {
                if (input.Primary)
                {
                    state.IsCharging = false;
                    state.Charge = 0f;
                    state.IsCancelling = true;
                    handler.AddEquipNetworkEvent(new NetworkEventTriggerItemThrow
                    {
                        IsCharging = false,
                        IsCancelling = true
                    });
                    // Returns at once so the cancel event goes out only on the frame of the press;
                    // the latch blocks later frames.
                    return;
                }

                if (!state.IsCharging)
                {
                    StartCharging(state);
                    // The event is sent only on the rising edge; Charge growth is not broadcast.
                    handler.AddEquipNetworkEvent(new NetworkEventTriggerItemThrow
                    {
                        IsCharging = true,
                        IsCancelling = false
                    });
                }
                else
                {
                    state.Charge = Mathf.Min(state.Charge + delta, _maxChargeTime);
                }
                state.IsCharging = true;
            }
            // Returns to skip the trailing reset, so the charging state carries across frames.
            return;
        }
        else
        {
            if (state.IsCharging)
            {
                // Release after charging spawns the projectile, takes one from the stack and
                // invalidates the handler's storage so the changed count is picked up.
                ThrowServer(handler, state);
                itemInstance.ReduceStackSize(1);
                handler.GetStorage().Invalidate(false);
            }
            state.IsCharging = false;
            state.Charge = 0f;
            state.IsCancelling = false;
        }
        state.IsCharging = false;
    }

    private void ThrowServer(EquippedHandlerServer handler, ThrowableItemEquippedState state)
    {
        // The event is sent before the physics spawn so proxies play Drop. Charge is still read
        // below, because the caller resets it only after this returns.
        handler.AddEquipNetworkEvent(new NetworkEventTriggerItemThrow
        {
            IsCharging = false,
            IsCancelling = false
        });
        state.ReloadTimer = _reloadTime;
        state.IsCharging = false;

        Vector3 direction = state.CamPivot.rotation * Vector3.forward;
        Vector3 position = state.CamPivot.position + state.CamPivot.rotation * _throwPositionOffset;
        // Speed scales linearly with charge. With defaults of 5 s max and strength 5, a 4 s charge
        // gives 4, while a 1 s charge gives 1 and is raised to the minimum of 3.
        float velocity = state.Charge / _maxChargeTime * _throwStrength;
        velocity = Mathf.Max(velocity, _minimumThrowStrength);
        // The projectile inherits the thrower's current velocity.
        Vector3 additiveVelocity = state.Character.CurrentVelocity;

        GameObject go = Singleton<HNetworkManager>.Instance.NetInstantiate(_prefabName, position, Quaternion.LookRotation(direction), GameManager.GetSceneTime());
        Rigidbody rb = go.GetComponent<Rigidbody>();
        rb.position = position;
        // Because the offset is added to the unit direction before scaling, an offset of (0, 0.2,
        // 0) adds upward speed of 0.2 times the throw speed.
        rb.velocity = additiveVelocity + velocity * (direction + _throwVelocityOffset);
        // Random orientation and spin from UnityEngine.Random, independent of the throw direction.
        rb.rotation = Quaternion.Euler(Random.insideUnitSphere * 360f);
        rb.angularVelocity = Random.insideUnitSphere * 3f;

        MemoryObject memoryObject = go.GetComponent<MemoryObject>();
        // Records the throwing player's tracked object as the spawned object's owner.
        memoryObject.SetOwner(state.PlayerStats.GetComponentByInterface<ITrackedObject>());
    }

    protected override void UnEquipServer(EquippedHandlerServer player, ThrowableItemEquippedState state, bool gearSlot = false)
    {
        state.Character.HasSightedWeapon = false;
    }

    /// <summary>
    /// Fluent setters return this for chaining in item definitions.
    /// </summary>
    public ThrowableItem SetMaxChargeTime(float maxChargeTime)
    {
        _maxChargeTime = maxChargeTime;
        return this;
    }

    public ThrowableItem SetThrowStrength(float throwStrength)
    {
        _throwStrength = throwStrength;
        return this;
    }

    public ThrowableItem SetWorldItem(string prefabName)
    {
        _prefabName = prefabName;
        return this;
    }

    public ThrowableItem SetMinimumThrowStrength(float minimumThrowStrength)
    {
        _minimumThrowStrength = minimumThrowStrength;
        return this;
    }

    public ThrowableItem SetThrowVelocityOffset(Vector3 offset)
    {
        _throwVelocityOffset = offset;
        return this;
    }

    public ThrowableItem SetThrowPositionOffset(Vector3 offset)
    {
        _throwPositionOffset = offset;
        return this;
    }

    protected override void OnReady(ThrowableItemEquippedState state, float delta)
    {
        state.Character.HasSightedWeapon = true;
    }

    /// <summary>
    /// Called with values from the throw network event. The next proxy update turns the change into
    /// animator triggers.
    /// </summary>
    public void SetThrowingProxy(EquippedHandlerBase handler, bool isCharging, bool isCancelling)
    {
        ThrowableItemEquippedState state = (ThrowableItemEquippedState) EquippedState(handler);
        state.IsCharging = isCharging;
        state.IsCancelling = isCancelling;
    }

    public override string GetClassTag()
    {
        return "Tooltips/Throwable Item";
    }

    public float GetShotPower()
    {
        // Reports the full-charge speed, not the minimum speed.
        return _throwStrength;
    }
}
