/// <summary>
/// Recipient sets for a network event, from everyone down to the server alone.
/// </summary>
public enum ENetworkEventRecipients
{
    All,
    AllExceptProxy,
    Clients,
    Owner,
    Proxy,
    Server
}
