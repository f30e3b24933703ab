using uLink;

public class NestedNetworkViews : HurtMonoBehavior
{
    public NetworkView[] Views;

    // Server: each nested view (a vehicle's door) gets a view id of its own in its root's group, and the clients' copy
    // is told them by "IV", buffered for clients that see the root later.
    public void OnNetInstantiate()
    {
        // Only the server allocates ids; clients get them only through IV.
        if (!uLink.Network.isServer)
        {
            return;
        }
        HNetworkManager manager = Singleton<HNetworkManager>.Instance;
        NetworkViewID[] viewIds = new NetworkViewID[Views.Length];
        for (int i = 0; i < Views.Length; i++)
        {
            viewIds[i] = manager.AllocateNetworkViewId();
            Views[i].SetViewID(viewIds[i], networkView.owner);
            manager.SetupManualView(Views[i], manager.GetObjectGroup(networkView));
        }
        // Ids go out in the same order as Views. OthersBuffered replays the call to clients that
        // connect later.
        RPC("IV", RPCMode.OthersBuffered, viewIds);
    }

    public void OnNetDestroy()
    {
        if (!uLink.Network.isServer)
        {
            return;
        }
        // Releases the ids that OnNetInstantiate allocated on the server.
        for (int i = 0; i < Views.Length; i++)
        {
            Singleton<HNetworkManager>.Instance.RemoveManualView(Views[i].viewID, gameObject);
        }
    }

    /// <summary>
    /// viewIds must line up index for index with this object's Views array.
    /// </summary>
    public void IV(NetworkViewID[] viewIds, NetworkMessageInfo info)
    {
        for (int i = 0; i < viewIds.Length; i++)
        {
            Views[i].SetViewID(viewIds[i], viewIds[i].owner);
        }
    }
}
