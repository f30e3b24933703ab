/*
 * Proxy-bound event whose one boolean sets the reloading state on the equipped shotgun item.
 */
using uLink;

public class NetworkEventShotgunSetReloading : NetworkEventEquipBase<ShotgunItem>
{

    public bool IsReloading;

    public NetworkEventShotgunSetReloading()
    {
        Recipients = ENetworkEventRecipients.Proxy;
        ExecuteLate = true;
        ExecutionTime = -1;
    }

    public override void Execute(EquippedHandlerBase handler, ShotgunItem item, EEventExecutionSource source, ENetworkEventExecutionTiming timing)
    {
        item.SetReloadingProxy(handler, IsReloading);
    }

    protected override void WriteLocalStream(BitStream stream)
    {
        // This flag is the whole payload after the base header, and ReadLocalStream reads it back.
        stream.WriteBoolean(IsReloading);
    }

    protected override void ReadLocalStream(BitStream stream)
    {
        IsReloading = stream.ReadBoolean();
    }
}
