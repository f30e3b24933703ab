/*
 * Network event that equips an item instance into a gear slot on the target's equipment handler,
 * carrying the slot number and a serialized item.
 */
using UnityEngine;
using BitStream = uLink.BitStream;

public class NetworkEventEquipGear : NetworkEvent
{
    public int SlotNumber;
    public ItemInstance EquippedItem;

    public override void Execute(GameObject target, EEventExecutionSource source, ENetworkEventExecutionTiming timing)
    {
        // Skipped on replayed client ticks so the gear is not unequipped and re-equipped on each
        // replay.
        if (source != EEventExecutionSource.ReplayTickClient)
        {
            EquippedHandlerBase equipment = target.GetComponent<EquippedHandlerBase>();
            equipment.EquipGear(SlotNumber, EquippedItem);
        }
    }

    protected override void WriteLocalStream(BitStream stream)
    {
        // The slot goes out as 16 bits and comes back through ReadInt16, so slots 0 to 32767
        // survive unchanged; slot 5 is written as 5 and read as 5.
        stream.WriteUInt16((ushort)SlotNumber);
        ItemSerializer.WriteItemInstance(stream, EquippedItem);
    }

    protected override void ReadLocalStream(BitStream stream)
    {
        SlotNumber = stream.ReadInt16();
        EquippedItem = ItemSerializer.ReadItemInstance(stream);
    }

    public override string ToString()
    {
        // EquippedItem and its Item must be non-null, since both are dereferenced.
        return "Equip gear slot " + SlotNumber.ToString() + " " + EquippedItem.Item.GetNameKey();
    }
}
