/*
 * Window listing the focused player's storage slots from StartAtSlot up to capacity. Opening
 * subscribes to the storage's Invalidated event. For the same storage it only refreshes; for a new
 * one it rebuilds the slot list. Later invalidations rebuild only when capacity changes. Slot
 * objects are pooled: existing ones are reused, new ones are instantiated as needed, and extras
 * are hidden. Closing unsubscribes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InventoryWindow : SimpleWindow<InventoryWindow>
{
    public override string WindowName { get { return "InventoryWindow"; } }

    public ItemSlot ItemSlot;

    /// <summary>
    /// First storage slot shown; slots below it are not listed in this window.
    /// </summary>
    public int StartAtSlot;

    private Assets.Scripts.Core.IStorable _storage;
    private GridLayoutGroup _slotLayout;
    private Scrollbar _scrollbar;
    
    public List<ItemSlot> ItemSlots;
    /// <summary>
    /// Capacity seen at the last rebuild; each invalidation compares against it to decide whether
    /// the slot list must change.
    /// </summary>
    private int _currentCapacity;

    /// <summary>
    /// Set by Rebuild so that the following Update resets the scrollbar value to 1.
    /// </summary>
    private bool _needsScrollToTop;

    protected override void Initialise()
    {
        _slotLayout = GetComponentInChildren<GridLayoutGroup>();
        _scrollbar = GetComponentInChildren<Scrollbar>();
        ItemSlots = new List<ItemSlot>();
    }

    protected override void OnClose()
    {
        if (_storage != null)
        {
            _storage.Invalidated -= StorageOnInvalidated;
        }
    }

    protected override void OnOpen()
    {
        GameObject player = GameManager.Instance.FocusedPlayer;
        if (player == null)
        {
            Debug.Log("Attempted to open CharacterWindow but player was null!");
            return;
        }

        var playerStorage = player.GetComponentByInterface<Assets.Scripts.Core.IStorable>();
        playerStorage.Invalidated += StorageOnInvalidated;
        if (playerStorage == _storage)
        {
            _storage.Invalidate(false);
        }
        else
        {
            Rebuild(playerStorage);
        }
    }

    private void Rebuild(Assets.Scripts.Core.IStorable newStorage)
    {
        _storage = newStorage;
        _currentCapacity = _storage.Capacity;

        int _maxSlots = _storage.Capacity;

        int _usedSlots = 0;

        for (int i = StartAtSlot; i < _maxSlots; i++)
        {
            // The pool index is shifted by StartAtSlot; e.g. StartAtSlot 8 and capacity 32 fill
            // pool entries 0–23 with slot numbers 8–31.
            int offsetSlot = i - StartAtSlot;
            ItemSlot newSlot;
            if (offsetSlot < ItemSlots.Count)
            {
                newSlot = ItemSlots[offsetSlot];
            }
            else
            {
                newSlot = Instantiate(ItemSlot.gameObject).GetComponent<ItemSlot>();
                ItemSlots.Add(newSlot);
                newSlot.transform.SetParent(_slotLayout.transform);
            }
            newSlot.gameObject.SetActive(true);
            newSlot.name = "ItemSlot" + i.ToString("000");

            // Assign data
            newSlot.SetStorage(_storage);
            newSlot.SetSlotNumber(i);
            newSlot.Inventory_Invalidated(null, null);

            _usedSlots++;
        }

        // Pool entries past those used are hidden rather than destroyed, so shrinking capacity
        // keeps the objects for reuse.
        for (int i = _usedSlots; i < ItemSlots.Count; i++)
        {
            ItemSlots[i].gameObject.SetActive(false);
        }

        _storage.Invalidate(false);
        _needsScrollToTop = true;
    }

    public void Update()
    {
        if (_needsScrollToTop)
        {
            _needsScrollToTop = false;
            _scrollbar.value = 1;
        }
    }

    private void StorageOnInvalidated(Assets.Scripts.Core.IStorable storable,  System.EventArgs eventArgs)
    {
        if (storable.Capacity != _currentCapacity)
        {
            Rebuild(storable);
        }
    }

    public void ToggleHandCraft()
    {
        GameObject player = GameManager.Instance.FocusedPlayer;

        var playerManager = player.GetComponent<PlayerHudManager>();
        playerManager.CloseAll();

        var crafter = Singleton<CrafterWindow>.Instance;
        CrafterServer playerCrafterServer = player.GetComponent<CrafterServer>();

        // Opens the crafter for the player when it is closed or bound to another crafter, and
        // otherwise closes it; CloseAll has already run in both cases.
        if (!crafter.IsOpen || crafter.Crafter != playerCrafterServer)
        {
            crafter.SetContext(player);
            crafter.Open();
        }
        else
        {
            crafter.Close();
        }
    }
}
