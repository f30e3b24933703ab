/*
 * Receives RPCs on a remote player proxy and forwards each to the sibling component that handles
 * it. Awake sets this component as the network view's observed component and caches the siblings.
 * Every handler then uses its cached reference directly, so each target component must be on the
 * same GameObject. RPC names such as P, T and UpdateName match the names sent by
 * NetworkEntityManagerPlayerServerLoadTester.
 */
using uLink;

public class PlayerProxyRPCRouter : HurtMonoBehavior
{
    private NetworkEntityManagerPlayerProxy _entityManager;
    private VoiceChatWorker _voiceChat;
    private DisplayProxyName _proxyName;
    private PlayerAudioManager _audioManager;
    private SkinChanger _skinChanger;
	private Emotes.EmoteManagerProxy _emoteManager;
    private BinaryEffectManagerPlayerProxy _binaryEffectManagerPlayerProxy;

    public void Awake()
    {
        uLinkNetworkView nv = GetComponent<uLinkNetworkView>();
        // Making this the observed component is what routes the view's RPCs to these methods.
        nv.observed = this;
        _entityManager = GetComponent<NetworkEntityManagerPlayerProxy>();
        _proxyName = GetComponent<DisplayProxyName>();
        _voiceChat = GetComponent<VoiceChatWorker>();
        _audioManager = GetComponent<PlayerAudioManager>();
        _skinChanger = GetComponent<SkinChanger>();
        _emoteManager = GetComponent<Emotes.EmoteManagerProxy>();
        _binaryEffectManagerPlayerProxy = GetComponent<BinaryEffectManagerPlayerProxy>();
    }
    /// <summary>
    /// A proxy state packet: the load tester writes EntityTime first and then the movement proxy
    /// data.
    /// </summary>
    [RPC]
    public void P(BitStream stream, NetworkMessageInfo info)
    {
        _entityManager.P(stream, info);
    }
    /// <summary>
    /// An unreliable server time update for this proxy's entity.
    /// </summary>
    [RPC]
    public void T(int time, NetworkMessageInfo info)
    {
        _entityManager.T(time, info);
    }
    [RPC]
    public void CUR(BitStream stream, NetworkMessageInfo info)
    {
        _entityManager.CUR(stream, info);
    }
    [RPC]
    public void NE(BitStream stream, NetworkMessageInfo info)
    {
        _entityManager.NE(stream, info);
    }
    [RPC]
    public void ReceiveFromServer(BitStream stream, NetworkMessageInfo info)
    {
        _voiceChat.ReceiveFromServer(stream, info);
    }
    /// <summary>
    /// Arrives buffered from the server and sets the displayed name.
    /// </summary>
    [RPC]
    public void UpdateName(string playerName)
    {
        _proxyName.UpdateName(playerName);
    }
    /// <summary>
    /// These single-byte codes are passed to the audio manager unchanged.
    /// </summary>
    [RPC]
    public void FX(byte code)
    {
        _audioManager.FX(code);
    }
    [RPC]
    public void PF(byte type)
    {
        _audioManager.PF(type);
    }
    [RPC]
    public void PS( byte type )
    {
        _audioManager.PS(type);
    }
    [RPC]
    public void ChangeSkin( int skin )
    {
        _skinChanger.ChangeSkin(skin);
    }
    [RPC]
    public void ChangeBeard( int itemCode, int color )
    {
        _skinChanger.ChangeBeard(itemCode, color);
    }
	
    [RPC]
    public void RPCStartEmote(Emotes.EEmoteType type)
    {
        _emoteManager.StartEmoteProxy(type);
    }
	
	[RPC]
	public void RPCEndEmote()
    {
        _emoteManager.EndEmoteProxy();
    }

    /// <summary>
    /// The effect state arrives as one stream, and the proxy effect manager reads it.
    /// </summary>
    [RPC]
    public void RPCSyncProxyBinaryEffects(BitStream binaryEffects)
    {
        _binaryEffectManagerPlayerProxy.ReceiveSync(binaryEffects);
    }
}
