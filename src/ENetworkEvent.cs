/// <summary>
/// Kinds of network event; no values are declared here.
/// </summary>
public enum ENetworkEvent
{
}
