/// <summary>
/// Three sort states: Off, Ascending and Descending.
/// </summary>
public enum ServerSortState
{
    Off,
    Ascending,
    Descending
}
