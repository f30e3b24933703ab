// Stand-in for the game's master server (web API and update files, absent here): serves /update/<file> from a folder and keeps game records in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;

namespace MasterServer
{
    /// <summary>
    /// Serves one request at a time on 127.0.0.1. Handle picks the reply: byte arrays are sent raw,
    /// strings as UTF-8 text and other objects as JSON. Any exception in Handle, such as a missing
    /// or malformed query value, becomes status 400 with the message as body. Games exist only in
    /// the static dictionary, keyed by GameId, which is hidden from JSON, while clients look games
    /// up by PublicGameId. Create, update and heartbeat refresh Updated, and ListGames filters on
    /// it by age. Unparseable ids become Guid.Empty, so they match no record.
    /// </summary>
    public static class Program
    {
        private static readonly Dictionary<Guid, GameRecord> Games = new Dictionary<Guid, GameRecord>();
        private static string _files;

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8085;
            _files = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "MasterServerFiles");
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("Master server listening on 127.0.0.1:" + port + ", files from " + _files);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                int status = 200;
                object answer;
                try
                {
                    answer = Handle(context.Request, ref status);
                }
                catch (Exception e)
                {
                    status = 400;
                    answer = e.Message;
                }
                byte[] body = answer as byte[] ?? Encoding.UTF8.GetBytes(answer as string ?? JsonSerializer.Serialize(answer));
                try
                {
                    context.Response.StatusCode = status;
                    context.Response.ContentLength64 = body.Length;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
                catch (Exception)
                {
                }
            }
        }

        private static object Handle(HttpListenerRequest request, ref int status)
        {
            string path = request.Url.AbsolutePath.TrimEnd('/');
            Func<string, string> query = key => request.QueryString[key];
            if (path.StartsWith("/update/"))
            {
                string file = Path.Combine(_files, Path.GetFileName(path));
                if (File.Exists(file))
                {
                    return File.ReadAllBytes(file);
                }
                status = 404;
                return "No such file";
            }
            GameRecord game;
            switch (path)
            {
                case "/api/Game/Create":
                    game = new GameRecord { GameId = Guid.NewGuid(), PublicGameId = Guid.NewGuid(), Address = request.RemoteEndPoint.Address.ToString(), Updated = DateTime.UtcNow };
                    Games[game.GameId] = game;
                    return new { Success = true, Message = (string)null, game.GameId };
                case "/api/Game/UpdateServer":
                    if (!Games.TryGetValue(ParseGuid(query("gameId")), out game))
                    {
                        return Fail();
                    }
                    game.GameName = query("gameName");
                    game.Port = int.Parse(query("port"));
                    game.Map = query("map");
                    game.MaxPlayers = int.Parse(query("maxPlayers"));
                    game.Mode = int.Parse(query("mode"));
                    game.Tag = int.Parse(query("tag"));
                    game.HasPassword = bool.Parse(query("hasPassword"));
                    game.Version = int.Parse(query("version"));
                    game.Updated = DateTime.UtcNow;
                    return new { Success = true, Message = (string)null };
                case "/api/Game/Heartbeat":
                    if (!Games.TryGetValue(ParseGuid(query("gameId")), out game))
                    {
                        return Fail();
                    }
                    game.PlayerCount = int.Parse(query("playerCount"));
                    game.Updated = DateTime.UtcNow;
                    return new { Success = true, Message = (string)null };
                case "/api/Game/Close":
                    Games.Remove(ParseGuid(query("gameId")));
                    return new { Success = true };
                case "/api/Game/JoinPlayer":
                    if (!Games.TryGetValue(ParseGuid(query("gameId")), out game))
                    {
                        return new { Success = false, Message = "Unknown game", Flags = 0 };
                    }
                    game.Players.Add(ParseGuid(query("playerId")));
                    return new { Success = true, Message = (string)null, Flags = 0 };
                case "/api/Game/DisconnectPlayer":
                    if (Games.TryGetValue(ParseGuid(query("gameId")), out game))
                    {
                        game.Players.Remove(ParseGuid(query("playerId")));
                    }
                    return new { Success = true };
                case "/api/Client/ListGames":
                    DateTime since = DateTime.UtcNow.AddSeconds(-int.Parse(query("secondsSinceUpdate")));
                    return new { Games = Games.Values.Where(g => g.Updated >= since).ToList() };
                case "/api/Client/RefreshGame":
                    game = Games.Values.FirstOrDefault(g => g.PublicGameId == ParseGuid(query("publicGameId")));
                    if (game == null)
                    {
                        status = 404;
                        return "Unknown game";
                    }
                    return game;
            }
            status = 404;
            return "No such endpoint";
        }

        private static Guid ParseGuid(string value)
        {
            Guid id;
            return Guid.TryParse(value, out id) ? id : Guid.Empty;
        }

        private static object Fail()
        {
            return new { Success = false, Message = "Unknown game" };
        }
    }

    public class GameRecord
    {
        [System.Text.Json.Serialization.JsonIgnore]
        public Guid GameId { get; set; }
        public Guid PublicGameId { get; set; }
        public string GameName { get; set; }
        public string Address { get; set; }
        public int Port { get; set; }
        public string Map { get; set; }
        public int MaxPlayers { get; set; }
        public int PlayerCount { get; set; }
        public int Mode { get; set; }
        public int Tag { get; set; }
        public bool HasPassword { get; set; }
        public int Version { get; set; }
        public DateTime Updated { get; set; }
        public HashSet<Guid> Players { get; } = new HashSet<Guid>();
    }
}
