/*
 * Owner-bound event that finds a network view by ID and passes its construction proxy component to
 * the equipped construction item as the ghost prefab, along with the attachment identifier.
 */
using uLink;

public class NetworkEventAssignGhostConstructionObject : NetworkEventEquipBase<ConstructionItem>
{

    public NetworkViewID NetworkViewId;
    public ConstructionAttachmentIdentifier Identifier;

    public NetworkEventAssignGhostConstructionObject()
    {
        Recipients = ENetworkEventRecipients.Owner;
        ExecuteLate = true;
        ExecutionTime = -1;
    }

    public override void Execute(EquippedHandlerBase handler, ConstructionItem item, EEventExecutionSource source, ENetworkEventExecutionTiming timing)
    {
        // Replayed client ticks return early, so re-simulation does not assign the ghost a second
        // time.
        if (source == EEventExecutionSource.ReplayTickClient) return;

        var v = Singleton<HNetworkManager>.Instance.FindView(NetworkViewId);

        // If no view with that ID is found, the event is logged and dropped, with no retry.
        if (v == null)
        {
            UnityEngine.Debug.Log("Load projectile RPC arrived before network instantiate :S");
            return;
        }

        var prefab = v.GetComponent<ConstructionPrefabProxy>();

        // A view without ConstructionPrefabProxy is logged as an error and ignored.
        if (prefab == null)
        {
            UnityEngine.Debug.LogError("Got the wrong type of prefab for construction, actually " + v.gameObject.name +
                                       ". You probably forgot to set the NetworkInstantiateConfig Owner object to the proxy.");
            return;
        }

        item.SetGhostPrefabProxy(handler, prefab, Identifier);

    }

    protected override void WriteLocalStream(BitStream stream)
    {
        // The write order (view ID, then identifier) must match ReadLocalStream.
        stream.WriteNetworkViewID(NetworkViewId);
        Identifier.Serialise(stream);
    }

    protected override void ReadLocalStream(BitStream stream)
    {
        NetworkViewId = stream.ReadNetworkViewID();
        Identifier = new ConstructionAttachmentIdentifier(stream);
    }
}
