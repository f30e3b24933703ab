/*
 * Writes mod text files, the default dependency list and a workshop folder beside the executable.
 * It then hosts in process or in child processes and checks mod loading, syncing, saving and
 * rejection through log lines. xUnit makes a new instance for each test and calls Dispose after
 * it. Dispose empties the dependency list, deletes every file under the data folder whose name
 * starts with "a14", removes the workshop folder and clears IgnoreSharedEnvironment. For that
 * reason, every mod file the tests write carries the a14 prefix.
 */
using System;
using System.IO;
using System.Linq;
using Modding;
using UnityEngine;
using Xunit;

// Mods: the server's start (shared environment, config/defaultdependencies, mods/), loadmod through the
// Steam workshop stand-in (a folder beside the executable), a joining client's sync, saves, reset.
public class ModsTests : IDisposable
{
    private static readonly string Data = Application.dataPath;
    private static readonly string Dependencies = Path.Combine(Data, "config", "defaultdependencies");
    private static readonly string Workshop = Path.Combine(AppContext.BaseDirectory, "workshop");

    public static string ModText(string title, int build, string key)
    {
        // Builds a mod config in text form. It declares a configuration object with title and
        // build number and an attachment point type, a networked crate prefab, and a floor
        // construction attached at that point. With key "A14" the names are A14Config, A14Point,
        // A14Crate and A14Floor, and loading it logs "Loaded config <title> (<build>)".
        return "Object HurtworldModConfiguration " + key + "Config\n  Title \"" + title + "\"\n  BuildNumber " + build + "\n  CustomAttachmentPointTypes [" + key + "Point]\n"
            + "GameObject " + key + "Crate\n  Component uLinkNetworkView\n  Component NetworkInstantiateConfig\n"
            + "GameObject " + key + "Floor\n  layer Constructions\n  Component StaticConstructionAttachment\n    Identifier\n      PrefabKey " + key + "Floor\n      SizeKey 4x4\n      MaterialKey Wood\n"
            + "    LocalAttachmentPointTypeKey " + key + "Point\n    ConstructionConfiguration\n      PrefabName ConstructionPrefabGeneric\n";
    }

