/*
 * Receives the vehicle proxy's RPCs and hands each one to the sibling component that handles it.
 * Awake makes this component the network view's observed target and caches the entity manager,
 * inventory, nested views, vehicle client and binary effect proxy. Apart from the claim sync, the
 * effects sync and the HUD prompt, each RPC is a direct forward with its arguments unchanged.
 */
using uLink;

public class VehicleProxyRPCRouter : HurtMonoBehavior
{
    private NetworkEntityManagerWorldItemProxy _entityManager;
    private Inventory _inventory;
    private NestedNetworkViews _nestedViews;
    private VehicleClientSimple _vehicle;
    private BinaryEffectManagerProxy _effects;

    public void Awake()
    {
        uLinkNetworkView nView = GetComponent<uLinkNetworkView>();
        // Making this component the observed target is what lets these handlers receive the view's
        // RPCs.
        nView.observed = this;
        _entityManager = GetComponent<NetworkEntityManagerWorldItemProxy>();
        _inventory = GetComponent<Inventory>();
        _nestedViews = GetComponent<NestedNetworkViews>();
        _vehicle = GetComponent<VehicleClientSimple>();
        _effects = GetComponent<BinaryEffectManagerProxy>();
    }
    #region RPC


    [RPC]
    public void P(BitStream stream, NetworkMessageInfo info)
    {
        _entityManager.P(stream, info);
    }

    [RPC]
    public void R(BitStream stream, NetworkMessageInfo info)
    {
        _entityManager.R(stream, info);
    }

    [RPC]
    public void CUR(BitStream stream, NetworkMessageInfo info)
    {
        _entityManager.CUR(stream, info);
    }

    [RPC]
    protected void RPCSyncItems(BitStream stream, NetworkMessageInfo info)
    {
        _inventory.RPCSyncItems(stream, info);
    }

    [RPC]
    public virtual void ChangeStoreCapacity(int newCapacity)
    {
        _inventory.ChangeStoreCapacity(newCapacity);
    }

    [RPC]
    public void IV(NetworkViewID[] viewIds, NetworkMessageInfo info)
    {
        _nestedViews.IV(viewIds, info);
    }

    [RPC]
    public void S(BitStream stream)
    {
        _vehicle.S(stream);
    }

    [RPC]
    void UpdateStateClient(BitStream stream, NetworkMessageInfo info)
    {
        _vehicle.UpdateStateClient(stream, info);
    }

    [RPC]
    public virtual void NE(BitStream stream, NetworkMessageInfo info)
    {
        _entityManager.NE(stream, info);
    } 

    [RPC]
    public void RPCSyncClaimed(bool isClaimed, string claimer)
    {
        // Claim state is client-side only; a call on the server logs an error and changes nothing.
        if (Network.isServer)
        {
            UnityEngine.Debug.LogError("This should never be called on the server!", this);
            return;
        }
        _vehicle.ClientClaimed = isClaimed;
        _vehicle.ClientClaimString = claimer;
    }

    [RPC]
    public void GetUp()
    {
        _vehicle.GetUp();
    }

    [RPC]
    public void Healthy()
    {
        _vehicle.Healthy();
    }

    [RPC]
    public void Unhealthy()
    {
        _vehicle.Unhealthy();
    }

    [RPC]
    public void RPCSyncProxyBinaryEffects(BitStream binaryEffects)
    {
        // Proxies without a BinaryEffectManagerProxy silently ignore binary effect syncs.
        if (_effects == null)
        {
            return;
        }
        _effects.RPCSyncProxyBinaryEffects(binaryEffects);
    }

    [RPC]
    public void UseDenied()
    {
        
    }

    [RPC]
    public void ShowCrawlMessage()
    {
        // Shows the crawl prompt on the local HUD, replacing whatever context text was there.
        EquipmentContextHUD.Instance.SetText("\nPress [W][A][S][D] to crawl to a clear space");
    }
    #endregion
}
