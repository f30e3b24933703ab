/// <summary>
/// Where an event runs: a standard or replay tick, on server, client, proxy or non-local side.
/// </summary>
public enum EEventExecutionSource
{
    StandardTickServer,
    StandardTickClient,
    StandardTickProxy,
    ReplayTickServer,
    ReplayTickClient,
    ReplayTickNonLocal
}
