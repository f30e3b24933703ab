/*
 * Payload-free event sent to everyone except proxies, with ExecuteLate false. On a standard tick
 * it makes the equipped projectile weapon destroy its projectile buffer with a timeout.
 */
using uLink;

public class NetworkEventResyncBulletBuffer : NetworkEventEquipBase<IProjectileBasedWeapon>
{

    public NetworkEventResyncBulletBuffer()
    {
        Recipients = ENetworkEventRecipients.AllExceptProxy;
        ExecuteLate = false;
        ExecutionTime = -1;
    }

    public override void Execute(EquippedHandlerBase handler, IProjectileBasedWeapon item, EEventExecutionSource source, ENetworkEventExecutionTiming timing)
    {
        DebugHelper.Dump("Triggering bullet buffer resync");

        // Only standard server and client ticks act; any other source only logs the dump.
        if (source == EEventExecutionSource.StandardTickServer || source == EEventExecutionSource.StandardTickClient)
        {
            item.DestroyProjectileBufferWithTimeout(handler);
        }
    }

    protected override void WriteLocalStream(BitStream stream)
    {
    }

    protected override void ReadLocalStream(BitStream stream)
    {
    }
}
