/*
 * Handles an AI-controlled remote entity: one tick per NetworkUpdate, running events as a proxy,
 * and the owner's local data is set unless the owner is the server.
 */
using UnityEngine;
using uLink;
using NetworkPlayer = uLink.NetworkPlayer;

public class NetworkEntityManagerPlayerProxyAI : NetworkEntityManagerBase
{
	protected override void NetworkStart()
	{
		base.NetworkStart();
		if (networkView.owner != NetworkPlayer.server)
		{
			networkView.owner.SetLocalData(gameObject);
		}
	}

	public override void Tick()
	{
		EntityTime++;
		ApplyEvents(EntityTime, EEventExecutionSource.StandardTickProxy);
	}

	public override void NetworkUpdate(double amount)
	{
		Tick();
	}
}
