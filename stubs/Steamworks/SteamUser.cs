// Stand-in for Steamworks.NET SteamUser/SteamFriends (Steam sign-in, absent here): the local Steam id is the environment variable STEAM_ID, the name STEAM_NAME;
// an auth session ticket is that id's 8 bytes, which SteamGameServer.BeginAuthSession takes for that id only (Steam's signed tickets can't be had here).
using System;

namespace Steamworks
{
    public static class SteamUser
    {
        public const ulong DefaultSteamId = 76561197960265729UL;

        public static CSteamID GetSteamID()
        {
            ulong id;
            string value = Environment.GetEnvironmentVariable("STEAM_ID");
            return new CSteamID(ulong.TryParse(value, out id) ? id : DefaultSteamId);
        }

        public static HAuthTicket GetAuthSessionTicket(byte[] pTicket, int cbMaxTicket, out uint pcbTicket)
        {
            byte[] ticket = BitConverter.GetBytes(GetSteamID().m_SteamID);
            Array.Copy(ticket, pTicket, ticket.Length);
            pcbTicket = (uint)ticket.Length;
            return new HAuthTicket(1);
        }
    }

    public static class SteamFriends
    {
        public static string GetPersonaName()
        {
            string name = Environment.GetEnvironmentVariable("STEAM_NAME");
            return string.IsNullOrEmpty(name) ? "Player" : name;
        }
    }
}
