/*
 * Proxy-bound event that sets whether the equipped spear is raised, using one boolean.
 */
using UnityEngine;
using uLink;

public class NetworkEventTriggerSpearRaise : NetworkEventEquipBase<SpearItem>
{
	/// <summary>
	/// Defaults to true, so an event sent without setting it raises the spear.
	/// </summary>
	public bool IsRaised = true;
	
	public NetworkEventTriggerSpearRaise()
	{
		Recipients = ENetworkEventRecipients.Proxy;
		ExecuteLate = true;
		ExecutionTime = -1;
	}
	
	public override void Execute (EquippedHandlerBase handler, SpearItem item, EEventExecutionSource source, ENetworkEventExecutionTiming timing)
	{
		item.SetIsRaisedProxy(handler, IsRaised);
	}
	
	protected override void WriteLocalStream (BitStream stream)
	{
		// The only payload after the base header.
		stream.WriteBoolean(IsRaised);
	}
	
	protected override void ReadLocalStream (BitStream stream)
	{
		IsRaised = stream.ReadBoolean();
	}
}
