/*
 * Forwards world item RPCs on the client. Device sync and use-denied calls go to
 * BaseUsableDeviceClient, and the P, R and CUR entity updates go to
 * NetworkEntityManagerWorldItemProxy.
 */
using uLink;

public class WorldItemRPCRouter : HurtMonoBehavior
{
    private NetworkEntityManagerWorldItemProxy _entityManager;
    private BaseUsableDeviceClient _baseUsable;

    public void Awake()
    {
        uLinkNetworkView nv = GetComponent<uLinkNetworkView>();
        // Making this the observed component routes the view's RPCs to these methods. Both cached
        // components must exist on the item.
        nv.observed = this;
        _entityManager = GetComponent<NetworkEntityManagerWorldItemProxy>();
        _baseUsable = GetComponent<BaseUsableDeviceClient>();
    }
    [RPC]
    public void SyncDD(BitStream stream)
    {
        _baseUsable.SyncDD(stream);
    }
    [RPC]
    public void SyncDF(BitStream stream)
    {
        _baseUsable.SyncDF(stream);
    }
    [RPC]
    public void UseDenied()
    {
        _baseUsable.UseDenied();
    }
    [RPC]
    public void P( BitStream stream, NetworkMessageInfo info)
    {
        _entityManager.P(stream, info);
    }
    [RPC]
    public void R( BitStream stream, NetworkMessageInfo info )
    {
        _entityManager.R(stream, info);
    }
    [RPC]
    public void CUR(BitStream stream, NetworkMessageInfo info )
    {
        _entityManager.CUR(stream, info );
    }
}
