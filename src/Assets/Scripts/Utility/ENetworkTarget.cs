/// <summary>
/// Which side a network message is aimed at: server, owner or proxy.
/// </summary>
public enum ENetworkTarget
{
    Server,
    Owner,
    Proxy
}
