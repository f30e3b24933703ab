/// <summary>
/// Server game mode; this enum is declared without any values.
/// </summary>
public enum EServerGameMode
{
}
