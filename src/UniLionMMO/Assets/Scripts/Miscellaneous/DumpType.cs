public enum DumpType
{
    Warning
}
