// Stand-in for Steamworks.NET SteamUser/SteamFriends (Steam sign-in, absent here): the local Steam id is the environment variable STEAM_ID, the name STEAM_NAME.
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
