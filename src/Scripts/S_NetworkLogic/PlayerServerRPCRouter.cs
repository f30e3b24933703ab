/*
 * Receives RPCs that clients send to the server copy of a player and forwards each to the matching
 * server component. Awake sets this component as the network view's observed component and caches
 * each sibling. Every handler then dereferences its cached reference directly, so all of them must
 * be present. Entity updates go to the entity manager, and item moves to the inventory. Voice
 * data, crafting requests, emotes and the inside-geometry confirmation each reach their own
 * component.
 */
using uLink;

public class PlayerServerRPCRouter : HurtMonoBehavior
{
    private NetworkEntityManagerPlayerServer _entityManager;
    private Inventory _inventory;
    private PlayerStatManager _statManager;
    private VoiceChatServer _voiceChatServer;
    private CrafterServer _crafter;
    private Emotes.EmoteManagerServer _emoteManager;
    private PlayerInsideGeometryChecker _playerInsideGeometryChecker;

    public void Awake()
    {
        uLinkNetworkView nv = GetComponent<uLinkNetworkView>();
        // Making this the observed component routes the view's RPCs to these methods.
        nv.observed = this;
        _entityManager = GetComponent<NetworkEntityManagerPlayerServer>();
        _inventory = GetComponent<Inventory>();
        _statManager = GetComponent<PlayerStatManager>();
        _voiceChatServer = GetComponent<VoiceChatServer>();
        _crafter = GetComponent<CrafterServer>();
        _emoteManager = GetComponent<Emotes.EmoteManagerServer>();
        _playerInsideGeometryChecker = GetComponent<PlayerInsideGeometryChecker>();
    }
    [RPC]
    public void C(BitStream stream, NetworkMessageInfo info)
    {
        // Client updates sent to the server go to the server entity manager with their sender
        // info.
        _entityManager.C(stream, info);
    }
    [RPC]
    public void RQ( NetworkMessageInfo info )
    {
        _entityManager.RQ(info);
    }
    [RPC]
    public void SaveSpawnItems(NetworkMessageInfo info)
    {
        _inventory.SaveSpawnItems(info);
    }
    [RPC]
    public void RPCDropSlot(BitStream stream, NetworkMessageInfo info)
    {
        // The four inventory actions all pass the raw stream and sender info through, so the
        // inventory decodes them.
        _inventory.RPCDropSlot(stream,info);
    }
    [RPC]
    protected void RPCSplitSlot(BitStream stream, NetworkMessageInfo info)
    {
        _inventory.RPCSplitSlot(stream, info);
    }
    [RPC]
    protected void RPCMoveItem(BitStream stream, NetworkMessageInfo info)
    {
        _inventory.RPCMoveItem(stream, info);
    }
    [RPC]
    protected void RPCAutoMoveItem(BitStream stream, NetworkMessageInfo info)
    {
        _inventory.RPCAutoMoveItem(stream, info);
    }
    [RPC]
    public void SaveSpawnpoint(NetworkMessageInfo info)
    {
        _statManager.SaveSpawnpoint(info );
    }
    [RPC]
    public void SendToServer(BitStream stream, NetworkMessageInfo info)
    {
        _voiceChatServer.SendToServer(stream, info);
    }
    [RPC]
    public virtual void RPCClientRequestUpdate(NetworkMessageInfo info)
    {
        _crafter.RPCClientRequestUpdate(info);
    }
    /// <summary>
    /// The crafting calls carry only plain values and the sender info, and CrafterServer handles
    /// them.
    /// </summary>
    [RPC]
    public virtual void RPCSetRecipeIndex(ushort value, NetworkMessageInfo info)
    {
        _crafter.RPCSetRecipeIndex(value, info);
    }
    [RPC]
    public virtual void RPCStartCraftingSelected(NetworkMessageInfo info)
    {
        _crafter.RPCStartCraftingSelected(info);
    }
    [RPC]
    public virtual void RPCCancelItem(int itemIndex, NetworkMessageInfo info)
    {
        _crafter.RPCCancelItem(itemIndex, info);
    }
    [RPC]
    public virtual void NE(BitStream stream, NetworkMessageInfo info)
    {
        _entityManager.NE(stream, info);
    }
    [RPC]
    public virtual void RPCStartEmote(Emotes.EEmoteType type, NetworkMessageInfo info)
    {
        // The sender info is not passed on; BeginEmoteServer receives only the emote type.
        _emoteManager.BeginEmoteServer(type);
    }
    [RPC]
    public virtual void RPCEndEmote(NetworkMessageInfo info)
    {
        // Ending an emote always passes false to EndEmoteServer.
        _emoteManager.EndEmoteServer(false);
    }

    [RPC]
    public void RPCConfirmInsideRock(NetworkMessageInfo info)
    {
        // The checker is called with no arguments, so the sender info is dropped here.
        _playerInsideGeometryChecker.RPCConfirmInsideRock();
    }
}
