/*
 * Builds the hotbar's item slots for a player and keeps the selection box over the equipped slot.
 * InitPanel clears old slots and instantiates SlotCount copies of the ItemSlot template, bound to
 * the player's storage as slots 0..SlotCount-1. It then initialises an optional child effect bar.
 * UpdateSelected reads the handler that InitPanel stores, so InitPanel has to run first. Each
 * frame the box is repositioned from the handler's equipped slot number.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Hotbar : Singleton<Hotbar>
{
    public int SlotCount = 8;

    public float MouseWheelIncrementSize = 2f;

    public ItemSlot ItemSlot;

    public RectTransform SelectionBox;
    /// <summary>
    /// Maps slot index to its instance; ClearSlots creates the dictionary on the first InitPanel.
    /// </summary>
    private Dictionary<int, ItemSlot> _slots;

    private int _selectedSlot;
    private EquippedHandlerOwner _handler;

    public GameObject ItemSlots;

    public Vector3 UpPosition = new Vector3( 0, 31, 0);
    public Vector3 DownPosition = new Vector3( 0, -35, 0);

    public Sprite HotbarBackSprite;

    public Image DownIndicator;

    private BinaryEffectBar _binaryEffectBar;

    public RectTransform ItemSlotContainer;

    public void InitPanel(GameObject player)
    {
        ClearSlots();

        var storage = player.GetComponentByInterface<Assets.Scripts.Core.IStorable>();
        _handler = player.GetComponent<EquippedHandlerOwner>();
        // buildup hotbar slots
        for (int i = 0; i < SlotCount; i++)
        {
            GameObject slot = Instantiate(ItemSlot.gameObject);
            slot.name = "HotbarSlot" + i;
            var itemSlot = slot.GetComponent<ItemSlot>();

            _slots[i] = itemSlot;

            itemSlot.SetStorage(storage);
            
            itemSlot.SetSlotNumber(i);
            slot.transform.SetParent(ItemSlots.transform);

            itemSlot.gameObject.GetComponent<Image>().sprite = HotbarBackSprite;
        }

        UpdateSelected();

        _binaryEffectBar = GetComponentInChildren<BinaryEffectBar>();

        if (_binaryEffectBar)
        {
            _binaryEffectBar.Initialise(player);
        }
    }

    /// <summary>
    /// On the first call it only creates the dictionary; later calls destroy every previously built
    /// slot object before InitPanel rebuilds.
    /// </summary>
    private void ClearSlots()
    {
        if (_slots == null)
        {
            _slots = new Dictionary<int, ItemSlot>();
            return;
        }

        foreach (var slot in _slots.Values)
        {
            Destroy(slot.gameObject);
        }
        _slots.Clear();
    }

    // Update is called once per frame
    public void Update()
    {
        UpdateSelected();
    }

    private void UpdateSelected()
    {
        if (GameManager.Instance.FocusedPlayer == null)
        {
            return; // Abort
        }

        int nextSlot = _handler.GetEquippedSlotNumber();
        _selectedSlot = nextSlot;

        int padding = 34;
        int width = 66;

        // Slots are 66 units apart with a 34-unit lead, so slot 2 gives 66*2+34 = 166; subtracting
        // the container's half width then measures this offset from the container's centre.
        int offset = width * _selectedSlot + padding;

        Vector2 newPos = ItemSlotContainer.anchoredPosition + new Vector2(offset - (ItemSlotContainer.rect.width / 2f), -34f); 

        SelectionBox.anchoredPosition = newPos;
    }
}
