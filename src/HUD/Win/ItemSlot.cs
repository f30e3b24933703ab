/*
 * Drag-and-drop and click handling for one inventory slot. Dragging hides the slot's sprite and
 * shows a drag image. Dropping on another slot moves the item between storages, and ending a drag
 * over no UI drops the item into the world from the player's position and look direction. A left
 * release with AutoEquip held auto-moves the item to a target chosen by the HUD manager, and one
 * with SplitStack held splits the stack. A right release splits the stack.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ItemSlot : BaseSlot, IDragHandler, IDropHandler, IEndDragHandler, IBeginDragHandler
{
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (Item == null) return;
        if (!Storage.CanTakeItem(GetSlotNumber())) return;

        ItemSprite.Hide();

        DragSpriteImage.StartDrag(this, ItemSprite.GetSprite(), Item.StackSize);
        DragSpriteImage.UpdateDrag(eventData.position);

        // Marks this slot as the dragged object so that drop handlers can find it through
        // pointerDrag.
        eventData.pointerDrag = gameObject;
    }

    public void OnDrag(PointerEventData eventData)
    {
        DragSpriteImage.UpdateDrag(eventData.position);
    }

    public void OnDrop(PointerEventData eventData)
    {
        if (eventData.pointerDrag == null) return;

        var itemSlotDropped = eventData.pointerDrag.GetComponent<ItemSlot>();
        if (itemSlotDropped && itemSlotDropped != this)
        {
            // Moves the item from the dropped slot into this one; dropping a slot onto itself is
            // skipped by the check above.
            Storage.MoveItem(itemSlotDropped.Storage, GetSlotNumber(), itemSlotDropped.GetSlotNumber(), false);
            Storage.Invalidate(false);
        }
    }

    public void OnEndDrag(PointerEventData data)
    {
        DragSpriteImage.EndDrag();

        if (!UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject())
        {
            WorldItemInteractClient worldItemInteractClient = GameManagerUtilities.PlayerComponent<WorldItemInteractClient>();
            Storage.DropSlot(GetSlotNumber(), worldItemInteractClient.transform.position, worldItemInteractClient.LookDirection);
        }

        if (ItemSprite != null)
        {
            ItemSprite.Show(0f);
        }
    }

    public override void OnPointerUp(PointerEventData data)
    {
        float showDelay = 0f;
        // In Unity's event system, pointer id -1 is the left mouse button and -2 the right.
        if (data.pointerId == -1)
        {
            if (GameManager.Instance.CurrentPlayerInput.GetButton("AutoEquip"))
            {
                Assets.Scripts.Core.IStorable target;
                int min, max;
                PlayerHudManager playerHudManager = GameManagerUtilities.PlayerComponent<PlayerHudManager>();

                if (playerHudManager.GetAutoMoveTarget(Storage, GetSlotNumber(), out target, out min, out max))
                {
                    target.AutoMoveItem(Storage, GetSlotNumber(), min, max);
                }
            }
            else if (GameManager.Instance.CurrentPlayerInput.GetButton("SplitStack"))
            {
                Storage.SplitSlot(GetSlotNumber());
            }
            else if (DragInventoryItem.Instance.SourceItemSlot == this)
            {
                // When this slot was the drag source, showing its sprite again is delayed by a
                // quarter second.
                showDelay = 0.25f;
            }
        }
        else if (data.pointerId == -2)
        {
            Storage.SplitSlot(GetSlotNumber());
        }

        if (ItemSprite != null)
        {
            ItemSprite.Show(showDelay);
        }
        MouseDown = false;
        ShowTooltip();
    }
}
