/// <summary>
/// The pace Think asks for: Normal, or every Frame.
/// </summary>
public enum EThinkSpeed
{
    Normal,
    Frame
}
