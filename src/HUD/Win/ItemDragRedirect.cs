/*
 * Drop target that forwards an item slot dropped onto this object to a storage's AutoMoveItem,
 * limited to the slot range given to SetData. Until SetData supplies a storage, drops do nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ItemDragRedirect : MonoBehaviour, IDropHandler
{
    private Assets.Scripts.Core.IStorable _redirect;

    private int _minSlot;
    private int _maxSlot = 9999;


    public void SetData(Assets.Scripts.Core.IStorable storage, int minSlot = 0, int maxSlot = 9999)
    {
        _redirect = storage;
        _minSlot = minSlot;
        _maxSlot = maxSlot;
    }

    public void OnDrop(PointerEventData eventData)
    {
        // Equals(null) also reports true for a destroyed Unity object behind the interface, so
        // drops onto a dead storage are skipped.
        if (eventData.pointerDrag == null || _redirect == null || _redirect.Equals(null)) return;

        var itemSlotDropped = eventData.pointerDrag.GetComponent<ItemSlot>();
        if (!itemSlotDropped) return;

        _redirect.AutoMoveItem(itemSlotDropped.Storage, itemSlotDropped.GetSlotNumber(), _minSlot, _maxSlot);
    }
}
