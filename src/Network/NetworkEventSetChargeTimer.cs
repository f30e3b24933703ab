/*
 * Owner-only, late-executing event that pushes a charge value and a timeout to the throw charge
 * indicator singleton.
 */
using UnityEngine;
using BitStream = uLink.BitStream;

public class NetworkEventSetChargeTimer : NetworkEvent
{
    public float Value;
    public float Timeout;

    public NetworkEventSetChargeTimer()
    {
        Recipients = ENetworkEventRecipients.Owner;
        ExecuteLate = true;
        // Defaults to float.MaxValue, so a sender that only sets Value still sends the largest
        // float as the timeout.
        Timeout = float.MaxValue;
    }

    public override void Execute(GameObject target, EEventExecutionSource source, ENetworkEventExecutionTiming timing)
    {
        Singleton<ThrowChargeIndicator>.Instance.SetValue(Value);
        Singleton<ThrowChargeIndicator>.Instance.SetTimeout(Timeout);
    }

    protected override void WriteLocalStream(BitStream stream)
    {
        stream.WriteSingle(Value);
        stream.WriteSingle(Timeout);
    }

    protected override void ReadLocalStream(BitStream stream)
    {
        Value = stream.ReadSingle();
        // Read in write order: Value, then Timeout.
        Timeout = stream.ReadSingle();
    }

}
