using UnityEngine;
using uLink;

/// <summary>
/// This is dumb, but I'm making an exception
///  - It's dumb because the object handler should be what does this, 
///    not tempt anyone to put more hax in the handler
///  - It's an exception because it's otherwise used but the handler
///    directly because of the hit effects + damage direction
/// </summary>

public class NetworkEventMaterialHit : NetworkEventEquipBase<IEquipMaterialHit>
{
    public Vector3 Position;
    public Vector3 Normal;
    public EMaterialType Material;
    public bool IsGood;

	public NetworkEventMaterialHit()
	{
		Recipients = ENetworkEventRecipients.Proxy;
		ExecuteLate = true;
		ExecutionTime = -1;
	}
	
	public override void Execute (EquippedHandlerBase handler, IEquipMaterialHit item, EEventExecutionSource source, ENetworkEventExecutionTiming timing)
    {
        item.HitMaterial(handler, Material, Position, Normal, IsGood);
	}
	
	protected override void WriteLocalStream (BitStream stream)
	{
        stream.WriteVector3(Position);
        stream.WriteVector3(Normal);
        // Packs both into one byte: the high bit is IsGood and the low 7 bits are the material, so
        // material values must stay below 128. E.g. material 5 with IsGood gives 133.
        stream.WriteByte((byte) (((int)Material + (IsGood ? 128 : 0))));
	}
	
	protected override void ReadLocalStream (BitStream stream)
	{
		Position = stream.ReadVector3();
		Normal = stream.ReadVector3();
        byte read = stream.ReadByte();
        // Reverses the packing: 133 gives IsGood true and material 5.
        IsGood = read >= 128;
        Material = (EMaterialType) (read % 128);
    }
}
