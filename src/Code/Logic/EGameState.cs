/// <summary>
/// Game lifecycle states held in GameManager.GameState, which only GameManager can set.
/// </summary>
public enum EGameState
{
    Ready,
    Connecting,
    EACInit,
    ClientPending,
    ClientReady,
    Hosting
}
