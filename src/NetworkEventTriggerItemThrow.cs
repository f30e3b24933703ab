/*
 * Proxy-bound event that passes charging and cancelling flags to the equipped throwable item's
 * proxy throw state.
 */
using uLink;

public class NetworkEventTriggerItemThrow : NetworkEventEquipBase<ThrowableItem>
{


    public bool IsCharging;
    public bool IsCancelling;

    public NetworkEventTriggerItemThrow()
    {
        Recipients = ENetworkEventRecipients.Proxy;
        ExecuteLate = true;
        ExecutionTime = -1;
    }

    public override void Execute(EquippedHandlerBase handler, ThrowableItem item, EEventExecutionSource source, ENetworkEventExecutionTiming timing)
    {
        item.SetThrowingProxy(handler, IsCharging, IsCancelling);
    }

    protected override void WriteLocalStream(BitStream stream)
    {
        // Charging is written before cancelling, and ReadLocalStream reads them in the same order;
        // swapping either side would swap the two flags.
        stream.WriteBoolean(IsCharging);
        stream.WriteBoolean(IsCancelling);
    }

    protected override void ReadLocalStream(BitStream stream)
    {
        IsCharging = stream.ReadBoolean();
        IsCancelling = stream.ReadBoolean();
    }


}
