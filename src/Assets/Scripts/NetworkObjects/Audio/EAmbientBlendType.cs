/// <summary>
/// Enumerates the three ambient blend modes; no behaviour is attached here.
/// </summary>
public enum EAmbientBlendType
{
    Overlay,
    Greedy,
    Normalize
}
