/*
 * Implements an item consumed over a fixed delay. A Primary press edge starts a 1.5 s countdown,
 * fires the Fire animation and blocks sprinting for the same time. The owner counts down and plays
 * the eat sound at zero. The server counts down on its own, then applies every effect to the
 * player's stats and removes one item from the stack. While a countdown runs, input is ignored on
 * both sides.
 */
using Assets.Scripts.Core;

/// <summary>
/// FirePrevious holds last frame's Primary for edge detection. A positive TimeTillConsume means
/// consumption is in progress.
/// </summary>
public class ConsumableItemEquippedState : ItemBaseEquippedState {
    public bool FirePrevious;
    public float TimeTillConsume;
}

public class ConsumableItem : WeaponBaseItem<ConsumableItem, ConsumableItemEquippedState>, IEquipTriggerFire {
	/// <summary>
	/// Used both as the countdown length and as the sprint lockout.
	/// </summary>
	private float _consumeTime = 1.5f;

	public ConsumableItem(int itemId, string nameKey, string iconName) : base(itemId, nameKey, iconName) {
        AddTooltipPanel(EToolTipPanel.EffectsOnConsumptionLabel);
        AnimationWeaponType(5);
        SetDescriptionTag("Items/Descriptions/Generic Consumable");
        SetWillDropOnDeath(true);
    }

    public void TriggerFireProxy(EquippedHandlerBase handler) {
        ConsumableItemEquippedState state = EquippedState(handler);
        TriggerFire(state);
    }
    /// <summary>
    /// Starts the countdown. The Animator check lets this run where no animator is attached.
    /// </summary>
    private void TriggerFire(ConsumableItemEquippedState state) {
        state.TimeTillConsume = _consumeTime;
        if (state.Animator != null) {
            state.Animator.SetTrigger("Fire");
        }
        state.Character.DisableSprintTimeout(_consumeTime);
    }

    protected override void EquipOwner(EquippedHandlerOwner player, ConsumableItemEquippedState state, bool gearSlot = false) { }

    public override void UpdateEqippedOwner(float delta, ItemInstance itemInstance, EquippedHandlerOwner handler,
        ref InputControls input, int slotNumber, bool gearSlot = false) {
        ConsumableItemEquippedState state = EquippedState(handler);
        if (!UpdateCommon(state, delta)) {
            return;
        }
        // Returns early while time remains. On the frame the countdown reaches zero it plays the
        // sound once and falls through to input handling. At a delta of 0.02 this takes 75 frames.
        if (state.TimeTillConsume > 0) {
            state.TimeTillConsume -= delta;
            if (state.TimeTillConsume <= 0.0f) {
                state.AudioManager.PlaySoundClientFootstepSource(ESoundGroupType.Eat);
            } else {
                return;
            }
        }
        if (input.Primary) {
            if (!state.FirePrevious) {
                TriggerFire(state);
            }
            state.FirePrevious = true;
        } else {
            state.FirePrevious = false;
        }
    }

    protected override void UnEquipOwner(EquippedHandlerOwner player, ConsumableItemEquippedState state, bool gearSlot = false) { }

    protected override void EquipProxy(EquippedHandlerProxy player, ConsumableItemEquippedState state, bool gearSlot = false) { }

    public override void UpdateEqippedProxy(float delta, ItemInstance itemInstance, EquippedHandlerProxy handler, int slotNumber, bool gearSlot = false) {
        ConsumableItemEquippedState state = EquippedState(handler);

        if (!UpdateCommon(state, delta)) {
            return;
        }
    }

    protected override void UnEquipProxy(EquippedHandlerProxy player, ConsumableItemEquippedState state, bool gearSlot = false) { }

    protected override void EquipServer(EquippedHandlerServer player, ConsumableItemEquippedState state, bool gearSlot = false) { }

    public override void UpdateEquippedServer(float delta,ItemInstance itemInstance,EquippedHandlerServer handler,ref InputControls input,int slotNumber,bool gearSlot = false) {
        ConsumableItemEquippedState state = EquippedState(handler);

        if (!UpdateCommon(state, delta)) {
            return;
        }

        if (state.TimeTillConsume > 0) {
            state.TimeTillConsume -= delta;
            if (state.TimeTillConsume <= 0.0f) {
				// Each effect is applied at full strength (1.0) with no hitbox. The stack then
				// drops by one and storage is invalidated so the change is picked up.
				for ( int i = 0; i < _entityEffects.Count; i++ )
					_entityEffects[i].Apply(state.PlayerStats, EHitboxItem.None, 1.0f );

				itemInstance.ReduceStackSize(1);
                handler.GetStorage().Invalidate(false);
            } else {
                return;
            }
        }
        if (input.Primary) {
            if (!state.FirePrevious) {
				TriggerFire(state);
                // The server starts its own countdown and also queues a NetworkEventTriggerFire.
                handler.AddEquipNetworkEvent(new NetworkEventTriggerFire(), true);
            }
            state.FirePrevious = true;
        } else {
            state.FirePrevious = false;
        }
    }

    protected override void UnEquipServer(EquippedHandlerServer player, ConsumableItemEquippedState state, bool gearSlot = false) { }

    public override string GetClassTag() { return "Tooltips/Consumable Item"; }
}
