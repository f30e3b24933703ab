/*
 * Network event that clears the held item through the target's equipment handler, sending only the
 * slot number, which the handler records as the current slot.
 */
using UnityEngine;
using BitStream = uLink.BitStream;

public class NetworkEventUnequipItem : NetworkEvent
{	
    public int SlotNumber;

    public override void Execute(GameObject target, EEventExecutionSource source, ENetworkEventExecutionTiming timing)
    {
        // Replayed client ticks are ignored, as with the other equipment events.
        if (source != EEventExecutionSource.ReplayTickClient)
        {
            EquippedHandlerBase equipment = target.GetComponent<EquippedHandlerBase>();
            equipment.UnEquipItem(SlotNumber);
        }
    }

    protected override void WriteLocalStream(BitStream stream)
    {
        // Uses the same 16-bit slot encoding as the equip events, so slot 2 is written as 2 and
        // read back as 2.
        stream.WriteUInt16((ushort)SlotNumber);
    }

    protected override void ReadLocalStream(BitStream stream)
    {
        SlotNumber = stream.ReadInt16();
    }

    public override string ToString()
    {
        return "UnEquip Item slot " + SlotNumber.ToString();
    }
}
