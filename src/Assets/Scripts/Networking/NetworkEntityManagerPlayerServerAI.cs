/*
 * Ticks a server-side AI entity once per NetworkUpdate, running its events as the server.
 */
using UnityEngine;
using uLink;

public class NetworkEntityManagerPlayerServerAI : NetworkEntityManagerBase
{

	public override void NetworkUpdate(double amount)
	{
		Tick();
	}

	public override void Tick()
	{
		EntityTime++;
		ApplyEvents(EntityTime, EEventExecutionSource.StandardTickServer);
	}
}
