/// <summary>
/// Four server sort keys: Ping, Name, Players and Map.
/// </summary>
public enum ServerSortType
{
    Ping,
    Name,
    Players,
    Map
}
