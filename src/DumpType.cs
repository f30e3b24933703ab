/// <summary>
/// The kind of dump, with Warning as its only value.
/// </summary>
public enum DumpType
{
    Warning
}
