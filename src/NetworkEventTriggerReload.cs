/*
 * Proxy-bound event with no payload that triggers a reload on the equipped projectile weapon's
 * proxy side.
 */
using uLink;

public class NetworkEventTriggerReload : NetworkEventEquipBase<IProjectileBasedWeapon> {


	public NetworkEventTriggerReload()
	{
		Recipients = ENetworkEventRecipients.Proxy;
		ExecuteLate = true;
		ExecutionTime = -1;
	}
	
	public override void Execute (EquippedHandlerBase handler, IProjectileBasedWeapon item, EEventExecutionSource source, ENetworkEventExecutionTiming timing)
	{
        item.TriggerReloadProxy(handler);
	}
	
	/// <summary>
	/// Only the shared header is sent; both stream hooks are empty.
	/// </summary>
	protected override void WriteLocalStream (BitStream stream)
	{
	}
	
	protected override void ReadLocalStream (BitStream stream)
	{
	}
}
