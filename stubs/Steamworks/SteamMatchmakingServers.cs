// Stand-in for Steamworks.NET server browser (SteamMatchmakingServers and its response objects; Steam SDK wrapper, absent here): the internet list is the game servers that SteamGameServer advertises on this machine (its registry, while their port listens); no server answers rule queries.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;

namespace Steamworks
{
    public struct HServerListRequest : IEquatable<HServerListRequest>
    {
        public static readonly HServerListRequest Invalid = new HServerListRequest(IntPtr.Zero);
        public IntPtr m_HServerListRequest;

        public HServerListRequest(IntPtr value)
        {
            m_HServerListRequest = value;
        }

        public bool Equals(HServerListRequest other) { return m_HServerListRequest == other.m_HServerListRequest; }
        public override bool Equals(object obj) { return obj is HServerListRequest other && Equals(other); }
        public override int GetHashCode() { return m_HServerListRequest.GetHashCode(); }
        public static bool operator ==(HServerListRequest a, HServerListRequest b) { return a.Equals(b); }
        public static bool operator !=(HServerListRequest a, HServerListRequest b) { return !a.Equals(b); }
    }

    public struct HServerQuery : IEquatable<HServerQuery>
    {
        public static readonly HServerQuery Invalid = new HServerQuery(-1);
        public int m_HServerQuery;

        public HServerQuery(int value)
        {
            m_HServerQuery = value;
        }

        public bool Equals(HServerQuery other) { return m_HServerQuery == other.m_HServerQuery; }
        public override bool Equals(object obj) { return obj is HServerQuery other && Equals(other); }
        public override int GetHashCode() { return m_HServerQuery; }
        public static bool operator ==(HServerQuery a, HServerQuery b) { return a.Equals(b); }
        public static bool operator !=(HServerQuery a, HServerQuery b) { return !a.Equals(b); }
    }

    public struct MatchMakingKeyValuePair_t
    {
        public string m_szKey;
        public string m_szValue;
    }

    public enum EMatchMakingServerResponse
    {
        eServerResponded = 0,
        eServerFailedToRespond = 1,
        eNoServersListedOnMasterServer = 2,
    }

    public struct servernetadr_t
    {
        private ushort m_usConnectionPort;
        private ushort m_usQueryPort;
        private uint m_unIP;

        public void Init(uint ip, ushort usQueryPort, ushort usConnectionPort)
        {
            m_unIP = ip;
            m_usQueryPort = usQueryPort;
            m_usConnectionPort = usConnectionPort;
        }

        public uint GetIP() { return m_unIP; }
        public ushort GetQueryPort() { return m_usQueryPort; }
        public ushort GetConnectionPort() { return m_usConnectionPort; }

        public string GetConnectionAddressString()
        {
            return ToAddress(m_unIP) + ":" + m_usConnectionPort;
        }

        public string GetQueryAddressString()
        {
            return ToAddress(m_unIP) + ":" + m_usQueryPort;
        }

        private static string ToAddress(uint ip)
        {
            return string.Format("{0}.{1}.{2}.{3}", (ip >> 24) & 0xff, (ip >> 16) & 0xff, (ip >> 8) & 0xff, ip & 0xff);
        }
    }

    public class gameserveritem_t
    {
        public servernetadr_t m_NetAdr;
        public int m_nPing;
        public bool m_bHadSuccessfulResponse;
        public bool m_bDoNotRefresh;
        public int m_nPlayers;
        public int m_nMaxPlayers;
        public int m_nBotPlayers;
        public bool m_bPassword;
        public bool m_bSecure;
        public uint m_ulTimeLastPlayed;
        public int m_nServerVersion;
        public CSteamID m_steamID;
        private string m_szServerName = string.Empty;
        private string m_szMap = string.Empty;
        private string m_szGameTags = string.Empty;

        public string GetServerName() { return m_szServerName; }
        public void SetServerName(string name) { m_szServerName = name; }
        public string GetMap() { return m_szMap; }
        public void SetMap(string map) { m_szMap = map; }
        public string GetGameTags() { return m_szGameTags; }
        public void SetGameTags(string tags) { m_szGameTags = tags; }
    }

    public class ISteamMatchmakingServerListResponse
    {
        public delegate void ServerResponded(HServerListRequest hRequest, int iServer);
        public delegate void ServerFailedToRespond(HServerListRequest hRequest, int iServer);
        public delegate void RefreshComplete(HServerListRequest hRequest, EMatchMakingServerResponse response);

        internal readonly ServerResponded OnServerResponded;
        internal readonly ServerFailedToRespond OnServerFailedToRespond;
        internal readonly RefreshComplete OnRefreshComplete;

        public ISteamMatchmakingServerListResponse(ServerResponded onServerResponded, ServerFailedToRespond onServerFailedToRespond, RefreshComplete onRefreshComplete)
        {
            OnServerResponded = onServerResponded;
            OnServerFailedToRespond = onServerFailedToRespond;
            OnRefreshComplete = onRefreshComplete;
        }
    }

