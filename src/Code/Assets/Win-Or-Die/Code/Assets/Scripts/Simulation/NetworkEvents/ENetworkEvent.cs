public enum ENetworkEvent
{
}
