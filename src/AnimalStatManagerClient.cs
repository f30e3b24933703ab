/*
 * Plays an animal's death on non-server peers when the server's RPCDie arrives, using the impact
 * vector the server computed.
 */
using UnityEngine;

public class AnimalStatManagerClient : HurtMonoBehavior
{
	[RPC]
	public void RPCDie(Vector3 impactVector)
	{
		if (uLink.Network.isServer)
			return;
		new NetworkEventDie
		{
			ImpactVector = impactVector
		}
		.Execute(gameObject, EEventExecutionSource.StandardTickClient, ENetworkEventExecutionTiming.OnTick);
	}
}
