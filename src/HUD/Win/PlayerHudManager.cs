/*
 * Coordinates a player's HUD windows and item transfers. Update toggles the inventory and
 * character windows together and starts chat, but only while no interaction window is registered.
 * InteractionWindowOpened and InteractionWindowClosed track one interaction window and its storage
 * at a time. They open the inventory alongside the window when it is needed and close it
 * afterwards only if it was opened that way. GetAutoMoveTarget uses the tracked storage to decide
 * where an item moved out of a slot should go.
 */
using UnityEngine;

public class PlayerHudManager : MonoBehaviour
{
    private IInteractionWindow _interactionWindow;
    private Assets.Scripts.Core.IStorable _interactionStorage;
    private Assets.Scripts.Core.IStorable _storage;
    private bool _openedInventory;

    public bool AcceptInput
    {
        get { return _interactionWindow == null; }
    }

    private void Awake()
    {
        // The player's own storage, found once on this object; later code compares it by reference
        // against the interaction storage.
        _storage = gameObject.GetComponentByInterface<Assets.Scripts.Core.IStorable>();
    }

    private void Start()
    {
        Singleton<Hotbar>.Instance.InitPanel(gameObject);
    }

    private void Update()
    {
        // Both windows follow the inventory window's state alone, so if only the character window
        // is open, this press opens both.
        if (AcceptInput && Singleton<GameManager>.Instance.CurrentPlayerInput.GetButtonDown("Inventory"))
        {
            if (Singleton<InventoryWindow>.Instance.IsOpen)
            {
                Singleton<InventoryWindow>.Instance.Close();
                Singleton<CharacterWindow>.Instance.Close();
            }
            else
            {
                Singleton<InventoryWindow>.Instance.Open();
                Singleton<CharacterWindow>.Instance.Open();
            }
        }
        // Chat also waits until UIFocusManager no longer reports its input as locked.
        if (AcceptInput && !Singleton<UIFocusManager>.Instance.InputLocked && Singleton<GameManager>.Instance.CurrentPlayerInput.GetButtonDown("Chat"))
        {
            Singleton<ChatWindow>.Instance.StartChatting();
        }
    }

    public void InteractionWindowOpened(IInteractionWindow window, Assets.Scripts.Core.IStorable storage)
    {
        // A different window that is already registered is closed before the new one replaces it;
        // registering the same window again keeps it open.
        if (_interactionWindow != null && _interactionWindow != window)
        {
            _interactionWindow.Close();
        }

        _interactionWindow = window;
        _interactionStorage = storage;

        // The inventory opens only if the window asks for it and it was closed; _openedInventory
        // records that this code opened it.
        if (window.RequiresInventory() && !Singleton<InventoryWindow>.Instance.IsOpen)
        {
            Singleton<InventoryWindow>.Instance.Open();
            _openedInventory = true;
        }
    }

    public void InteractionWindowClosed(IInteractionWindow window)
    {
        // Only the currently registered window can clear the registration; a close notice from any
        // other window is ignored.
        if (_interactionWindow != window)
        {
            return;
        }

        _interactionWindow = null;
        _interactionStorage = null;

        // An inventory the player opened by hand stays open; only one opened for the window is
        // closed.
        if (_openedInventory)
        {
            _openedInventory = false;
            Singleton<InventoryWindow>.Instance.Close();
        }
    }

    public void CloseAll()
    {
        // Closes the interaction window unless it shows the player's own storage.
        if (_interactionWindow != null && _interactionStorage != _storage)
        {
            _interactionWindow.Close();
        }
    }

    /// <summary>
    /// Returns false when no target applies. The slot range runs from minSlot to maxSlot inclusive
    /// and defaults to 0 when not set.
    /// </summary>
    public bool GetAutoMoveTarget(Assets.Scripts.Core.IStorable source, int slotNumber, out Assets.Scripts.Core.IStorable target, out int minSlot, out int maxSlot)
    {
        target = null;
        minSlot = 0;
        maxSlot = 0;

        // Cross-storage moves apply only when the interaction storage is a different object from
        // the player's own, and they target the whole of the other storage.
        if (_interactionStorage != null && _interactionStorage != _storage)
        {
            if (source == _storage)
            {
                target = _interactionStorage;
                maxSlot = _interactionStorage.Capacity - 1;
                return true;
            }
            if (source == _interactionStorage)
            {
                target = _storage;
                maxSlot = _storage.Capacity - 1;
                return true;
            }
            return false;
        }

        // Without such a storage, only items from the player's own storage have a target, and they
        // move within it.
        if (source != _storage)
        {
            return false;
        }

        target = _storage;
        int inventoryStart = _storage.GetInventoryStartingSlot();
        // Slots before the inventory start move into the rest of the storage, and the rest move
        // into those first slots. With a start of 8 and capacity 40, slot 3 goes to slots 8 to 39
        // and slot 12 goes to 0 to 7.
        if (slotNumber < inventoryStart)
        {
            minSlot = inventoryStart;
            maxSlot = _storage.Capacity - 1;
        }
        else
        {
            maxSlot = inventoryStart - 1;
        }
        return true;
    }
}
