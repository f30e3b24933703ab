/*
 * Starts the master server as a child dotnet process, with a temporary folder holding a ban list
 * and a banned-words list. Host names in this process's WWW_HOSTS are pointed at that server, and
 * the class then checks bans, chat censoring and game listing through it. xUnit builds one fixture
 * before the class's tests run and disposes it after they finish.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Steamworks;
using UnityEngine;
using Xunit;

// The master server stand-in as its own process; this test process reaches it through the WWW_HOSTS setting.
public sealed class MasterServerProcess : IDisposable
{
    public const ulong BannedId = 76561197960265999UL;
    private readonly Process _process;
    private readonly string _files;
    private readonly string _hosts;

    public MasterServerProcess()
    {
        // The folder name includes the process id, so separate test processes do not share files.
        _files = Path.Combine(Path.GetTempPath(), "masterserver-" + Environment.ProcessId);
        Directory.CreateDirectory(_files);
        // One line holding an id and a reason; the ban test checks this exact id.
        File.WriteAllText(Path.Combine(_files, "globalbans.txt"), BannedId + " cheating\r\n");
        File.WriteAllText(Path.Combine(_files, "bannedwords.txt"), "badword\r\n");
        int port = Game.NextPort();
        var info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
        info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "MasterServer.dll"));
        info.ArgumentList.Add(port.ToString());
        info.ArgumentList.Add(_files);
        _process = Process.Start(info);
        // Reading the first output line blocks until the server prints it, so no test starts
        // before the server is listening.
        Assert.Contains("listening", _process.StandardOutput.ReadLine());
        // The previous value is kept so Dispose can put it back.
        _hosts = Environment.GetEnvironmentVariable("WWW_HOSTS");
        // Both host names map to the same local port.
        Environment.SetEnvironmentVariable("WWW_HOSTS", "master.game.example=127.0.0.1:" + port + ",updates.game.example=127.0.0.1:" + port);
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("WWW_HOSTS", _hosts);
        // Kill(true) ends the whole process tree before the folder it reads from is deleted.
        _process.Kill(true);
        _process.Dispose();
        Directory.Delete(_files, true);
    }
}

public class MasterServerTests : IClassFixture<MasterServerProcess>
{
    [Fact]
    public void GlobalBanListFromTheMasterServerRefusesABannedPlayer()
    {
        GameManager game = Game.Host();
        // The ban list arrives from the master server asynchronously, so the test waits for it.
        Assert.True(Game.StepUntil(() => BanManager.Instance.IsBanned(MasterServerProcess.BannedId)));
        Assert.False(BanManager.Instance.IsBanned(SteamUser.DefaultSteamId));
        string steamId = Environment.GetEnvironmentVariable("STEAM_ID");
        // The child process inherits the environment at start, so STEAM_ID is set just before
        // launch. It is restored right after launch, and again in finally in case the launch
        // throws.
        Environment.SetEnvironmentVariable("STEAM_ID", MasterServerProcess.BannedId.ToString());
        try
        {
            using (PlayerProcess client = Game.Player("-batchmode", "-exec", "connect 127.0.0.1:" + game.ServerConfig.Port))
            {
                Environment.SetEnvironmentVariable("STEAM_ID", steamId);
                Assert.True(Game.StepUntil(() => Game.Logged("(" + MasterServerProcess.BannedId + "): Banned from server"), 60));
                // No session may reach the loaded state for the banned player.
                Assert.DoesNotContain(game.GetSessions().Values, s => s.IsLoaded);
            }
        }
        finally
        {
            Environment.SetEnvironmentVariable("STEAM_ID", steamId);
        }
    }

    [Fact]
    public void BannedWordsFromTheMasterServerAreCensoredInChat()
    {
        GameManager game;
        using (Game.JoinAsAdminClient(out game))
        {
            ChatManagerClient.Instance.SendChatClient("a BadWord here");
            // "BadWord" matches the lowercase entry "badword", and each of its seven letters
            // becomes a ♥.
            Assert.True(Game.StepUntil(() => ChatManagerClient.Instance.GetChatString().Contains("a ♥♥♥♥♥♥♥ here")));
        }
        Game.Start();
    }

    // Hosting registers the game (CreateGame + UpdateGame), servername updates it, a joining player is accepted
    // (JoinPlayer with the game's id), quit closes the game (CloseGame).
    [Fact]
    public void HostedGameIsRegisteredUpdatedAndClosedOnTheMasterServer()
    {
        GameManager game = Game.Host();
        int port = game.ServerConfig.Port;
        // The game name shows up in the listing only after the host has registered.
        Assert.True(Game.StepUntil(() => ListedName(port) == game.ServerConfig.GameName));
        Game.Run("servername Master Listed");
        Assert.True(Game.StepUntil(() => ListedName(port) == "Master Listed"));
        using (Game.Player("-batchmode", "-exec", "connect 127.0.0.1:" + port))
        {
            Assert.True(Game.StepUntil(() => game.GetSessions().Values.Any(s => s.WorldPlayerEntity != null), 60));
            // The listing's Players array grows to one once the joining player is accepted.
            Assert.True(Game.StepUntil(() => Listed(port)?.GetProperty("Players").GetArrayLength() == 1));
            Assert.Contains(game.GetSessions().Values, s => s.WorldPlayerEntity != null);
        }
        Game.Run("quit");
        Assert.True(Game.StepUntil(() => PlayerLoop.quitRequested, 10));
        // After quit, no listed game has this port.
        Assert.Null(ListedName(port));
        // No log line mentions the master server.
        Assert.False(Game.Logged("master server"));
    }

    private static string ListedName(int port)
    {
        return Listed(port)?.GetProperty("GameName").GetString();
    }

    private static System.Text.Json.JsonElement? Listed(int port)
    {
        // Asks for games updated within the last 600 seconds.
        string list = new UnityEngine.WWW("http://master.game.example/api/Client/ListGames?secondsSinceUpdate=600").text;
        foreach (System.Text.Json.JsonElement listed in System.Text.Json.JsonDocument.Parse(list).RootElement.GetProperty("Games").EnumerateArray())
        {
            // Games are matched by port, as each hosted game in a run takes its own.
            if (listed.GetProperty("Port").GetInt32() == port)
            {
                return listed;
            }
        }
        return null;
    }
}
