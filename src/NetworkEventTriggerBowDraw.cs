/*
 * Proxy-bound event that sets the drawing state on the equipped bow, with one boolean as its only
 * payload.
 */
using uLink;

public class NetworkEventTriggerBowDraw : NetworkEventEquipBase<BowItem>
{
    /// <summary>
    /// Defaults to true, so an event sent without setting it signals a draw.
    /// </summary>
    public bool IsDrawing = true;

    public NetworkEventTriggerBowDraw()
    {
        Recipients = ENetworkEventRecipients.Proxy;
        ExecuteLate = true;
        ExecutionTime = -1;
    }

    public override void Execute(EquippedHandlerBase handler, BowItem item, EEventExecutionSource source, ENetworkEventExecutionTiming timing)
    {
        item.SetDrawingProxy(handler, IsDrawing);
    }

    protected override void WriteLocalStream(BitStream stream)
    {
        stream.WriteBoolean(IsDrawing);
    }

    protected override void ReadLocalStream(BitStream stream)
    {
        IsDrawing = stream.ReadBoolean();
    }
}
