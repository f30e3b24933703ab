/// <summary>
/// Rendering path options with fixed values: Forward is 0, Deferred is 1.
/// </summary>
public enum ERenderingPath
{
    Forward = 0,
    Deferred = 1
}
