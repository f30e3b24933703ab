/*
 * Proxy-bound event whose single boolean starts or stops automatic fire on the equipped automatic
 * gun.
 */
using uLink;

public class NetworkEventTriggerAutoFire : NetworkEventEquipBase<AutomaticGunItem>
{
	public bool IsFiring;

	public NetworkEventTriggerAutoFire()
	{
		Recipients = ENetworkEventRecipients.Proxy;
		ExecuteLate = true;
		ExecutionTime = -1;
	}

    public override void Execute(EquippedHandlerBase handler, AutomaticGunItem item, EEventExecutionSource source, ENetworkEventExecutionTiming timing)
	{
		item.SetAutoFireProxy (handler, IsFiring);
	}
	
	protected override void WriteLocalStream (BitStream stream)
	{
		// Written after the shared header that NetworkEvent.WriteStream emits.
		stream.WriteBoolean(IsFiring);
	}
	
	protected override void ReadLocalStream (BitStream stream)
	{
		IsFiring = stream.ReadBoolean();
	}
}
