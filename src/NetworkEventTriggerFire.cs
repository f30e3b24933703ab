/*
 * Proxy-bound event with no payload beyond the shared header; running it triggers fire on the
 * equipped item's proxy side.
 */
using uLink;

public class NetworkEventTriggerFire : NetworkEventEquipBase<IEquipTriggerFire> {


	public NetworkEventTriggerFire()
	{
		Recipients = ENetworkEventRecipients.Proxy;
		ExecuteLate = true;
		ExecutionTime = -1;
	}
	
	public override void Execute (EquippedHandlerBase handler, IEquipTriggerFire item, EEventExecutionSource source, ENetworkEventExecutionTiming timing)
	{
		item.TriggerFireProxy(handler);
	}
	
	/// <summary>
	/// Empty: the base header is the whole message.
	/// </summary>
	protected override void WriteLocalStream (BitStream stream)
	{
	}
	
	protected override void ReadLocalStream (BitStream stream)
	{
	}
}
