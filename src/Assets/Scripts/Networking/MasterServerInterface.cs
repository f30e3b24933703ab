/*
 * Talks to the master server and to an update host from Unity coroutines. Each public IEnumerator
 * takes a request object, builds a URL with the shared UrlBuilder, starts a WWW and yields until
 * it finishes. It then either fills output fields on the request object or calls Fail. Callers run
 * these as coroutines and read Success, Message and the outputs only after the coroutine ends.
 * Network errors and undecodable replies both end in Fail instead of an exception.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;

public class MasterServerInterface {
    /// <summary>
    /// Endpoint names are appended straight onto this base, so it has to end with a slash.
    /// </summary>
    public static string MasterServerURL = "http://master.game.example/api/Game/";
    /// <summary>
    /// Base for the client-side calls, RefreshGame and ListGames.
    /// </summary>
    public static string MasterServerClientURL = "http://master.game.example/api/Client/";
    /// <summary>
    /// One builder is shared by every request. Each URL begins with SetBaseURL, which drops the
    /// previous URL, and is read with ToString before the next request reuses the builder.
    /// </summary>
    private static UrlBuilder _urlBuilder;

    /// <summary>
    /// Creates the builder on first use.
    /// </summary>
    private static UrlBuilder GetUrlBuilder()
    {
        if (_urlBuilder == null)
        {
            _urlBuilder = new UrlBuilder();
        }

        return _urlBuilder;
    }


    /// <summary>
    /// Looks up one game by its public id and stores the decoded GameRecord in data.Game.
    /// </summary>
    public static IEnumerator RefreshGame(ReqObjRefreshGame data)
    {
        WWW www =
            POST(GetUrlBuilder().SetBaseURL(MasterServerClientURL + "RefreshGame")
                .AddQueryParam("publicGameId", data.PublicGameId)
                .ToString());
        // Yielding the WWW suspends the coroutine until the download completes, so error and text
        // are ready below.
        yield return www;

        // A transport error ends the call here, and data.Game stays unset.
        if (www.error != null)
        {
            data.Fail("Failed to refresh server: " + www.error);
            yield break;
        }

        // A decoding exception becomes Fail with the raw reply attached, so the caller can see
        // what came back.
        try
        {
            var result = JsonReader.Deserialize<MasterServerDataModel.GameRecord>(www.text);
            data.Game = result;

        }
        catch (Exception)
        {
            data.Fail("Failed to refresh server, result was rubbish:" + www.text);
        }
    }

    /// <summary>
    /// Asks for games updated within data.SecondsSinceUpdate seconds and copies the Games list from
    /// the decoded reply.
    /// </summary>
    public static IEnumerator ListGames(ReqObjListGames data)
    {
        WWW www =
            POST(GetUrlBuilder().SetBaseURL(MasterServerClientURL + "ListGames")
                .AddQueryParam("secondsSinceUpdate", data.SecondsSinceUpdate)
                .ToString());
        yield return www;

        if (www.error != null)
        {
            data.Fail("Failed to get a list of servers: " + www.error);
            yield break;
        }
        try
        {
            var result = JsonReader.Deserialize<MasterServerDataModel.ServerListInfo>(www.text);
            data.Games = result.Games;
            
        }
        catch (Exception e)
        {
            data.Fail("Failed to get a list of servers, result was rubbish:" + www.text +" "+ e.Message);
        }
    }

    /// <summary>
    /// Registers a new game; no query parameters are sent. data.Result is stored even when the
    /// server returns Success false, and in that case data also fails with the server's message.
    /// </summary>
    public static IEnumerator CreateGame(ReqObjCreateGame data)
    {
        WWW www =
            POST(GetUrlBuilder().SetBaseURL(MasterServerURL + "Create")
            .ToString());

        yield return www;

        if (www.error != null)
        {
            data.Fail("Failed to register with master server message:" + www.error);
            yield break;
        }

        try
        {
            var result = JsonReader.Deserialize<MasterServerDataModel.CreateGameResult>(www.text);
            if (!result.Success)
            {
                data.Fail("Failed to register with master server:" + result.Message);
            }

            data.Result = result;
        }
        catch (Exception)
        {
            data.Fail("Failed to register with master, result was rubbish:" + www.text);
        }
    }

    /// <summary>
    /// Update gameInfo on master
    /// </summary>
    public static IEnumerator UpdateGame(ReqObjUpdateGame data)
    {
        // Strings such as gameName and map go through the escaping overload. Guid?, int and bool
        // values go through the object overload and are written with ToString, for example
        // hasPassword=True.
        WWW www =
            POST(GetUrlBuilder().SetBaseURL(MasterServerURL + "UpdateServer")
            .AddQueryParam("gameId", data.ExistingGameId)
            .AddQueryParam("gameName", data.GameName)
            .AddQueryParam("port", data.Port)
            .AddQueryParam("map", data.Map)
            .AddQueryParam("maxPlayers", data.MaxPlayers)
            .AddQueryParam("mode", data.Mode)
            .AddQueryParam("tag", data.Tag)
            .AddQueryParam("hasPassword", data.HasPassword)
            .AddQueryParam("version", data.Version)
            .ToString());
        yield return www;

        if (www.error != null)
        {
            data.Fail("Failed to update with master server message:" + www.error);
            yield break;
        }

        try
        {
            // The reply is decoded as a CreateGameResult, but only Success and Message are read,
            // and nothing is stored on data.
            var result = JsonReader.Deserialize<MasterServerDataModel.CreateGameResult>(www.text);
            if (!result.Success)
            {
                data.Fail(result.Message);
            }
        }
        catch (Exception)
        {
            data.Fail("Failed to update with master, result was rubbish:" + www.text);
        }
    }

    /// <summary>
    /// Deregisters a game. The reply body is ignored, so only transport errors reach Fail.
    /// </summary>
    public static IEnumerator CloseGame(ReqObjCloseGame data)
    {
        WWW www =
            POST(GetUrlBuilder().SetBaseURL(MasterServerURL + "Close")
            .AddQueryParam("gameId", data.GameId)
            .ToString());

        yield return www;

        if (www.error != null)
        {
            data.Fail("Failed to deregister with master server message:" + www.error);
        }
    }

    /// <summary>
    /// Reports that a player left, building a URL such as base +
    /// "DisconnectPlayer/?playerId=...&amp;gameId=...". As with CloseGame, only transport errors
    /// are reported.
    /// </summary>
    public static IEnumerator DisconnectedPlayer(ReqObjDisconnectedPlayer data)
    {
        WWW www =
            POST(GetUrlBuilder().SetBaseURL(MasterServerURL + "DisconnectPlayer/")
            .AddQueryParam("playerId", data.PlayerId)
            .AddQueryParam("gameId", data.GameId)
            .ToString());

        yield return www;

        if (www.error != null)
        {
            data.Fail("Failed to disconnect player with master server: " + www.error);
        }
    }

    /// <summary>
    /// Reports a game's player count. A successful reply is stored in data.Output; otherwise Output
    /// stays unset and data fails.
    /// </summary>
    public static IEnumerator HeartBeat(ReqObjHeartBeat data)
    {
        WWW www =
            POST(GetUrlBuilder().SetBaseURL(MasterServerURL + "Heartbeat/")
            .AddQueryParam("gameId", data.GameId)
            .AddQueryParam("playerCount", data.PlayerCount)
            .ToString());
        yield return www;

        if (www.error != null)
        {
            data.Fail("Failed to send heartbeat to master server: " + www.error);
            yield break;
        }

        try
        {
            var result = JsonReader.Deserialize<MasterServerDataModel.HeartBeatResult>(www.text);

            if (!result.Success)
            {
                data.Fail("Failed to send heartbeat to master server: " + result.Message);
            }

            else
            {
                data.Output = result;
            }
        }
        catch (Exception e)
        {
            data.Fail("Failed to send heartbeat to master server: " + www.text+ " "+ e.Message);
        }
    }

    /// <summary>
    /// Checks a joining player with the master server by sending the challenge together with the
    /// player's response.
    /// </summary>
    public static IEnumerator JoinPlayer(ReqObjJoinPlayer data)
    {
        WWW www =
            POST(GetUrlBuilder().SetBaseURL(MasterServerURL + "JoinPlayer/")
            .AddQueryParam("playerId", data.PlayerId)
            .AddQueryParam("gameId", data.GameId)
            .AddQueryParam("challenge", data.Challenge)
            .AddQueryParam("response", data.Response)
            .ToString());

        yield return www;

        if (www.error != null)
        {
            data.Fail("Failed to authenticate with master server: " + www.error);
            yield break;
        }

        // A rejected player does not fail the request: Success stays true, ValidPlayer becomes
        // false and InvalidMessage holds the server's reason. Flags above zero mark the player as
        // admin.
        try
        {
            var result = JsonReader.Deserialize<MasterServerDataModel.PlayerJoinGameResult>(www.text);
            data.ValidPlayer = result.Success;
            data.InvalidMessage = result.Message;
            data.IsAdmin = result.Flags > 0;
        }
        catch (Exception e)
        {
            data.Fail("Failed to authenticate with master server: " + www.text + " " + e.Message);
        }
    }

    #region Get updates for client

    /// <summary>
    /// This getter and the ones after it fetch text files from the update host and store the body
    /// unparsed, leaving interpretation to the caller.
    /// </summary>
    public static IEnumerator GetChangelog(ReqGetChangelog data)
    {
        WWW www =
            POST("http://updates.game.example/update/changelog.txt");

        yield return www;

        if (www.error != null)
        {
            data.Fail("Failed to get changelog: " + www.error);
            yield break;
        }

        try
        {
            string result = www.text;
            data.ChangeLog = result;
        }
        catch (Exception e)
        {
            data.Fail("Failed to get changelog: " + www.text + " " + e.Message);
        }
    }

    public static IEnumerator GetFeaturedServers(ReqGetFeaturedServers data)
    {
        WWW www =
            POST("http://updates.game.example/update/featuredservers.txt");

        yield return www;

        if (www.error != null)
        {
            data.Fail("Failed to get featured servers: " + www.error);
            yield break;
        }

        try
        {
            string result = www.text;
            data.FeaturedServers = result;
        }
        catch (Exception e)
        {
            data.Fail("Failed to get featured servers: " + www.text + " " + e.Message);
        }
    }

    /// <summary>
    /// Stores the CSV text unparsed in data.ServerWeights.
    /// </summary>
    public static IEnumerator GetServerWeights(ReqGetServerWeights data)
    {
        WWW www =
            POST("http://updates.game.example/update/serverweights.csv");

        yield return www;

        if (www.error != null)
        {
            data.Fail("Failed to get featured servers: " + www.error);
            yield break;
        }

        try
        {
            string result = www.text;
            data.ServerWeights = result;
        }
        catch (Exception e)
        {
            data.Fail("Failed to get featured servers: " + www.text + " " + e.Message);
        }
    }

    public static IEnumerator GetOfficialServerList(ReqGetOfficialServers data)
    {
        WWW www =
            POST("http://updates.game.example/update/officialservers.txt");

        yield return www;

        if (www.error != null)
        {
            data.Fail("Failed to get official server list: " + www.error);
            yield break;
        }

        try
        {
            string result = www.text;
            data.ServerList = result;
        }
        catch (Exception e)
        {
            data.Fail("Failed to get official server list: " + www.text + " " + e.Message);
        }
    }

    /// <summary>
    /// Reuses ReqGetOfficialServers, so the ban list text ends up in data.ServerList.
    /// </summary>
    public static IEnumerator GetGlobalBanlist(ReqGetOfficialServers data)
    {
        WWW www =
            POST("http://updates.game.example/update/globalbans.txt");

        yield return www;

        if (www.error != null)
        {
            data.Fail("Failed to get banlist: " + www.error);
            yield break;
        }

        try
        {
            string result = www.text;
            data.ServerList = result;
        }
        catch (Exception e)
        {
            data.Fail("Failed to get banlist: " + www.text + " " + e.Message);
        }
    }

    public static IEnumerator GetBannedWords(ReqGetBannedWords data)
    {
        WWW www =
            POST("http://updates.game.example/update/bannedwords.txt");

        yield return www;

        if (www.error != null)
        {
            data.Fail("Failed to get banned words: " + www.error);
            yield break;
        }

        try
        {
            string result = www.text;
            data.BannedWords = result;
        }
        catch (Exception e)
        {
            data.Fail("Failed to get banned words: " + www.text + " " + e.Message);
        }
    }

    /// <summary>
    /// Stores the blacklist text in data.Blacklist.
    /// </summary>
    public static IEnumerator GetServerBlacklist(ReqGetBlacklistedServers data)
    {
        WWW www =
            POST("http://updates.game.example/update/serverblacklist.txt");

        yield return www;

        if (www.error != null)
        {
            data.Fail("Failed to get changelog: " + www.error);
            yield break;
        }

        try
        {
            string result = www.text;
            data.Blacklist = result;
        }
        catch (Exception e)
        {
            data.Fail("Failed to get blacklist: " + www.text + " " + e.Message);
        }
    }

    #endregion

    /// <summary>
    /// Creating the WWW starts the request at once; a byte body makes it a POST.
    /// </summary>
    public static WWW POST(string url, byte[] data)
    {
        return new WWW(url, data);
    }

    /// <summary>
    /// With only a URL, WWW sends a GET. Every master-server call above uses this overload, so all
    /// their parameters travel in the query string.
    /// </summary>
    public static WWW POST(string url)
    {
        return new WWW(url);
    }

    /// <summary>
    /// Sends one form field as the request body.
    /// </summary>
    public static WWW POST(string url, string key, string value)
    {
        WWWForm form = new WWWForm();
        form.AddField(key, value);
        return new WWW(url, form);
    }

    #region Data Objects

    /// <summary>
    /// Common result carrier: Success starts true, and only Fail turns it false and stores the
    /// message. Nothing resets it, so a reused object keeps an earlier failure.
    /// </summary>
    public class ReqObjBase
    {
        public bool Success = true;
        public string Message = null;

        public void Fail(string message)
        {
            Message = message;
            Success = false;
        }
    }

    public class ReqObjRefreshGame : ReqObjBase
    {
        /// <summary>
        /// Sent as publicGameId in the standard hyphenated Guid form.
        /// </summary>
        public Guid PublicGameId;
        public MasterServerDataModel.GameRecord Game;
    }

    public class ReqObjListGames : ReqObjBase
    {
        /// <summary>
        /// Time window sent by ListGames unless the caller changes it.
        /// </summary>
        public int SecondsSinceUpdate = 120;
        public List<MasterServerDataModel.GameRecord> Games;
    }

    public class ReqObjCreateGame : ReqObjBase
    {
        public MasterServerDataModel.CreateGameResult Result;
    }

    public class ReqObjUpdateGame : ReqObjBase
    {
        /// <summary>
        /// Sent by UpdateGame as gameId; a null value sends an empty gameId.
        /// </summary>
        public Guid? ExistingGameId;
        public Guid? GameId;
        public string GameName;
        public int Port;
        public string Map;
        public int MaxPlayers;
        public int Mode;
        public int Tag;
        public bool HasPassword;
        public int Version;
    }

    public class ReqObjCloseGame : ReqObjBase
    {
        public Guid? GameId;
    }

    public class ReqObjDisconnectedPlayer : ReqObjBase
    {
        public Guid? PlayerId;
        public Guid? GameId;
    }

    public class ReqObjHeartBeat : ReqObjBase
    {
        public Guid GameId;
        public int PlayerCount;
        public MasterServerDataModel.HeartBeatResult Output;
    }

    public class ReqObjJoinPlayer : ReqObjBase
    {
        public Guid PlayerId;
        public Guid GameId;
        public Guid Challenge;
        public string Response;
        /// <summary>
        /// JoinPlayer fills these after decoding a reply. They keep these defaults when the request
        /// fails.
        /// </summary>
        public bool ValidPlayer = false;
        public string InvalidMessage;
        public bool IsAdmin = false;
    }

    public class ReqGetChangelog : ReqObjBase
    {
        public string ChangeLog;
    }

    public class ReqGetOfficialServers : ReqObjBase
    {
        public string ServerList;
    }

    public class ReqGetBannedWords : ReqObjBase
    {
        public string BannedWords;
    }

    public class ReqGetFeaturedServers : ReqObjBase
    {
        public string FeaturedServers;
    }

    public class ReqGetServerWeights : ReqObjBase
    {
        public string ServerWeights;
    }

    public class ReqGetBlacklistedServers : ReqObjBase
    {
        public string Blacklist;
    }

    #endregion

    #region Ping

    public static int PingServer(Guid _guid)
    {
        return UnityEngine.Random.Range(50, 1000);
    }

    #endregion
}
