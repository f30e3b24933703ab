/*
 * Result containers for master server calls: the creation, heartbeat and join results carry
 * Success and Message, creation also carries the new game's Guid, and join also carries Flags.
 */
using System.Collections.Generic;

public class MasterServerDataModel
{
    public class GameRecord
    {
    }

    public class ServerListInfo
    {
        public List<GameRecord> Games;
    }

    public class CreateGameResult
    {
        public bool Success;
        public string Message;
        public System.Guid GameId;
    }

    public class HeartBeatResult
    {
        public bool Success;
        public string Message;
    }

    public class PlayerJoinGameResult
    {
        public bool Success;
        public string Message;
        public int Flags;
    }
}
