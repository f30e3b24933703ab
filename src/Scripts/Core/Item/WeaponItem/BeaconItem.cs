/*
 * Beacon weapon item with an empty per-handler state. On the owner, equipping enables the beacon
 * marker overlay and unequipping disables it. On the server, equipping asks PlayerSpawnManager to
 * sync the owning client. The update methods only run UpdateCommon.
 */
using UnityEngine;

/// <summary>
/// Adds no fields to ItemBaseEquippedState.
/// </summary>
public class BuffItemEquippedState : ItemBaseEquippedState
{
}
 
public class BeaconItem : WeaponBaseItem<BeaconItem, BuffItemEquippedState>
{
    public BeaconItem(int itemId, string nameKey, string iconName) : base(itemId, nameKey, iconName)
    {
        AnimationWeaponType(5);
    }

    #region Owner

    protected override void EquipOwner(EquippedHandlerOwner player, BuffItemEquippedState state, bool gearSlot = false)
    {
        // Paired with the Disable call in UnEquipOwner.
        Singleton<BeaconMarkerOverlay>.Instance.Enable();
    }


    public override void UpdateEqippedOwner(float delta, ItemInstance itemInstance, EquippedHandlerOwner handler, ref InputControls input, int slotNumber, bool gearSlot = false)
    {
        var state = EquippedState(handler);

        // Nothing follows the gate, so the update's only effect is whatever UpdateCommon does.
        if (!UpdateCommon(state, delta))
        {
            return;
        }
    }

    protected override void UnEquipOwner(EquippedHandlerOwner player, BuffItemEquippedState state, bool gearSlot = false)
    {
        Singleton<BeaconMarkerOverlay>.Instance.Disable();
    }

    #endregion

    #region Proxy

    protected override void EquipProxy(EquippedHandlerProxy player, BuffItemEquippedState state, bool gearSlot = false)
    {

    }


    public override void UpdateEqippedProxy(float delta, ItemInstance itemInstance, EquippedHandlerProxy handler, int slotNumber, bool gearSlot = false)
    {
        var state = EquippedState(handler);

        if (!UpdateCommon(state, delta))
        {
            return;
        }
    }

    protected override void UnEquipProxy(EquippedHandlerProxy player, BuffItemEquippedState state, bool gearSlot = false)
    {

    }

    #endregion

    #region Server

    protected override void EquipServer(EquippedHandlerServer player, BuffItemEquippedState state, bool gearSlot = false)
    {
        // The sync targets the connection that owns this handler's network view.
        Singleton<PlayerSpawnManager>.Instance.SyncClient(player.networkView.owner);
    }

    public override void UpdateEquippedServer(float delta, ItemInstance itemInstance, EquippedHandlerServer handler, ref InputControls input,
        int slotNumber, bool gearSlot = false)
    {
        var state = EquippedState(handler);

        if (!UpdateCommon(state, delta))
        {
            return;
        }
    }

    protected override void UnEquipServer(EquippedHandlerServer player, BuffItemEquippedState state, bool gearSlot = false)
    {
    }

    #endregion
}
