public enum EServerGameMode
{
}
