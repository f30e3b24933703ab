/*
 * Owner-bound event that looks up a network view by ID and gives its IProjectile component to the
 * equipped projectile weapon as the preloaded projectile.
 */
using UnityEngine;
using uLink;

public class NetworkEventPreloadProjectile : NetworkEventEquipBase<IProjectileBasedWeapon>
{

    public NetworkViewID NetworkViewId;

	public NetworkEventPreloadProjectile()
	{
		Recipients = ENetworkEventRecipients.Owner;
		ExecuteLate = true;
		ExecutionTime = -1;
	}
	
	public override void Execute (EquippedHandlerBase handler, IProjectileBasedWeapon item, EEventExecutionSource source, ENetworkEventExecutionTiming timing)
	{
        // Replayed client ticks return early, so re-simulation does not set the owner again.
        if (source == EEventExecutionSource.ReplayTickClient) return;

        var v = Singleton<HNetworkManager>.Instance.FindView(NetworkViewId);

        // If no view is found, the event is logged and dropped, with no retry.
        if (v == null)
        {
            Debug.Log("Load projectile RPC arrived before network instantiate :S");
            return;
        }

        item.SetPreloadedProjectileOwner(handler, v.GetComponentByInterface<IProjectile>());
	}

    protected override void WriteLocalStream(BitStream stream)
    {
        // The view ID is the whole payload after the base header.
        stream.WriteNetworkViewID(NetworkViewId);
    }

    protected override void ReadLocalStream(BitStream stream)
    {
        NetworkViewId = stream.ReadNetworkViewID();
    }
}
