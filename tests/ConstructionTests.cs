using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ConstructionTests
{
    private static readonly Vector3 FloorPosition = new Vector3(10f, 5f, 10f);

    // What ConstructionPrefabServer.DeployWithStructure does with the focused piece: the shared environment's WoodFloor
    // (or WoodWall).
    internal static StructureManagerServer PlaceFloor(Vector3 position, string piece = "Floor")
    {
        // The cast holds only while this process is hosting: the caller must have run Game.Host
        // first or be the host itself.
        var structure = (StructureManagerServer)ConstructionManager.Instance.GetOrCreateStructureCellManager(position);
        // The identifier's fields print as "Floor//4x4/Wood", the form the attachment list and the
        // browser report elsewhere in these tests.
        structure.AttachPassiveObjectServer(new ConstructionAttachmentIdentifier(piece, string.Empty, "4x4", "Wood", 0), position, Quaternion.identity, AttachmentPointTypeManager.Get("Foundation"), 0);
        return structure;
    }

    /// <summary>
    /// The construction settings are static on ConstructionManager and outlive a test in this
    /// process, so tests that change them end here with these values.
    /// </summary>
    private static void ResetSettings()
    {
        Game.Run("structuredecayenabled 1");
        Game.Run("structuredecayfrequency 600");
        Game.Run("structuredecaydamage 5 10");
        Game.Run("structuredecaymodifytime 86400");
        Game.Run("structureframepacketlimit 200");
        // The Machine limit is set directly because a client takes this value from its server, not
        // from a console command.
        ConstructionManager.StructureCostLimits[EStructureCostType.Machine] = 200u;
    }

    internal static string NewSaveFolder()
    {
        // A fresh GUID folder per call keeps saves of different tests apart; the trailing slash
        // goes to savepath as given.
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

        // A single value sets both ends of the range: 7 gives (7, 7).
        Game.Run("structuredecaydamage 7");
        Assert.Equal(new Vector2(7f, 7f), ConstructionManager.StructureDecayDamage);
        Game.Run("structuredecaydamage lots");
        Assert.True(Game.Logged("Invalid format, you must enter structuredecaydamage <min> <max>"));
        // One argument where a type and a value are needed only logs the usage line.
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
        // Modify time 0 makes the just-placed floor eligible at once, frequency 1 checks every
        // second, and damage 10 takes a tenth of the health.
        Game.Run("structuredecaymodifytime 0");
        Game.Run("structuredecayfrequency 1");
        Game.Run("structuredecaydamage 10");
        AttachmentData floor = structure.DeploymentData[0];
        Assert.True(Game.StepUntil(() => floor.Properties.Health < ushort.MaxValue, 10));
        // 0.1f × 65535 = 6553.5, truncated to 6553, so health reads 65535 − 6553 = 58982 after the
        // first hit.
        Assert.Equal(ushort.MaxValue - (ushort)(0.1f * ushort.MaxValue), floor.Properties.Health);

        Game.Run("structuredecaydamage 100");
        // Unity's == reports a destroyed object as null, so this passes once damage 100 has taken
        // the whole health.
        Assert.True(Game.StepUntil(() => structure == null, 10));
        // The destroyed piece also takes its cell manager out of the lookup.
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
        // The first wait runs while the floor counts as recently modified, the second with decay
        // off; health must stay full through both.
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
        // The separate Player process below loads this save by its name.
        Game.Run("saveserver a7save");
        Assert.True(Game.StepUntil(() => Game.Logged("Writing to disk completed"), 20));

        int port = Game.NextPort();
        // -exec runs the ';'-separated commands in order, so savepath is set before the host
        // command loads the save.
        using (PlayerProcess host = Game.Player("-batchmode", "-nographics", "-exec", "savepath " + folder + ";host " + port + " DiemensLand a7save"))
        {
            Assert.True(host.WaitFor("-> Hosting", 60));
            GameManager client = Game.Start();
            client.Connect("127.0.0.1", port);
            Assert.True(Game.StepUntil(() => Game.Logged("Requesting Spawn"), 60));
            StructureManager proxy = ConstructionManager.Instance.GetStructureCellManager(FloorPosition);
            // A joined client holds the proxy side of the cell, not the server manager.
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
            // Type 1 is Machine, as the log line it must produce confirms.
            host.Send("structurecomplexitylimit 1 300");
            Assert.True(host.WaitFor("Set Structure Complexity Limit Machine to 300", 10));
            // Setting the local copy back to 200 first means the wait below can pass only once the
            // server's 300 has arrived.
            ConstructionManager.StructureCostLimits[EStructureCostType.Machine] = 200u;
            GameManager client = Game.Start();
            client.Connect("127.0.0.1", port);
            Assert.True(Game.StepUntil(() => ConstructionManager.StructureCostLimits[EStructureCostType.Machine] == 300u, 60));
            Assert.Equal(50000u, ConstructionManager.StructureCostLimits[EStructureCostType.Structure]);
        }
        // The value received from the server stays in this process's static after the test.
        ConstructionManager.StructureCostLimits[EStructureCostType.Machine] = 200u;
    }
    // A dedicated server (Player process) with this process as its admin client, joined and spawned.
    internal static PlayerProcess JoinAsClient(out GameManager game)
    {
        PlayerProcess server = Game.JoinAsAdminClient(out game);
        // Leaves the menu so the simulated input reaches the player.
        MainMenuEvents.Instance.Resume();
        return server;
    }

    private static int Count(EItemCode item)
    {
        return GameManager.Instance.FocusedPlayer.GetComponent<PlayerInventory>().CountItem((int)item);
    }

    // The stake kit in hand (hotbar key 1: NetworkEventEquipItem runs EquipItem on
    // the client's EquippedHandlerOwner), the owner's ghost follows the look ray onto the ground; PrimaryFire deploys it on
    // the server, which validates it on the terrain, authorises the owner and takes the kit. A second stake in the cell the
    // first one claims is refused while the first still holds Amber; once its upkeep has eaten the Amber (stakedeauthtime 5:
    // one a second) the cell is free and the second stake is built.
    [Fact]
    public void StakeKitClaimsItsCellUntilItsUpkeepRunsOut()
    {
        GameManager game;
        using (PlayerProcess server = JoinAsClient(out game))
        {
            // Items given by "g" arrive from the server, so every count is waited for.
            Game.Run("g " + (int)EItemCode.OwnershipStake + " 2");
            Assert.True(Game.StepUntil(() => Count(EItemCode.OwnershipStake) == 2, 20));
            Game.Press("Hotbar1", 0.3f);
            // One step with LookY at −5 tilts the view down so the ghost lands near the player's
            // feet.
            Rewired.ReInput.SetAxis("LookY", -5f);
            // StepUntil on a false condition just runs the game for that long.
            Game.StepUntil(() => false, 1);
            Rewired.ReInput.SetAxis("LookY", 0f);
            Assert.True(Game.StepUntil(() => Object.FindObjectOfType<ConstructionPrefabProxy>() != null, 20), "no ghost");
            Game.StepUntil(() => false, 1);
            Vector3 placed = Object.FindObjectOfType<ConstructionPrefabProxy>().transform.position;
            // At least 0.1 m away, so the ghost has left the player, and at most 4 m.
            Assert.InRange(Vector3.Distance(placed, game.FocusedPlayer.transform.position), 0.1f, 4f);
            Game.Press("PrimaryFire", 0.3f);
            OwnershipStakeClient first = null;
            Assert.True(Game.StepUntil(() => (first = Object.FindObjectOfType<OwnershipStakeClient>()) != null && first.IsAuthorised, 20));
            Assert.Equal(placed, first.transform.position);
            Assert.True(Game.StepUntil(() => Count(EItemCode.OwnershipStake) == 1, 10));

            Game.Press("Hotbar2", 0.3f);
            ConstructionPrefabProxy ghost = null;
            Rewired.ReInput.SetAxis("LookX", 5f);
            // A ghost still at the origin has not been positioned yet; 0.8 m keeps it clear of the
            // first stake while still in its cell.
            Assert.True(Game.StepUntil(() => (ghost = Object.FindObjectOfType<ConstructionPrefabProxy>()) != null && ghost.transform.position != Vector3.zero && Vector3.Distance(ghost.transform.position, first.transform.position) > 0.8f, 20), "ghost did not move");
            Rewired.ReInput.SetAxis("LookX", 0f);
            Game.StepUntil(() => false, 1);
            Game.Press("PrimaryFire", 0.3f);
            // The count staying at 1 for 3 s is the refusal.
            Assert.False(Game.StepUntil(() => Count(EItemCode.OwnershipStake) == 0, 3));

            server.Send("stakedeauthtime 5");
            // Holding PrimaryFire retries the placement until the first stake's Amber is gone and
            // the cell is free.
            Rewired.ReInput.SetButton("PrimaryFire", true);
            Assert.True(Game.StepUntil(() => Count(EItemCode.OwnershipStake) == 0, 20));
            Rewired.ReInput.SetButton("PrimaryFire", false);
            Assert.True(Game.StepUntil(() => Object.FindObjectsOfType<OwnershipStakeClient>().Length == 2, 10));
        }
    }

    // The kit given by the admin's "g" in hand (hotbar 1), the view tilted to the given height: PrimaryFire places the
    // kit's piece; returns the device's client half once it has come and the kit is used up.
    internal static T PlaceKit<T>(EItemCode kit, float look = -0.6f) where T : Component
    {
        Game.Run("g " + (int)kit + " 1");
        Assert.True(Game.StepUntil(() => Count(kit) == 1, 20));
        Assert.True(DevicesTests.Press("Hotbar1", () => Object.FindObjectOfType<ConstructionPrefabProxy>() != null), "no ghost");
        DevicesTests.Look(look);
        Game.StepUntil(() => false, 1);
        T device = null;
        // The found device is caught in the lambda so it can be returned.
        Assert.True(DevicesTests.Press("PrimaryFire", () => (device = Object.FindObjectOfType<T>()) != null), "not placed");
        Assert.True(Game.StepUntil(() => Count(kit) == 0, 10));
        return device;
    }

    internal static int Slot(PlayerInventory inventory, EItemCode item)
    {
        // First throws if the item is missing, so callers wait for its count before this.
        return Enumerable.Range(0, inventory.Capacity).First(i => inventory.GetSlot(i) != null && inventory.GetSlot(i).Item.ItemId == (int)item);
    }

    // The blast furnace kit's BlastFurnaceDynamic piece places a fire whose window, titled BLAST FURNACE, lights it
    // with coal on its fuel slot, burnt at three times its 510 degrees: titranium ore on its first cooking slot smelts (1200) into
    // shaped titranium, while the player using it, out of its 2 m of heat, is unharmed. Creatures are cleared meanwhile.
    [Fact]
    public void BlastFurnaceKitPlacesAFurnaceWhoseCoalSmeltsTitraniumOre()
    {
        GameManager game;
        using (PlayerProcess server = JoinAsClient(out game))
        {
            CampfireMachine furnace = PlaceKit<CampfireMachine>(EItemCode.Blastfurnace);
            Inventory storage = LightFire(furnace, "BLAST FURNACE", EItemCode.Coal, EItemCode.Metal2Ore);
            // The failure message carries the furnace temperature reached.
            Assert.True(DevicesTests.WithoutCreatures(server, () => storage.CountItem((int)EItemCode.ShapedMetal2) == 1, 60), "not smelted at " + furnace.Temperature);
            Assert.Equal(0, storage.CountItem((int)EItemCode.Metal2Ore));
            // 100 is full health: standing by the furnace did no harm.
            Assert.Equal(100f, game.FocusedPlayer.GetComponent<EntityStats>().GetFluidEffect(EEntityFluidEffectType.Health).GetValue());
        }
    }

    // The fireplace kit's Fireplace///Stone piece places a fire whose window, titled FIREPLACE, lights it with a log;
    // lit, it warms the player beside it.
    [Fact]
    public void FireplaceKitPlacesAFireplaceThatWarmsThePlayerBesideIt()
    {
        GameManager game;
        using (PlayerProcess server = JoinAsClient(out game))
        {
            CampfireMachine fireplace = PlaceKit<CampfireMachine>(EItemCode.Fireplace);
            var heat = game.FocusedPlayer.GetComponent<EntityStats>().GetFluidEffect(EEntityFluidEffectType.ExternalTemperature);
            float cold = heat.GetValue();
            LightFire(fireplace, "FIREPLACE", EItemCode.Wood);
            // A rise of more than 50 over the reading taken before lighting counts as warmth.
            Assert.True(Game.StepUntil(() => heat.GetValue() > cold + 50, 10));
        }
    }

    // The admin's "g" gives one of each item; the player uses the placed fire (its window opens with the title), moves the
    // items onto its slots from the fuel slot on and lights it; returns its storage.
    private static Inventory LightFire(CampfireMachine fire, string title, params EItemCode[] items)
    {
        PlayerInventory inventory = GameManager.Instance.FocusedPlayer.GetComponent<PlayerInventory>();
        foreach (EItemCode item in items) Game.Run("g " + (int)item + " 1");
        DevicesTests.Approach(fire.transform);
        Assert.True(DevicesTests.Press("Use", () => CampfireWindow.Instance.IsOpen));
        Assert.Equal(title, CampfireWindow.Instance.TitleText.text);
        Inventory storage = fire.GetComponent<Inventory>();
        for (int i = 0; i < items.Length; i++)
        {
            // The lambdas read items[i] while StepUntil runs, before the loop moves i on.
            Assert.True(Game.StepUntil(() => inventory.CountItem((int)items[i]) == 1, 10));
            // Item i goes to storage slot i, so the first item lands on the fuel slot and the rest
            // on the following slots.
            storage.MoveItem(inventory, i, Slot(inventory, items[i]));
            Assert.True(Game.StepUntil(() => storage.CountItem((int)items[i]) == 1, 5));
        }
        CampfireWindow.Instance.TogglePower();
        Assert.True(Game.StepUntil(() => fire.GetPowered(), 5));
        return storage;
    }

    // The workbench kit places a workbench whose crafting window opens on Use.
    [Fact]
    public void WorkbenchKitPlacesAWorkbenchWhoseCraftingWindowOpens()
    {
        GameManager game;
        using (PlayerProcess server = JoinAsClient(out game))
        {
            WorkbenchProxy workbench = PlaceKit<WorkbenchProxy>(EItemCode.Workbench);
            DevicesTests.Approach(workbench.transform);
            Assert.True(DevicesTests.Press("Use", () => CrafterWindow.Instance.IsOpen));
        }
    }

    // The storage locker kit places a StorageCrate; Use opens the RemoteStorage window on it; arrows moved into
    // it are there again on a server started from the save that saveserver wrote.
    [Fact]
    public void StorageLockerKitPlacesACrateThatKeepsItsItemsInTheSave()
    {
        string folder = NewSaveFolder();
        // The crate is looked up again on each call because the second session has a different
        // proxy object.
        System.Func<Inventory> crate = () => Object.FindObjectsOfType<Inventory>().FirstOrDefault(i => i.name.StartsWith("StorageCrateProxy"));
        GameManager game;
        using (PlayerProcess server = JoinAsClient(out game))
        {
            // The returned device is unused; the crate is found by its proxy name instead.
            PlaceKit<GenericDeviceUsableInterfaceClient>(EItemCode.StorageLocker);
            Game.Run("g " + (int)EItemCode.Arrow + " 5");
            DevicesTests.Approach(crate().transform);
            Assert.True(DevicesTests.Press("Use", () => RemoteStorageWindow.Instance.IsOpen));
            PlayerInventory inventory = game.FocusedPlayer.GetComponent<PlayerInventory>();
            crate().MoveItem(inventory, 0, Slot(inventory, EItemCode.Arrow));
            Assert.True(Game.StepUntil(() => crate().CountItem((int)EItemCode.Arrow) == 5, 5));
            // The save is sent to the server process, since this process is only its client.
            server.Send("savepath " + folder);
            server.Send("saveserver a7crate");
            Assert.True(server.WaitFor("Writing to disk completed", 20));
        }
        int port = Game.NextPort();
        using (PlayerProcess loaded = Game.Player("-batchmode", "-nographics", "-exec", "savepath " + folder + ";host " + port + " DiemensLand a7crate"))
        {
            Assert.True(loaded.WaitFor("Game state Ready -> Hosting", 60));
            GameManager joined = Game.Start();
            Game.Run("connect 127.0.0.1:" + port);
            // The crate is waited for as well because its proxy arrives from the server after the
            // player.
            Assert.True(Game.StepUntil(() => joined.GameState == EGameState.ClientReady && joined.FocusedPlayer != null && crate() != null, 60));
            MainMenuEvents.Instance.Resume();
            Game.StepUntil(() => false, 2);
            DevicesTests.Approach(crate().transform);
            Assert.True(DevicesTests.Press("Use", () => RemoteStorageWindow.Instance.IsOpen));
            Assert.True(Game.StepUntil(() => crate().CountItem((int)EItemCode.Arrow) == 5, 5));
        }
    }

    // The torch kit places a torch that Use lights at night; the shack kit (ConstructionPrefabShack ghost) places
    // a shack owned by its builder, so a second shack kit of his is refused.
    [Fact]
    public void TorchAndShackKitsPlaceTheirs()
    {
        GameManager game;
        using (PlayerProcess server = JoinAsClient(out game))
        {
            // The time is set first so the torch is lit at night.
            server.Send("settime 0.95");
            FireTorchClient torch = PlaceKit<FireTorchClient>(EItemCode.WallTorch);
            DevicesTests.Approach(torch.transform);
            Assert.True(DevicesTests.Press("Use", () => torch.IsLit));

            DoorSingleClient shack = PlaceKit<DoorSingleClient>(EItemCode.BasicShack);
            Assert.StartsWith("ShackProxy", shack.name);
            Game.Run("g " + (int)EItemCode.BasicShack + " 1");
            Assert.True(Game.StepUntil(() => Count(EItemCode.BasicShack) == 1, 20));
            Assert.True(DevicesTests.Press("Hotbar1", () => Object.FindObjectOfType<ConstructionPrefabProxy>() != null), "no ghost");
            Game.Press("PrimaryFire", 0.3f);
            // The shack kit count staying at 1 for 3 s is the refusal of a second shack by the
            // same builder.
            Assert.False(Game.StepUntil(() => Count(EItemCode.BasicShack) == 0, 3));
        }
    }

    // A dedicated server (Player process) loading a save with a floor 3 m behind the spawn point (its Foundation point 1 m
    // ahead of it; or another piece where given), this process joined as its admin client, looking down.
    private static PlayerProcess JoinOverFloorPoint(out GameManager game, string piece = "Floor", float z = 1022f)
    {
        // This process hosts only long enough to write the save; a separate Player process then
        // loads it.
        string folder = NewSaveFolder();
        Game.Host();
        Game.Run("savepath " + folder);
        PlaceFloor(new Vector3(1025f, 0f, z), piece);
        Game.Run("saveserver a7floor");
        Assert.True(Game.StepUntil(() => Game.Logged("Writing to disk completed"), 20));
        int port = Game.NextPort();
        // addadmin with this process's Steam ID lets the client's "g" commands run on that server.
        PlayerProcess server = Game.Player("-batchmode", "-nographics", "-exec", "savepath " + folder + ";host " + port + " DiemensLand a7floor;addadmin " + Steamworks.SteamUser.GetSteamID().m_SteamID);
        Assert.True(server.WaitFor("Game state Ready -> Hosting", 60));
        // An out parameter cannot be used inside a lambda, so the waits below use the local copy.
        GameManager joined = game = Game.Start();
        Game.Run("connect 127.0.0.1:" + port);
        Assert.True(Game.StepUntil(() => joined.GameState == EGameState.ClientReady && joined.FocusedPlayer != null, 60));
        MainMenuEvents.Instance.Resume();
        Rewired.ReInput.SetAxis("LookY", -5f);
        Game.StepUntil(() => false, 2);
        Rewired.ReInput.SetAxis("LookY", 0f);
        return server;
    }

    // The hammer opens the browser on the first entry (a wood floor);
    // its ghost snaps to the saved floor's Foundation point and PrimaryFire builds a second floor there for 5 planks.
    // NextCategory (with the ConstructionMenu key held) moves the browser to the removal tool, which aims at the new
    // floors' collider on the client (the stand-in's hits carry no triangle, so the chunk's first piece is picked);
    // PrimaryFire removes that piece on the server and gives its planks back; NextCategory again cycles back to the floor.
    [Fact]
    public void HammerBuildsAFloorSnappedToAnotherAndTheRemovalToolTakesItBack()
    {
        GameManager game;
        using (PlayerProcess server = JoinOverFloorPoint(out game))
        {
            // The saved floor at z 1022 plus one 4 m floor gives the snapped position at z 1026.
            Vector3 point = new Vector3(1025f, 0f, 1026f);
            Game.Run("g " + (int)EItemCode.ConstructionHammer + " 1");
            Assert.True(Game.StepUntil(() => Count(EItemCode.ConstructionHammer) == 1, 20));
            Game.Run("g " + (int)EItemCode.WoodPlank + " 5");
            Assert.True(Game.StepUntil(() => Count(EItemCode.WoodPlank) == 5, 20));
            Game.Press("Hotbar1", 0.3f);
            ConstructionBrowserWindow browser = ConstructionBrowserWindow.Instance;
            Assert.True(Game.StepUntil(() => browser.IsOpen && Object.FindObjectOfType<ConstructionPrefabProxy>() != null, 20), "no browser or ghost");
            Assert.Equal("Floor//4x4/Wood", browser.CurrentIdentifier.ToString());
            // Exact equality holds only when the ghost has snapped, not while it follows the look
            // ray.
            Assert.True(Game.StepUntil(() => Object.FindObjectOfType<ConstructionPrefabProxy>().transform.position == point, 20), "no snap");

            Game.Press("PrimaryFire", 0.3f);
            StructureManager structure = ConstructionManager.Instance.GetStructureCellManager(point);
            // Five planks pay for the floor, so the count drops to 0 as the second piece appears.
            Assert.True(Game.StepUntil(() => structure.GetAttachmentCount() == 2 && Count(EItemCode.WoodPlank) == 0, 20));
            Assert.Contains(structure.DeploymentData, d => d.AttachmentPosition == point);

            // NextCategory moves the browser only while ConstructionMenu is held.
            Rewired.ReInput.SetButton("ConstructionMenu", true);
            Game.StepUntil(() => browser.IsShowing, 5);
            Game.Press("NextCategory", 0.3f);
            Game.StepUntil(() => browser.CurrentIdentifier.PrefabKey == "RemovalItem", 5);
            Rewired.ReInput.SetButton("ConstructionMenu", false);
            Assert.Equal("RemovalItem///", browser.CurrentIdentifier.ToString());
            Assert.True(Game.StepUntil(() => Object.FindObjectOfType<RemovalConstructionItemProxy>() != null, 20), "no removal tool");
            Game.StepUntil(() => false, 1);
            Game.Press("PrimaryFire", 0.3f);
            // Back to one piece and all 5 planks returned.
            Assert.True(Game.StepUntil(() => structure.GetAttachmentCount() == 1 && Count(EItemCode.WoodPlank) == 5, 20));

            Rewired.ReInput.SetButton("ConstructionMenu", true);
            Game.StepUntil(() => browser.IsShowing, 5);
            Game.Press("NextCategory", 0.3f);
            Assert.True(Game.StepUntil(() => browser.CurrentIdentifier.PrefabKey == "Floor", 5), "the prefab keys do not cycle");
            Rewired.ReInput.SetButton("ConstructionMenu", false);
            Assert.Equal("Floor//4x4/Wood", browser.CurrentIdentifier.ToString());
        }
    }

    // The C4 kit's piece (ConstructionPrefabWall ghost) sticks the C4 on a saved wall ahead; Use held arms it and
    // its explosion destroys the wall.
    [Fact]
    public void C4PlacedFromItsKitOnAWallIsArmedAndDestroysIt()
    {
        GameManager game;
        using (PlayerProcess server = JoinOverFloorPoint(out game, "Wall", 1027f))
        {
            StructureManager wall = ConstructionManager.Instance.GetStructureCellManager(new Vector3(1025f, 0f, 1027f));
            Assert.Equal(1, wall.GetAttachmentCount());
            // Look 0 keeps the view level so the C4 meets the wall ahead rather than the ground.
            ExplosiveDynamicClient c4 = PlaceKit<ExplosiveDynamicClient>(EItemCode.C4Explosive, 0f);
            // The C4 sits on the wall face, near the wall's z of 1027.
            Assert.InRange(c4.transform.position.z, 1026.5f, 1027.2f);
            Assert.True(DevicesTests.Hold("Use", () => c4.IsArmed));
            // The wall cell manager may be destroyed or merely emptied; either counts.
            Assert.True(Game.StepUntil(() => wall == null || wall.GetAttachmentCount() == 0, 15));
        }
    }
}
