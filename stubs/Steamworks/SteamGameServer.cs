// Stand-in for Steamworks.NET GameServer/SteamGameServer (the game server's Steam listing and auth sessions, absent here; a ticket is checked as SteamUser makes it): what the server sets is advertised in a file of the registry SteamServers/ beside the executable, which SteamMatchmakingServers reads.
using System;
using System.Collections.Generic;
using System.IO;

namespace Steamworks
{
    public enum EServerMode
    {
        eServerModeInvalid = 0,
        eServerModeNoAuthentication = 1,
        eServerModeAuthentication = 2,
        eServerModeAuthenticationAndSecure = 3,
    }

    public static class GameServer
    {
        internal static ushort GamePort;
        internal static ushort QueryPort;

        /// <summary>
        /// Always true here, after storing the ports and writing the registry file; the real Init
        /// starts Steam's game server API and returns false when that fails.
        /// </summary>
        public static bool Init(uint unIP, ushort usGamePort, ushort usQueryPort, EServerMode eServerMode, string pchVersionString)
        {
            GamePort = usGamePort;
            QueryPort = usQueryPort;
            SteamGameServer.Write();
            return true;
        }

        public static void RunCallbacks()
        {
            SteamAPI.RunCallbacks();
        }

        public static void Shutdown()
        {
            SteamGameServer.Advertised = false;
            SteamGameServer.Write();
            SteamGameServer.Users.Clear();
            GamePort = 0;
        }
    }

    public static class SteamGameServer
    {
        internal static readonly string Registry = Path.Combine(AppContext.BaseDirectory, "SteamServers");
        internal static bool Advertised;
        private static string _name = string.Empty;
        private static string _map = string.Empty;
        private static int _maxPlayers;
        internal static readonly Dictionary<CSteamID, string> Users = new Dictionary<CSteamID, string>();

        public static void SetServerName(string pszServerName) { _name = pszServerName; Write(); }

        public static void SetMapName(string pszMapName) { _map = pszMapName; Write(); }

        public static void SetMaxPlayerCount(int cPlayersMax) { _maxPlayers = cPlayersMax; Write(); }

        public static void SetAdvertiseServerActive(bool bActive) { Advertised = bActive; Write(); }

        public static bool BUpdateUserData(CSteamID steamIDUser, string pchPlayerName, uint uScore)
        {
            Users[steamIDUser] = pchPlayerName;
            Write();
            return true;
        }

        public static EBeginAuthSessionResult BeginAuthSession(byte[] pAuthTicket, int cbAuthTicket, CSteamID steamID)
        {
            if (cbAuthTicket != 8 || BitConverter.ToUInt64(pAuthTicket, 0) != steamID.m_SteamID)
            {
                return EBeginAuthSessionResult.k_EBeginAuthSessionResultInvalidTicket;
            }
            // Raised at once inside this call, where real Steam delivers the response later
            // through callbacks.
            Callback<ValidateAuthTicketResponse_t>.Raise(new ValidateAuthTicketResponse_t
            {
                m_SteamID = steamID,
                m_eAuthSessionResponse = EAuthSessionResponse.k_EAuthSessionResponseOK
            });
            return EBeginAuthSessionResult.k_EBeginAuthSessionResultOK;
        }

        /// <summary>
        /// Empty here; the real call ends the auth session Steam holds for that user.
        /// </summary>
        public static void EndAuthSession(CSteamID steamID)
        {
        }

        public static void SendUserDisconnect(CSteamID steamIDUser)
        {
            Users.Remove(steamIDUser);
            Write();
        }

        // One file a server, named by its game port: "key value" lines.
        internal static void Write()
        {
            if (GameServer.GamePort == 0)
            {
                return;
            }
            Directory.CreateDirectory(Registry);
            string file = Path.Combine(Registry, GameServer.GamePort + ".txt");
            if (!Advertised)
            {
                File.Delete(file);
                return;
            }
            string text = "name " + _name + "\nmap " + _map + "\nport " + GameServer.GamePort + "\nqueryport " + GameServer.QueryPort
                + "\nplayers " + Users.Count + "\nmaxplayers " + _maxPlayers + "\n";
            File.WriteAllText(file + ".new", text);
            File.Move(file + ".new", file, true);
        }
    }
}
