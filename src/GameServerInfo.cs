/*
 * A server list entry backed by a Steam gameserveritem_t. Each getter reads a field of the stored
 * struct, and UpdateInfo replaces the whole struct. Callers set the list flags. Wipe times and
 * reported player counts start at -1 until they are set.
 */
using Steamworks;

public class GameServerInfo : IServerListEntry
{
    private gameserveritem_t _details;

    public GameServerInfo(gameserveritem_t details)
    {
        _details = details;
        // A new entry starts out marked as updated.
        Updated = true;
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
        return _details.m_steamID;
    }

    public void UpdateInfo(gameserveritem_t details)
    {
        _details = details;
    }

    public int GetServerVersion()
    {
        return _details.m_nServerVersion;
    }

    public string GetConnectionAddressString()
    {
        return _details.m_NetAdr.GetConnectionAddressString();
    }

    public bool IsValid()
    {
        // Valid only once the server has answered a query successfully.
        return _details.m_bHadSuccessfulResponse;
    }

    public string GetServerName()
    {
        return _details.GetServerName();
    }

    public int GetPlayers()
    {
        return _details.m_nPlayers;
    }

    public string GetMap()
    {
        return _details.GetMap();
    }

    public int GetPing()
    {
        return _details.m_nPing;
    }

    public int GetMaxPlayers()
    {
        return _details.m_nMaxPlayers;
    }

    /// <summary>
    /// Always returns an address, unlike the offline entry, which returns null.
    /// </summary>
    public servernetadr_t? GetNetworkInfo()
    {
        return _details.m_NetAdr;
    }
}
