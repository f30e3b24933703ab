/// <summary>
/// Static holder whose only member is a small record type pairing a name with an IP.
/// </summary>
public static class ServerFavoriteManager
{
    public class ServerInfoCache
    {
        public string Name;
        public string IP;

        public ServerInfoCache(string name, string ip)
        {
            Name = name;
            IP = ip;
        }
    }
}
