/// <summary>
/// Whether a network event runs as soon as possible or on a tick.
/// </summary>
public enum ENetworkEventExecutionTiming
{
    Asap,
    OnTick
}