    public class ISteamMatchmakingRulesResponse
    {
        public delegate void RulesResponded(string pchRule, string pchValue);
        public delegate void RulesFailedToRespond();
        public delegate void RulesRefreshComplete();

        internal readonly RulesResponded OnRulesResponded;
        internal readonly RulesFailedToRespond OnRulesFailedToRespond;
        internal readonly RulesRefreshComplete OnRulesRefreshComplete;

        public ISteamMatchmakingRulesResponse(RulesResponded onRulesResponded, RulesFailedToRespond onRulesFailedToRespond, RulesRefreshComplete onRulesRefreshComplete)
        {
            OnRulesResponded = onRulesResponded;
            OnRulesFailedToRespond = onRulesFailedToRespond;
            OnRulesRefreshComplete = onRulesRefreshComplete;
        }
    }

    public static class SteamMatchmakingServers
    {
        private static int _nextHandle = 1;

        private static readonly Dictionary<HServerListRequest, List<gameserveritem_t>> Lists = new Dictionary<HServerListRequest, List<gameserveritem_t>>();

        /// <summary>
        /// The app id, filters and filter count are ignored here, unlike Steam, which asks its
        /// master server for servers of that app that match the filters; every server read from the
        /// registry is reported as responding, and then the refresh completes.
        /// </summary>
        public static HServerListRequest RequestInternetServerList(AppId_t iApp, MatchMakingKeyValuePair_t[] ppchFilters, uint nFilters, ISteamMatchmakingServerListResponse pRequestServersResponse)
        {
            var request = new HServerListRequest(new IntPtr(_nextHandle++));
            List<gameserveritem_t> servers = ReadRegistry();
            Lists[request] = servers;
            SteamAPI.Post(() =>
            {
                for (int i = 0; i < servers.Count && Lists.ContainsKey(request); i++)
                {
                    pRequestServersResponse.OnServerResponded(request, i);
                }
                if (Lists.ContainsKey(request))
                {
                    pRequestServersResponse.OnRefreshComplete(request, servers.Count > 0 ? EMatchMakingServerResponse.eServerResponded : EMatchMakingServerResponse.eNoServersListedOnMasterServer);
                }
            });
            return request;
        }

        public static gameserveritem_t GetServerDetails(HServerListRequest hRequest, int iServer)
        {
            List<gameserveritem_t> servers;
            return Lists.TryGetValue(hRequest, out servers) && iServer < servers.Count ? servers[iServer] : null;
        }

        // The registry's servers whose game port is listening on this machine, at 127.0.0.1.
        private static List<gameserveritem_t> ReadRegistry()
        {
            var servers = new List<gameserveritem_t>();
            if (!Directory.Exists(SteamGameServer.Registry))
            {
                return servers;
            }
            var listening = new HashSet<int>(IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpListeners().Select(e => e.Port));
            foreach (string file in Directory.GetFiles(SteamGameServer.Registry, "*.txt"))
            {
                var values = new Dictionary<string, string>();
                try
                {
                    foreach (string line in File.ReadAllLines(file))
                    {
                        int space = line.IndexOf(' ');
                        values[space < 0 ? line : line.Substring(0, space)] = space < 0 ? string.Empty : line.Substring(space + 1);
                    }
                }
                catch (IOException)
                {
                    continue;
                }
                ushort port = ushort.Parse(values["port"]);
                if (!listening.Contains(port))
                {
                    continue;
                }
                var server = new gameserveritem_t
                {
                    m_bHadSuccessfulResponse = true,
                    m_nPlayers = int.Parse(values["players"]),
                    m_nMaxPlayers = int.Parse(values["maxplayers"]),
                    m_steamID = new CSteamID(port)
                };
                server.m_NetAdr.Init(0x7F000001, ushort.Parse(values["queryport"]), port);
                server.SetServerName(values["name"]);
                server.SetMap(values["map"]);
                servers.Add(server);
            }
            return servers;
        }

        public static void ReleaseRequest(HServerListRequest hServerListRequest)
        {
            Lists.Remove(hServerListRequest);
        }

        public static void CancelQuery(HServerListRequest hRequest)
        {
            Lists.Remove(hRequest);
        }

        /// <summary>
        /// No query is sent in this stub and only the failure callback follows, unlike Steam, which
        /// asks the server at that address for its rules and reports each rule.
        /// </summary>
        public static HServerQuery ServerRules(uint unIP, ushort usPort, ISteamMatchmakingRulesResponse pRequestServersResponse)
        {
            var query = new HServerQuery(_nextHandle++);
            SteamAPI.Post(() => pRequestServersResponse.OnRulesFailedToRespond());
            return query;
        }

        /// <summary>
        /// Does nothing here, so the failure callback posted by ServerRules still runs after a
        /// cancel, whereas in Steam a cancelled query gets no more callbacks.
        /// </summary>
        public static void CancelServerQuery(HServerQuery hServerQuery)
        {
        }
    }
}
