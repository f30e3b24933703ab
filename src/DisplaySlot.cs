/*
 * Shows an item that is set directly rather than through a storage, and refuses SetStorage.
 * SetItem either writes into its own ItemInstance or replaces it.
 */
using UnityEngine;
using Assets.Scripts.Core;

public class DisplaySlot : BaseSlot
{
    protected override void Initialise()
    {
        Item = new ItemInstance(null, 0);
    }

    public override void SetStorage(IStorable storage)
    {
        Debug.LogError("Can't set storage on a Display Slot!");
    }

    public void SetItem(IItem item, int stackSize)
    {
        Item.Item = item;
        Item.StackSize = stackSize;
        // A stack size of zero stores the values but leaves the item sprite as it was.
        if (stackSize == 0)
        {
            return;
        }

        InitialiseItemSprite();
        ItemSprite.Item = Item;
    }

    public void SetItem(ItemInstance item)
    {
        Item = item;
        InitialiseItemSprite();
        ItemSprite.Item = Item;
    }
}
