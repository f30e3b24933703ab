using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class A7_Construction
{
    private static readonly Vector3 FloorPosition = new Vector3(10f, 5f, 10f);

    // What ConstructionPrefabServer.DeployWithStructure does with the focused piece: the shared environment's WoodFloor.
    private static StructureManagerServer PlaceFloor(Vector3 position)
    {
        var structure = (StructureManagerServer)ConstructionManager.Instance.GetOrCreateStructureCellManager(position);
        structure.AttachPassiveObjectServer(new ConstructionAttachmentIdentifier("Floor", string.Empty, "4x4", "Wood", 0), position, Quaternion.identity, AttachmentPointTypeManager.Get("Foundation"), 0);
        return structure;
    }

    private static void ResetSettings()
    {
        Game.Run("structuredecayenabled 1");
        Game.Run("structuredecayfrequency 600");
        Game.Run("structuredecaydamage 5 10");
        Game.Run("structuredecaymodifytime 86400");
        Game.Run("structureframepacketlimit 200");
        ConstructionManager.StructureCostLimits[EStructureCostType.Machine] = 200u;
    }

    private static string NewSaveFolder()
    {
        string folder = Path.Combine(Path.GetTempPath(), "a7-" + System.Guid.NewGuid().ToString("N")) + "/";
        Directory.CreateDirectory(folder);
        return folder;
    }

    [Fact]
    public void StructureConsoleCommandsSetTheSettingsAndListTheRegistry()
    {
        Game.Host();
        Game.Run("structureframepacketlimit 50");
        Game.Run("structuredecayenabled 0");
        Game.Run("structuredecayfrequency 60");
        Game.Run("structuredecaydamage 20 30");
        Game.Run("structuredecaymodifytime 120");
        Game.Run("attachmentlist");
        Assert.Equal(50, ConstructionManager.StructureFramePacketLimit);
        Assert.False(ConstructionManager.StructureDecayEnabled);
        Assert.Equal(60f, ConstructionManager.StructureDecayFrequency);
        Assert.Equal(new Vector2(20f, 30f), ConstructionManager.StructureDecayDamage);
        Assert.Equal(120f, ConstructionManager.StructureDecayModifyTime);
        Assert.True(Game.Logged(" : Floor//4x4/Wood"));
        Assert.Contains(ConstructionAttachmentManager.Instance.BrowserAttachmentIdentifiers, i => i.PrefabKey == "RemovalItem");

        Game.Run("structuredecaydamage 7");
        Assert.Equal(new Vector2(7f, 7f), ConstructionManager.StructureDecayDamage);
        Game.Run("structuredecaydamage lots");
        Assert.True(Game.Logged("Invalid format, you must enter structuredecaydamage <min> <max>"));
        Game.Run("structurecomplexitylimit 9");
        Assert.True(Game.Logged("Invalid format, you must enter structurecomplexitylimit <type> <value>"));
        ResetSettings();
    }

    [Fact]
    public void DecayTakesStructureDecayDamageOffAnUnclaimedPieceAndDestroysItAtZero()
    {
        Game.Host();
        StructureManagerServer structure = PlaceFloor(FloorPosition);
        Assert.Equal(1, structure.GetAttachmentCount());
        Game.Run("structuredecaymodifytime 0");
        Game.Run("structuredecayfrequency 1");
        Game.Run("structuredecaydamage 10");
        AttachmentData floor = structure.DeploymentData[0];
        Assert.True(Game.StepUntil(() => floor.Properties.Health < ushort.MaxValue, 10));
        Assert.Equal(ushort.MaxValue - (ushort)(0.1f * ushort.MaxValue), floor.Properties.Health);

        Game.Run("structuredecaydamage 100");
        Assert.True(Game.StepUntil(() => structure == null, 10));
        Assert.True(ConstructionManager.Instance.GetStructureCellManager(FloorPosition) == null);
        ResetSettings();
    }

    [Fact]
    public void DecayWaitsWhileTheStructureWasModifiedRecentlyOrIsDisabled()
    {
        Game.Host();
        StructureManagerServer structure = PlaceFloor(FloorPosition);
        Game.Run("structuredecayfrequency 1");
        Game.Run("structuredecaydamage 10");
        Game.Step(150);
        Game.Run("structuredecaymodifytime 0");
        Game.Run("structuredecayenabled 0");
        Game.Step(150);
        Assert.Equal(ushort.MaxValue, structure.DeploymentData[0].Properties.Health);
        ResetSettings();
    }

    [Fact]
    public void SavedStructuresLoadOnAServerAndReachAJoiningClient()
    {
        string folder = NewSaveFolder();
        GameManager server = Game.Start();
        Game.Run("savepath " + folder);
        server.Host(Game.NextPort(), null, "DiemensLand");
        Assert.True(Game.StepUntil(() => server.GameState == EGameState.Hosting));
        PlaceFloor(FloorPosition);
        Game.Run("saveserver a7save");
        Assert.True(Game.StepUntil(() => Game.Logged("Writing to disk completed"), 20));

        int port = Game.NextPort();
        using (PlayerProcess host = Game.Player("-batchmode", "-nographics", "-exec", "savepath " + folder + ";host " + port + " diemensland a7save"))
        {
            Assert.True(host.WaitFor("-> Hosting", 60));
            GameManager client = Game.Start();
            client.Connect("127.0.0.1", port);
            Assert.True(Game.StepUntil(() => Game.Logged("Requesting Spawn"), 60));
            StructureManager proxy = ConstructionManager.Instance.GetStructureCellManager(FloorPosition);
            Assert.IsType<StructureManagerProxy>(proxy);
            Assert.Equal(1, proxy.GetAttachmentCount());
            Assert.Equal(FloorPosition, proxy.DeploymentData[0].AttachmentPosition);
            Assert.True(host.WaitFor("Player requesting spawn.", 10));
        }
    }

    [Fact]
    public void StructureComplexityLimitReachesClients()
    {
        int port = Game.NextPort();
        using (PlayerProcess host = Game.Player("-batchmode", "-nographics", "-exec", "host " + port))
        {
            Assert.True(host.WaitFor("-> Hosting", 60));
            host.Send("structurecomplexitylimit 1 300");
            Assert.True(host.WaitFor("Set Structure Complexity Limit Machine to 300", 10));
            ConstructionManager.StructureCostLimits[EStructureCostType.Machine] = 200u;
            GameManager client = Game.Start();
            client.Connect("127.0.0.1", port);
            Assert.True(Game.StepUntil(() => ConstructionManager.StructureCostLimits[EStructureCostType.Machine] == 300u, 60));
            Assert.Equal(50000u, ConstructionManager.StructureCostLimits[EStructureCostType.Structure]);
        }
        ConstructionManager.StructureCostLimits[EStructureCostType.Machine] = 200u;
    }
    // A dedicated server (Player process) with this process as its admin client, joined and spawned.
    internal static PlayerProcess JoinAsClient(out GameManager game)
    {
        PlayerProcess server = Game.JoinAsAdminClient(out game);
        MainMenuEvents.Instance.Resume();
        return server;
    }

    private static int Count(EItemCode item)
    {
        return GameManager.Instance.FocusedPlayer.GetComponent<PlayerInventory>().CountItem((int)item);
    }

    private static void Press(string button, float seconds)
    {
        Rewired.ReInput.SetButton(button, true);
        Game.StepUntil(() => false, 0);
        var clock = System.Diagnostics.Stopwatch.StartNew();
        Game.StepUntil(() => clock.Elapsed.TotalSeconds > seconds, 10);
        Rewired.ReInput.SetButton(button, false);
    }

    // J139 + J144 + J145 + J147 + J149 + J160: the stake kit in hand (hotbar key 1: NetworkEventEquipItem runs EquipItem on
    // the client's EquippedHandlerOwner), the owner's ghost follows the look ray onto the ground; PrimaryFire deploys it on
    // the server, which validates it on the terrain, authorises the owner and takes the kit.
    [Fact]
    public void StakeKitPlacesAStakeThatClaimsItsCellForItsOwner()
    {
        GameManager game;
        using (PlayerProcess server = JoinAsClient(out game))
        {
            Game.Run("g " + (int)EItemCode.OwnershipStake + " 1");
            Assert.True(Game.StepUntil(() => Count(EItemCode.OwnershipStake) == 1, 20));
            Press("Hotbar1", 0.3f);
            Rewired.ReInput.SetAxis("LookY", -5f);
            Game.StepUntil(() => false, 1);
            Rewired.ReInput.SetAxis("LookY", 0f);
            Assert.True(Game.StepUntil(() => Object.FindObjectOfType<ConstructionPrefabProxy>() != null, 20), "no ghost");
            Game.StepUntil(() => false, 1);
            Vector3 ghost = Object.FindObjectOfType<ConstructionPrefabProxy>().transform.position;
            Assert.InRange(Vector3.Distance(ghost, game.FocusedPlayer.transform.position), 0.1f, 4f);

            Press("PrimaryFire", 0.3f);
            OwnershipStakeClient stake = null;
            Assert.True(Game.StepUntil(() => (stake = Object.FindObjectOfType<OwnershipStakeClient>()) != null && stake.IsAuthorised, 20));
            Assert.Equal(ghost, stake.transform.position);
            Assert.True(Game.StepUntil(() => Count(EItemCode.OwnershipStake) == 0, 10));
        }
    }
}
