using System;
using Assets.Scripts.Core;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Item lying in the world. Its interaction label shows slot 0's item, and using it moves
/// everything to the player and destroys this object.
/// </summary>
public class WorldItemUsableServer : HurtMonoBehavior
{
    private IStorable _storage;
    private BaseUsableDevice _usable;

    public UnityAction UseActivatedServer;

    public void Start()
    {
        _storage = this.GetComponentByInterface<IStorable>();

        // *Note* we will always be container at 0
        _storage.Invalidated += StorageOnInvalidated;

        _usable = GetComponent<BaseUsableDevice>();
        _usable.OnBeginUseEvent += OnBeginUseEvent;

        UpdateDisplayData();
    }

    /// <summary>
    /// Storage is looked up again in case Start hasn't run. Items move to the player before the
    /// network destroy.
    /// </summary>
    private void OnBeginUseEvent(WorldItemInteractServer player)
    {
        if(_storage == null)
        {
            _storage = this.GetComponentByInterface<IStorable>();
        }

        // Give items to player, destroy the world item
        _storage.GiveAllTo(player.GetComponentByInterface<IStorable>());
        Singleton<HNetworkManager>.Instance.NetDestroy(networkView);
    }

    private void StorageOnInvalidated(IStorable sender, EventArgs eventArgs)
    {
        UpdateDisplayData();
    }

    private void UpdateDisplayData()
    {
        // Expects slot 0 to hold an item, whose icon and stack size go into the label.
        var slot = _storage.GetSlot(0);

        // Make sure the display data has my info for the interaction label
        _usable.DisplayData.InteractionVerb = EInteractionVerb.ItemIconDefer;
        _usable.DisplayData.ItemIcon = (EItemCode)slot.Item.ItemId;
        _usable.DisplayData.ItemStackSize = slot.StackSize;

        // Make sure everyone has the usable display data :/
        _usable.SyncDisplayData(false);
    }
}
