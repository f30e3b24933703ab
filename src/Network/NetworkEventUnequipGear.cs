/*
 * Network event that empties a gear slot on the target's equipment handler; its payload is only
 * the slot number.
 */
using UnityEngine;
using BitStream = uLink.BitStream;

public class NetworkEventUnequipGear : NetworkEvent
{
    public int SlotNumber;

    public override void Execute(GameObject target, EEventExecutionSource source, ENetworkEventExecutionTiming timing)
    {
        // Skipped on replayed client ticks, like the equip events.
        if (source != EEventExecutionSource.ReplayTickClient)
        {
            EquippedHandlerBase equipment = target.GetComponent<EquippedHandlerBase>();
			equipment.UnEquipGear(SlotNumber);
		}
	}

    protected override void WriteLocalStream(BitStream stream)
    {
		// Sent as 16 bits and read back as signed, so slots 0 to 32767 come back unchanged.
		stream.WriteUInt16((ushort)SlotNumber);
    }

    protected override void ReadLocalStream(BitStream stream)
    {
		SlotNumber = stream.ReadInt16();
    }

    public override string ToString()
    {
        return "Equip gear slot " + SlotNumber.ToString();
    }
}
