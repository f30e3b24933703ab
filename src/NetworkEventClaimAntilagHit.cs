/*
 * Server-bound event that claims a hit on a network view's hitbox and hands the weapon item both
 * the stated HitTime and the event's ExecutionTime.
 */
using UnityEngine;
using uLink;

public class NetworkEventClaimAntilagHit : NetworkEventEquipBase<IWeaponBaseItem>
{
	public NetworkViewID Target;
	
	public EHitboxItem Hitbox;

    public int HitTime;
	
	public NetworkEventClaimAntilagHit()
	{
		Recipients = ENetworkEventRecipients.Server;
		ExecuteLate = true;
		ExecutionTime = -1;
	}
	
	public override void Execute (EquippedHandlerBase handler, IWeaponBaseItem item, EEventExecutionSource source, ENetworkEventExecutionTiming timing)
	{
		NetworkView target = Singleton<HNetworkManager>.Instance.FindView(Target);

        // An unknown view ID is logged and the claim is ignored.
        if (target == null)
		{
			Debug.Log("Hit claim against invalid view");
			return;
		}
		
		item.ClaimHit(handler, target, Hitbox, HitTime, ExecutionTime);
	}
	
	protected override void WriteLocalStream (BitStream stream)
	{	
		// Hitbox, hit time, target: ReadLocalStream must read them in this same order.
		stream.Write<EHitboxItem>(Hitbox);
        stream.WriteInt32(HitTime);
        stream.WriteNetworkViewID(Target);
    }
	
	protected override void ReadLocalStream (BitStream stream)
	{
		Hitbox = stream.Read<EHitboxItem>();
        HitTime = stream.ReadInt32();
        Target = stream.ReadNetworkViewID();
    }
}
