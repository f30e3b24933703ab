/*
 * Minimal equippable item on the WeaponBaseItem pattern: equip hooks store a storage reference,
 * each update hook runs only the UpdateCommon gate, and unequip clears HasSightedWeapon. Its only
 * action is TriggerFireProxy, which plays the fire animation when an Animator exists.
 */
using Assets.Scripts.Core;
using UnityEngine;



public class TemplateItem : WeaponBaseItem<TemplateItem, TemplateItemEquippedState>, INetSerialiable<EItemStateType>, IItem
{
    private ECharacterMeshAttachment _meshAttachment;

    public TemplateItem(int itemId, string nameKey, string iconName)
        : base(itemId, nameKey, iconName)
    {
    }

    public void TriggerFireProxy(EquippedHandlerBase handler)
    {
        TemplateItemEquippedState state = EquippedState(handler);
        TriggerFire(state);
    }

    /// <summary>
    /// Animator may be null, so the trigger is skipped in that case.
    /// </summary>
    private void TriggerFire(TemplateItemEquippedState state)
    {
        if (state.Animator != null)
        {
            state.Animator.SetTrigger("Fire");
        }
    }

    /// <summary>
    /// The owner finds storage by interface on the player, while EquipServer uses GetStorage and
    /// also sets a 0.7 s TimeTillReady.
    /// </summary>
    protected override void EquipOwner(EquippedHandlerOwner player, TemplateItemEquippedState state, bool gearSlot = false)
    {
        state.Storage = player.GetComponentByInterface<IStorable>();
    }

    protected override void OnReady(TemplateItemEquippedState state, float delta)
    {
    }

    /// <summary>
    /// Returns after UpdateCommon either way, so logic added below the gate runs only on frames it
    /// allows.
    /// </summary>
    public override void UpdateEqippedOwner(float delta, ItemInstance itemInstance, EquippedHandlerOwner handler, ref InputControls input, int slotNumber, bool gearSlot = false)
    {
        TemplateItemEquippedState state = EquippedState(handler);
        if (!UpdateCommon(state, delta))
        {
            return;
        }
    }

    protected override void UnEquipOwner(EquippedHandlerOwner player, TemplateItemEquippedState state, bool gearSlot = false)
    {
        state.Character.HasSightedWeapon = false;
    }

    protected override void EquipProxy(EquippedHandlerProxy player, TemplateItemEquippedState state, bool gearSlot = false)
    {
    }

    public override void UpdateEqippedProxy(float delta, ItemInstance itemInstance, EquippedHandlerProxy handler, int slotNumber, bool gearSlot = false)
    {
        TemplateItemEquippedState state = EquippedState(handler);
        if (!UpdateCommon(state, delta))
        {
            return;
        }
    }

    protected override void UnEquipProxy(EquippedHandlerProxy player, TemplateItemEquippedState state, bool gearSlot = false)
    {
        state.Character.HasSightedWeapon = false;
    }

    protected override void EquipServer(EquippedHandlerServer player, TemplateItemEquippedState state, bool gearSlot = false)
    {
        state.Storage = player.GetStorage();
        state.TimeTillReady = 0.7f;
    }

    public override void UpdateEquippedServer(float delta, ItemInstance itemInstance, EquippedHandlerServer handler, ref InputControls input, int slotNumber, bool gearSlot = false)
    {
        TemplateItemEquippedState state = EquippedState(handler);
        if (!UpdateCommon(state, delta))
        {
            return;
        }
    }

    protected override void UnEquipServer(EquippedHandlerServer player, TemplateItemEquippedState state, bool gearSlot = false)
    {
        state.Character.HasSightedWeapon = false;
    }
}
