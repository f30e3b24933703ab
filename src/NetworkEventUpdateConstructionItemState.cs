/*
 * Owner-bound event that sets an attachment state on the equipped construction item, with or
 * without a local attachment index.
 */
using UnityEngine;
using uLink;

public class NetworkEventUpdateConstructionItemState : NetworkEventEquipBase<ConstructionItem>
{
    public NetworkViewID NetworkViewId;
    public ConstructionAttachmentIdentifier Identifier;

    public int LocalAttachmentIndex;

	public NetworkEventUpdateConstructionItemState()
	{
		Recipients = ENetworkEventRecipients.Owner;
		ExecuteLate = true;
		ExecutionTime = -1;
	}

    public override void Execute(EquippedHandlerBase handler, ConstructionItem item, EEventExecutionSource source, ENetworkEventExecutionTiming timing)
	{
        // A negative index such as -1 selects the overload without an index; 0 or more is passed
        // through.
        if (LocalAttachmentIndex >= 0)
        {
            item.SetAttachmentState(handler, Identifier, LocalAttachmentIndex);
        }
        else
        {
            item.SetAttachmentState(handler, Identifier);
        }
    }
	
	protected override void WriteLocalStream (BitStream stream)
	{
	    // The index goes first and the identifier second; ReadLocalStream reads them in the same
	    // order.
	    stream.WriteInt32(LocalAttachmentIndex);
        Identifier.Serialise(stream);
    }
	
	protected override void ReadLocalStream (BitStream stream)
	{
        LocalAttachmentIndex = stream.ReadInt32();
        Identifier = new ConstructionAttachmentIdentifier(stream);
    }
}
