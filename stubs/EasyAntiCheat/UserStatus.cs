// Stand-in for EasyAntiCheat.Server (anti-cheat service, absent here): the user status value the session records; no check is run.
namespace EasyAntiCheat.Server
{
    public enum UserStatus
    {
        UserAuthenticated,
        UserBanned,
        UserDisconnected
    }
}
