/// <summary>
/// The logging level passed along with each InstantDebug line.
/// </summary>
public enum DebugLoggingLevel
{
    INFO,
    High
}
