/*
 * Keeps the game's server browser list built from Steam matchmaking queries, merged with official,
 * featured, blacklist and weight lists fetched from a master server. A refresh starts a Steam
 * internet-server request whose per-server callbacks add or update entries, and whose completion
 * callback prunes servers that did not answer and then merges the weights list. Each change goes
 * through SortServerList, which runs at most one sort coroutine at a time and queues a repeat that
 * Update picks up. Per-server rule queries run one at a time, and their completion advances the
 * browser window's crawl.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pathfinding.Util;
using Steamworks;
using UnityEngine;

public class ServerManager : Singleton<ServerManager>
{
    /// <summary>
    /// Holds the live Steam list request, or Invalid when none is running; the cancel and complete
    /// paths check it before releasing.
    /// </summary>
    private HServerListRequest _currentListRequest = HServerListRequest.Invalid;
    /// <summary>
    /// Handle of the running rules query, or Invalid once it is cancelled.
    /// </summary>
    private HServerQuery _currentServerRequest = HServerQuery.Invalid;
    /// <summary>
    /// The last sort settings requested; every resort caused by new data reuses them, so the user's
    /// choice sticks across refreshes.
    /// </summary>
    private ServerSortState _currentSortState = ServerSortState.Ascending;
    private ServerSortType _currentSortType = ServerSortType.Ping;
    /// <summary>
    /// Filter passed with every list request; built once in Start.
    /// </summary>
    private MatchMakingKeyValuePair_t[] _matchMakingKeyValuePairTs;
    private ISteamMatchmakingServerListResponse _refreshResponseObject;
    private ISteamMatchmakingRulesResponse _rulesResponse;

    /// <summary>
    /// Replaced by a new list on each sort, so a list reference taken earlier does not see later
    /// reorders.
    /// </summary>
    private List<IServerListEntry> _serverInfo;


    private List<string> _officialServerList;
    private List<string> _featuredServerList;
    private List<string> _serverBlacklist;

    /// <summary>
    /// Server whose rules are being fetched; non-null acts as a lock that stops a second rules
    /// query from starting.
    /// </summary>
    private IServerListEntry _currentRuleRefreshingServer;
    private Coroutine _sortCoroutine;
    /// <summary>
    /// Set when a sort is asked for while one is still running; Update picks it up.
    /// </summary>
    private bool _sortQueued = false;
    
    private void Start()
    {
        _matchMakingKeyValuePairTs = new[]
        {
            new MatchMakingKeyValuePair_t
            {
                m_szKey = "gamedir",
                m_szValue = "hurtworld"
            }
        };

        _serverInfo = new List<IServerListEntry>();
        _officialServerList = new List<string>();
        _featuredServerList = new List<string>();
        _serverBlacklist = new List<string>();

        // One response object is reused for all rules queries, so the rule callbacks write to
        // whichever entry _currentRuleRefreshingServer holds at the time.
        _rulesResponse = new ISteamMatchmakingRulesResponse(OnRulesResponded, OnRulesFailedToRespond, OnRulesRefreshComplete);

        // The blacklist coroutine loops for the component's lifetime, so it is started here once
        // rather than on each refresh.
        StartCoroutine(UpdateServerBlacklist());
    }

    /// <summary>
    ///     Called when the UI is displayed to refresh the server list.
    /// </summary>
    public void RefreshAllServersAsync()
    {
        // A new response object is built for each refresh and kept in a field so it stays
        // referenced while Steam calls back into it.
        _refreshResponseObject = new ISteamMatchmakingServerListResponse(OnServerResponded, OnServerFailedToRespond, OnRefreshAllServersComplete);

        // Clears every entry's flag so OnRefreshAllServersComplete can drop servers that do not
        // answer this round.
        for (var i = 0; i < _serverInfo.Count; i++)
        {
            _serverInfo[i].Updated = false;
        }

        _currentListRequest = SteamMatchmakingServers.RequestInternetServerList(new AppId_t(393420u), _matchMakingKeyValuePairTs, (uint)_matchMakingKeyValuePairTs.Length, _refreshResponseObject);

        StartCoroutine(UpdateOfficialServerList());
        StartCoroutine(UpdateFeaturedServerList());
    }

    /// <summary>
    ///     Called for each response of the server list request.
    /// </summary>
    /// <param name="hRequest"></param>
    /// <param name="iServer"></param>
    private void OnServerResponded(HServerListRequest hRequest, int iServer)
    {
        var details = SteamMatchmakingServers.GetServerDetails(hRequest, iServer);

        // Skips blacklisted addresses and servers reporting more than 100 slots or more players
        // than slots, e.g. 120/100 or 30/200 are both dropped.
        if (IsBlacklisted(details.m_NetAdr.GetConnectionAddressString()) || details.m_nMaxPlayers > 100 || details.m_nPlayers > details.m_nMaxPlayers)
        {
            return;
        }
        
        // Entries are matched by Steam ID, so a server that answers again updates in place instead
        // of being duplicated.
        var existing = _serverInfo.Find(info => info.GetSteamID() == details.m_steamID);

        if (existing != null)
        {
            existing.UpdateInfo(details);
            existing.Updated = true;
        }
        else
        {
            _serverInfo.Add(new GameServerInfo(details));
        }

        // Resorting and redrawing after each single response lets the list fill in as results
        // arrive; SortServerList merges bursts of calls.
        SortServerList(_currentSortType, _currentSortState);
        Singleton<ServerBrowserWindow>.Instance.RefreshUI();
    }

    /// <summary>
    ///     Called for each failed response, not currently used.
    /// </summary>
    /// <param name="hRequest"></param>
    /// <param name="iServer"></param>
    private void OnServerFailedToRespond(HServerListRequest hRequest, int iServer) {}

    /// <summary>
    ///     Called once all servers finish being queried.
    /// </summary>
    /// <param name="hRequest"></param>
    /// <param name="response"></param>
    private void OnRefreshAllServersComplete(HServerListRequest hRequest, EMatchMakingServerResponse response)
    {
        // Releases the Steam request handle when the query ends; the guard avoids releasing one
        // that CancelServerRefresh already freed.
        if (_currentListRequest != HServerListRequest.Invalid)
        {
            SteamMatchmakingServers.ReleaseRequest(_currentListRequest);
            _currentListRequest = HServerListRequest.Invalid;
        }

        // Walks backwards so RemoveAt does not shift entries that have yet to be checked.
        for (var i = _serverInfo.Count - 1; i >= 0; i--)
        {
            if (!_serverInfo[i].Updated)
            {
                _serverInfo.RemoveAt(i);
            }
        }

        SortServerList(_currentSortType, _currentSortState);
        Singleton<ServerBrowserWindow>.Instance.OnServerRefreshCompleted();

        // Weights are merged only after pruning, so offline entries they add are not removed by
        // the Updated check.
        StartCoroutine(UpdateServerWeightsList());
    }

    /// <summary>
    ///     Coroutine responsible for fetching the featured server list for the current webapi url.
    /// </summary>
    private IEnumerator UpdateFeaturedServerList()
    {
        var req = new MasterServerInterface.ReqGetFeaturedServers();
        yield return StartCoroutine(MasterServerInterface.GetFeaturedServers(req));

        if (!req.Success)
        {
            Debug.LogError("Failed to fetch official server list!");
            yield break;
        }

        _featuredServerList.Clear();

        // The body is split into CRLF lines, and only the first space-separated token of each line
        // is kept, e.g. "alpha beta" adds "alpha".
        var addresses = req.FeaturedServers.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

        for (var j = 0; j < addresses.Length; j++)
        {
            var split = addresses[j].Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);

            if (split.Length > 0)
            {
                _featuredServerList.Add(split[0]);
            }
        }
    }

    /// <summary>
    ///     Coroutine responsible for fetching the server weights list for the current webapi url.
    /// </summary>
    private IEnumerator UpdateServerWeightsList()
    {
        var req = new MasterServerInterface.ReqGetServerWeights();
        yield return StartCoroutine(MasterServerInterface.GetServerWeights(req));

        if (!req.Success)
        {
            Debug.LogError("Failed to fetch official server list!");
            yield break;
        }
        
        // Each line is tab-separated; only lines with at least three fields are used, with field 0
        // as the address and field 2 passed to the offline entry.
        var addresses = req.ServerWeights.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

        var counter = 0;

        for (var j = 0; j < addresses.Length; j++)
        {
            var split = addresses[j].Split(new[] {"\t"}, StringSplitOptions.None);
            
            if (split.Length > 2)
            {
                try
                {
                    var serverIP = split[0].Trim();
                    IServerListEntry entry = null;
                    // Compares by connection address string, not Steam ID; if several entries
                    // match, the last one found is kept.
                    foreach (var serverListEntry in _serverInfo)
                    {
                        if (serverListEntry.GetConnectionAddressString() == serverIP)
                        {
                            entry = serverListEntry;
                        }
                    }

                    // Listed servers that did not show up in the Steam query are added as offline
                    // entries so they still appear in the browser.
                    if (entry == null)
                    {

                        entry = new GameServerInfoOffline(new ServerFavoriteManager.ServerInfoCache(split[2].Trim(), serverIP));
                        _serverInfo.Add(entry);
                    }
                    counter++;
                }
                catch (Exception e)
                {
                    Debug.LogError($"Failed to parse server weight {split[0]} with weight {split[1]}");
                    // Rethrowing ends the coroutine, so a bad line also skips the final sort
                    // below.
                    throw;
                }
            }
        }
        
        // Passes refresh true so the window redraws with the offline entries added.
        SortServerList(_currentSortType, _currentSortState, true);
    }
    
    /// <summary>
    ///     Coroutine responsible for fetching the official server list for the current webapi url.
    /// </summary>
    private IEnumerator UpdateOfficialServerList()
    {
        var req = new MasterServerInterface.ReqGetOfficialServers();
        yield return StartCoroutine(MasterServerInterface.GetOfficialServerList(req));

        if (!req.Success)
        {
            Debug.LogError("Failed to fetch official server list!");
            yield break;
        }

        // The list is cleared only after a successful fetch, so a failed request keeps the
        // previous entries.
        _officialServerList.Clear();

        var addresses = req.ServerList.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

        for (var j = 0; j < addresses.Length; j++)
        {
            var split = addresses[j].Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);

            if (split.Length > 0)
            {
                _officialServerList.Add(split[0]);
            }
        }
    }

    /// <summary>
    ///     Coroutine responsible for periodically fetching the server blacklist for the current webapi url.
    /// </summary>
    private IEnumerator UpdateServerBlacklist()
    {
        // One WaitForSeconds instance is reused for every 300-second wait between fetches.
        var waiter = new WaitForSeconds(300);

        while (true)
        {
            var req = new MasterServerInterface.ReqGetBlacklistedServers();
            yield return StartCoroutine(MasterServerInterface.GetServerBlacklist(req));

            // On failure the old blacklist stays in force and the fetch is retried after the next
            // wait.
            if (!req.Success)
            {
                Debug.LogError("Failed to fetch server blacklist!");
                yield return waiter;
                continue;
            }

            _serverBlacklist.Clear();

            var addresses = req.Blacklist.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

            for (var j = 0; j < addresses.Length; j++)
            {
                var split = addresses[j].Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);

                if (split.Length > 0)
                {
                    _serverBlacklist.Add(split[0]);
                }
            }

            yield return waiter;
        }
    }

    /// <summary>
    ///     Called by the UI when we want to cancel the server refresh.
    /// </summary>
    public void CancelServerRefresh()
    {
        if (_currentListRequest != HServerListRequest.Invalid)
        {
            // The query is cancelled before its handle is released, and the field is reset so
            // OnRefreshAllServersComplete skips the release.
            SteamMatchmakingServers.CancelQuery(_currentListRequest);
            SteamMatchmakingServers.ReleaseRequest(_currentListRequest);
            _currentListRequest = HServerListRequest.Invalid;
        }

        CancelRulesRequest();
    }

    /// <summary>
    ///     Called to cancel a rules request, if it's running.
    /// </summary>
    public void CancelRulesRequest()
    {
        if (_currentServerRequest != HServerQuery.Invalid)
        {
            SteamMatchmakingServers.CancelServerQuery(_currentServerRequest);
            _currentServerRequest = HServerQuery.Invalid;
        }

        // Clearing this always happens, even with no query running, so RefreshServerRules will
        // accept a new server afterwards.
        _currentRuleRefreshingServer = null;
    }

    public List<IServerListEntry> GetServerList()
    {
        return _serverInfo;
    }

    public void Update()
    {
        // SortServerList leaves the flag set while a sort coroutine is still alive, so this
        // retries each frame until the running sort has finished; the queued sort runs with
        // refresh false.
        if (_sortQueued)
        {
            SortServerList(_currentSortType, _currentSortState, false);
        }
    }

    /// <summary>
    /// Stores the settings first, so a queued sort started later by Update uses the most recent
    /// type and direction.
    /// </summary>
    public void SortServerList(ServerSortType type, ServerSortState state, bool refresh = false)
    {
        _currentSortState = state;
        _currentSortType = type;

        if (_sortCoroutine != null)
        {
            _sortQueued = true;
            return;
        }
        
        _sortCoroutine = StartCoroutine(SortServerListAsync(type, state, refresh));
    }

    /// <summary>
    /// The whole ordering is built and applied in the first step; yielding one frame before
    /// clearing _sortCoroutine makes every sort request made in that frame collapse into one queued
    /// sort.
    /// </summary>
    public IEnumerator SortServerListAsync(ServerSortType type, ServerSortState state, bool refresh)
    {
        _sortQueued = false;
        
        // OrderBy on !Featured puts entries flagged Featured first, since false orders before
        // true.
        var sort = _serverInfo.OrderBy(x => !x.Featured);
            
        // Next, addresses on the official or featured lists rank above the rest, scoring 1 against
        // 0 with descending order.
        sort = sort.ThenByDescending(entry =>
        {
            if (IsOfficial(entry.GetConnectionAddressString()) || IsFeatured(entry.GetConnectionAddressString()))
            {
                return 1;
            }
            
            return 0;
        });
        
        // The user's chosen column applies only within these groups, so a featured server stays on
        // top even when another sorts earlier by ping.
        switch (type)
        {
            case ServerSortType.Name:
                switch (state)
                {
                    case ServerSortState.Ascending:
                        sort = sort.ThenBy(x => x.GetServerName());
                        break;
                    case ServerSortState.Descending:
                        sort = sort.ThenByDescending(x => x.GetServerName());
                        break;
                }

                break;
            case ServerSortType.Players:
                switch (state)
                {
                    case ServerSortState.Ascending:
                        sort = sort.ThenBy(x => x.GetPlayers());
                        break;
                    case ServerSortState.Descending:
                        sort = sort.ThenByDescending(x => x.GetPlayers());
                        break;
                        
                }

                break;
            case ServerSortType.Map:
                switch (state)
                {
                    case ServerSortState.Ascending:
                        sort = sort.ThenBy(x => x.GetMap());
                        break;
                    case ServerSortState.Descending:
                        sort = sort.ThenByDescending(x => x.GetMap());
                        break;
                }

                break;
            case ServerSortType.Ping:
            {
                switch (state)
                {
                    case ServerSortState.Ascending:
                        sort = sort.ThenBy(x => x.GetPing());
                        break;
                    case ServerSortState.Descending:
                        sort = sort.ThenByDescending(x => x.GetPing());
                        break;
                }

                break;
            
            }
        }

        // Steam ID breaks remaining ties so equal rows keep a fixed relative order between sorts.
        sort = sort.ThenBy(x => x.GetSteamID());
        sort = sort.ThenByDescending(x => x.Featured);

        // ToList runs the LINQ query here and swaps in a new list instead of reordering the old
        // one.
        _serverInfo = sort.ToList();
        
        if (refresh)
        {
            Singleton<ServerBrowserWindow>.Instance.RefreshUI();
        }

        yield return null;
        _sortCoroutine = null;
    }
    
    /// <summary>
    ///     Returns true if this server is on the official server list.
    /// </summary>
    /// <param name="ip"></param>
    /// <returns></returns>
    public bool IsOfficial(string ip)
    {
        // Matches by substring, so a listed entry counts if it appears anywhere in the address
        // string passed in.
        for (var i = 0; i < _officialServerList.Count; i++)
        {
            if (ip.Contains(_officialServerList[i]))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    ///     Starts rule refresh for info.
    /// </summary>
    /// <param name="info"></param>
    public void RefreshServerRules(IServerListEntry info)
    {
        // Only one rules query runs at a time; calls made while one is running are ignored, not
        // queued.
        if (_currentRuleRefreshingServer != null)
        {
            return;
        }
            
        _currentRuleRefreshingServer = info;

        var netInfo = info.GetNetworkInfo();

        // Without network info there is nothing to query, so the lock is released at once.
        if (!netInfo.HasValue)
        {
            _currentRuleRefreshingServer = null;
            return;
        }
        
        // Rules are queried on the server's query port, and results arrive through the shared
        // _rulesResponse callbacks.
        _currentServerRequest = SteamMatchmakingServers.ServerRules(netInfo.Value.GetIP(), netInfo.Value.GetQueryPort(), _rulesResponse);
    }

    /// <summary>
    ///     Called for every rule that comes back. Should assemble the needed information automagically.
    /// </summary>
    private void OnRulesResponded(string pchRule, string pchValue)
    {
        // Only the three rule keys below are read; any other key is ignored.
        switch (pchRule)
        {
            case "lastwipe":
            {
                int num;

                // A value that does not parse as an integer is stored as -1.
                if (!int.TryParse(pchValue, out num))
                {
                    num = -1;
                }

                _currentRuleRefreshingServer.LastWipe = num;
            } break;
            
            case "nextwipe":
            {
                int num;

                if (!int.TryParse(pchValue, out num))
                {
                    num = -1;
                }

                _currentRuleRefreshingServer.NextWipe = num;
            } break;
            
            case "rpmc":
            {
                int num;

                if (!int.TryParse(pchValue, out num))
                {
                    num = -1;
                }

                _currentRuleRefreshingServer.ReportedPlayers = num;
            } break;
        }
    }

    /// <summary>
    ///     Called when the query fails and nothing else comes back.
    /// </summary>
    private void OnRulesFailedToRespond()
    {
        // Failure and completion both release the lock and tell the browser window to move its
        // crawl on, so one silent server does not stop it.
        _currentRuleRefreshingServer = null;
        Singleton<ServerBrowserWindow>.Instance.CrawlMoveNext();
    }

    /// <summary>
    ///     Called when the rule request completes.
    /// </summary>
    private void OnRulesRefreshComplete()
    {
        _currentRuleRefreshingServer = null;
        Singleton<ServerBrowserWindow>.Instance.CrawlMoveNext();
    }

    /// <summary>
    ///     Returns true if this server is blacklisted.
    /// </summary>
    /// <param name="ip"></param>
    /// <returns></returns>
    public bool IsBlacklisted(string ip)
    {
        // Like IsOfficial, a blacklist entry matches if it occurs anywhere in the address string.
        for (var i = 0; i < _serverBlacklist.Count; i++)
        {
            if (ip.Contains(_serverBlacklist[i]))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    ///     Returns true if this server is flagged as featured.
    /// </summary>
    /// <param name="ip"></param>
    /// <returns></returns>
    public bool IsFeatured(string ip)
    {
        for (var i = 0; i < _featuredServerList.Count; i++)
        {
            if (ip.Contains(_featuredServerList[i]))
            {
                return true;
            }
        }

        return false;
    }
}
