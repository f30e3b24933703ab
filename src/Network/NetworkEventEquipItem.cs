/*
 * Network event that equips the held item into a slot and passes the event's SessionId to the
 * handler, which stores it as the current equip session.
 */
using UnityEngine;
using BitStream = uLink.BitStream;

public class NetworkEventEquipItem : NetworkEvent
{
	public int SlotNumber;
	public ItemInstance EquippedItem;

    public override void Execute(GameObject target, EEventExecutionSource source, ENetworkEventExecutionTiming timing)
    {
        if (source != EEventExecutionSource.ReplayTickClient)
        {
            EquippedHandlerBase equipment = target.GetComponent<EquippedHandlerBase>();
			// SessionId is the value read from the stream on receivers, or whatever the sender set
			// locally.
			equipment.EquipItem(SlotNumber, EquippedItem, SessionId);
        }
    }

    protected override void WriteLocalStream(BitStream stream)
    {
        stream.WriteUInt16((ushort)SlotNumber);
        ItemSerializer.WriteItemInstance(stream, EquippedItem);
        // The session byte follows the item, so ReadLocalStream must read slot, item and session
        // in that same order.
        stream.WriteByte(SessionId);
    }

    protected override void ReadLocalStream(BitStream stream)
    {
        SlotNumber = stream.ReadInt16();
        EquippedItem = ItemSerializer.ReadItemInstance(stream);
        SessionId = stream.ReadByte();
    }
    
    public override string ToString()
    {
        return "Equip item slot " + SlotNumber.ToString() + " " + EquippedItem.Item.GetNameKey();
    }
}
