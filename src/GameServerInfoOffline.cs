/*
 * A server list entry built from a cached favourite that has no live Steam details. The name and
 * address come from the cache. Every other getter returns a fixed empty, zero or extreme value,
 * and UpdateInfo ignores incoming details, so this entry never takes on live data.
 */
using Steamworks;

public class GameServerInfoOffline : IServerListEntry
{
    private readonly ServerFavoriteManager.ServerInfoCache _cache;

    public GameServerInfoOffline(ServerFavoriteManager.ServerInfoCache cache)
    {
        _cache = cache;
        LastWipe = -1;
        NextWipe = -1;
        ReportedPlayers = -1;
    }

    public bool Official { get; set; }

    public bool Favourite { get; set; }

    public bool Active { get; set; }

    public bool Updated { get; set; }

    public int LastWipe { get; set; }

    public int NextWipe { get; set; }

    public int ReportedPlayers { get; set; }

    public bool Featured { get; set; }

    public CSteamID GetSteamID()
    {
        return new CSteamID();
    }

    public void UpdateInfo(gameserveritem_t details)
    {
    }

    public int GetServerVersion()
    {
        return 0;
    }

    public string GetConnectionAddressString()
    {
        return _cache.IP;
    }

    public bool IsValid()
    {
        // Always invalid, because no query response is held.
        return false;
    }

    public string GetServerName()
    {
        return _cache.Name;
    }

    public int GetPlayers()
    {
        return 0;
    }

    public string GetMap()
    {
        return string.Empty;
    }

    public int GetPing()
    {
        // Reports the largest possible ping rather than 0.
        return int.MaxValue;
    }

    public int GetMaxPlayers()
    {
        return 0;
    }

    public servernetadr_t? GetNetworkInfo()
    {
        // No network address is known, so null is returned.
        return null;
    }
}
