/*
 * Writes and reads an interaction prompt over a uLink BitStream; the reader has to use the same
 * field order and the same light flag as the writer. Light mode sends only the verb and the
 * blocked reason. Hold times travel as offsets from the sender's Time.time and are rebased onto
 * the receiver's clock.
 */
using uLink;
using UnityEngine;

[System.Serializable]
public class InteractionDisplayData
{
    public EInteractionVerb InteractionVerb;
    public EInteractionBlockedReason BlockedReason;

    public EItemCode ItemIcon;
    public int ItemStackSize;
    
    public float HoldStartTime;
    public float HoldEndTime;

    public bool HoldToUse;

    public void WriteInteractionData(uLink.BitStream data, bool light)
    {
        // Each enum is narrowed to one byte, so values above 255 do not survive the round trip.
        data.WriteByte((byte)InteractionVerb);
        data.WriteByte((byte)BlockedReason);

        if (!light)
        {
            float currentTime = Time.time;
			
            // Lesser precision for holding is fine as all reference Time.time
            data.WriteSingle(HoldStartTime - currentTime);
            // HoldEndTime 105 at sender time 100 is sent as 5; a receiver at time 230 reads it as
            // 235.
            data.WriteSingle(HoldEndTime - currentTime);

            data.WriteInt32((int)ItemIcon);
            // Narrowed to Int16, so stack sizes above 32767 wrap.
            data.WriteInt16((short)ItemStackSize);

            data.WriteBoolean(HoldToUse);
        }
    }

    public void ReadInteractionData(uLink.BitStream data, bool light)
    {
        InteractionVerb = (EInteractionVerb)data.ReadByte();
        BlockedReason = (EInteractionBlockedReason)data.ReadByte();

        if (!light)
        {
            float currentTime = Time.time;

            HoldStartTime = currentTime + data.ReadSingle();
            HoldEndTime = currentTime + data.ReadSingle();

            ItemIcon = (EItemCode)data.ReadInt32();
            ItemStackSize = data.ReadInt16();
            HoldToUse = data.ReadBoolean();
        }
    }
}