    private static void WriteMod(string path, string title, int build, string key)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, ModText(title, build, key));
    }

    private static void SetDependencies(params string[] names)
    {
        // Writes one mod name per line; with no names the file is left empty.
        File.WriteAllLines(Dependencies, names);
    }

    public void Dispose()
    {
        File.WriteAllText(Dependencies, string.Empty);
        foreach (string file in Directory.GetFiles(Data, "a14*", SearchOption.AllDirectories)) File.Delete(file);
        if (Directory.Exists(Workshop)) Directory.Delete(Workshop, true);
        ModManagerServer.IgnoreSharedEnvironment = false;
    }

    // The level's root registers as the level root; a root that freezes time stops the clock at its time of day.
    [Fact]
    public void LevelRootRegistersAndFreezesTime()
    {
        Game.Host();
        LevelRootRegister root = Singleton<RuntimeAssetManager>.Instance.LevelRoot;
        Assert.StartsWith("DiemensLand", root.name);
        var frozen = new GameObject("FrozenLevel");
        // The object stays inactive while its fields are set, so the component's setup on
        // activation sees FreezeTime and TimeOfDay already in place.
        frozen.SetActive(false);
        LevelRootRegister register = frozen.AddComponent<LevelRootRegister>();
        register.FreezeTime = true;
        register.TimeOfDay = 0.5f;
        frozen.SetActive(true);
        Game.StepUntil(() => false, 1);
        float at = Singleton<TimeManager>.Instance.GetCurrentGameTime().DayPercentage;
        // The clock sits at half the day to two decimal places once the frozen root is active.
        Assert.Equal(0.5f, at, 2);
        Game.StepFor(() => false, 600f, 5f);
        // After a long run of further stepping, the day percentage still matches to four places,
        // so time did not move.
        Assert.Equal(at, Singleton<TimeManager>.Instance.GetCurrentGameTime().DayPercentage, 4);
    }

    [Fact]
    public void ServerStartLoadsSharedEnvironmentAndDefaultDependencyMod()
    {
        WriteMod(ModUtilities.GetModPath("a14mod"), "A14 Mod", 7, "A14");
        SetDependencies("a14mod");
        GameManager game = Game.Host();
        Assert.Equal(EGameState.Hosting, game.GameState);
        Assert.True(Game.Logged("Loaded config Shared Environment (1)"));
        Assert.True(Game.Logged("Loaded config A14 Mod (7)"));
        // The mod's crate prefab was registered in the network prefab pool.
        Assert.Contains(Singleton<NetworkObjectPool>.Instance.NetworkPrefabObjects, v => v.name == "A14Crate");
        Game.Run("attachmentlist");
        Assert.True(Game.Logged("A14Floor"));
        // A save records the mod; a server without it refuses the save unless forceload.
        Game.Run("saveserver a14save");
        Assert.True(Game.StepUntil(() => Directory.GetFiles(AppContext.BaseDirectory, "a14save*", SearchOption.AllDirectories).Length > 0, 10));
        // The next host starts with no default dependencies, so a14mod is absent when the save
        // that records it is loaded.
        SetDependencies();
        game = Game.Host();
        Game.Run("loadserver a14save");
        Game.Step(5);
        Assert.True(Game.Logged("Mod not found: a14mod (0)"));
        // Saves are written beside the executable, outside the data folder that Dispose cleans, so
        // they are deleted here.
        foreach (string file in Directory.GetFiles(AppContext.BaseDirectory, "a14save*", SearchOption.AllDirectories)) File.Delete(file);
    }

    [Fact]
    public void MissingDefaultDependencyFailsAndQuits()
    {
        // Names a mod with no file at its mod path, so server start fails and quits.
        SetDependencies("a14absent");
        GameManager game = Game.Host();
        Assert.True(Game.Logged("Failed to load concrete mod: Failed to load mod @ " + ModUtilities.GetModPath("a14absent")));
        Assert.True(Game.Logged("Quit requested"));
    }

    [Fact]
    public void LoadmodDownloadsWorkshopModAndJoiningClientSyncsIt()
    {
        // The workshop item lives in a folder named by its id, with a platform-specific mod file
        // and a metadata file.
        WriteMod(Path.Combine(Workshop, "4242", "4242." + ModUtilities.GetPlatformString() + ".mod"), "A14 Workshop", 3, "A14W");
        File.WriteAllText(Path.Combine(Workshop, "4242", "metadata.txt"), "A14W");
        WriteMod(ModUtilities.GetModPath("a14mod"), "A14 Mod", 7, "A14");
        SetDependencies("a14mod");
        int port = Game.NextPort();
        // loadmod runs before host in the same exec string, so the workshop mod is added before
        // hosting starts.
        using (PlayerProcess server = Game.Player("-batchmode", "-nographics", "-exec", "loadmod 4242;host " + port))
        {
            Assert.True(server.WaitFor("Added mod: 4242"));
            Assert.True(server.WaitFor("Game state Ready -> Hosting", 60));
            Assert.True(server.WaitFor("Downloaded workshop mod 4242"));
            Assert.True(server.WaitFor("Loaded config A14 Workshop (3)"));

            GameManager client = Game.Start();
            Game.Run("connect 127.0.0.1:" + port);
            Assert.True(Game.StepUntil(() => Game.Logged("Synced 2 dependencies"), 60));
            Assert.True(Game.StepUntil(() => Game.Logged("Loaded config A14 Workshop (3)"), 30));
            Assert.True(Game.Logged("Loaded config A14 Mod (7)"));
            Assert.True(Game.Logged("Loaded config Shared Environment (1)"));
            Assert.True(Game.StepUntil(() => !ModManagerClient.Instance.IsLoading() && client.GameState != EGameState.Ready, 30));
            // The load progress reports all four steps done, followed by a newline.
            Assert.Equal("4/4" + Environment.NewLine, ModManagerClient.Instance.GetLoadProgressString());
            client.Disconnect();
            Assert.True(Game.StepUntil(() => Game.Logged("Unloaded all mods"), 20));
        }
    }

    [Fact]
    public void LoadmodOfMissingWorkshopItemFailsAndQuits()
    {
        int port = Game.NextPort();
        // Id 4243 has no workshop folder, and "notanid" is not a number, so each command logs its
        // own error.
        using (PlayerProcess server = Game.Player("-batchmode", "-nographics", "-exec", "loadmod 4243;loadmod notanid;host " + port))
        {
            Assert.True(server.WaitFor("Invalid format, you must enter loadmod <workshopID>"));
            Assert.True(server.WaitFor("Workshop item doesn't exist"));
            Assert.True(server.WaitFor("Failed to download mod!"));
            Assert.True(server.WaitFor("Quitting"));
        }
    }

    [Fact]
    public void IgnoreSharedEnvironmentSkipsItOnServerAndClient()
    {
        int port = Game.NextPort();
        using (PlayerProcess server = Game.Player("-batchmode", "-nographics", "-exec", "ignoresharedenvironment;host " + port))
        {
            Assert.True(server.WaitFor("Game state Ready -> Hosting", 60));
            Game.Start();
            Game.Run("connect 127.0.0.1:" + port);
            Assert.True(Game.StepUntil(() => Game.Logged("Synced 0 dependencies"), 60));
            Assert.False(Game.Logged("Loaded config Shared Environment"));
            Assert.False(server.Output.Any(l => l.Contains("Loaded config Shared Environment")));
        }
    }

    [Fact]
    public void ClientRejectsModNameOutsideModsFolder()
    {
        // The mod sits in the data folder, one level above the mods folder, and the dependency
        // name reaches it through "../".
        WriteMod(Path.Combine(Data, "a14outside." + ModUtilities.GetPlatformString() + ".mod"), "A14 Outside", 1, "A14O");
        SetDependencies("../a14outside");
        int port = Game.NextPort();
        using (PlayerProcess server = Game.Player("-batchmode", "-nographics", "-exec", "host " + port))
        {
            Assert.True(server.WaitFor("Loaded config A14 Outside (1)", 60));
            GameManager client = Game.Start();
            Game.Run("connect 127.0.0.1:" + port);
            // The server loads the mod, but the joining client rejects the name and loads nothing
            // from it.
            Assert.True(Game.StepUntil(() => Game.Logged("Invalid mod name received from server: ../a14outside"), 60));
            Assert.False(Game.Logged("Loaded config A14 Outside"));
            // After rejecting the name, the client falls back to the Ready state.
            Assert.True(Game.StepUntil(() => client.GameState == EGameState.Ready, 20));
        }
    }
}
