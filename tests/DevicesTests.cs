using System.Linq;
using UnityEngine;
using Xunit;

public class DevicesTests
{
    // A stone pickaxe in hand (hotbar 1) before a rock the admin spawned ahead: held PrimaryFire swings it, the
    // server's swing mines the rock, and its loot (stone or iron ore) rolls into the holder's inventory before it breaks.
    [Fact]
    public void StonePickaxeHitsOnARockPutItsLootIntoTheInventory()
    {
        // Either stone or iron ore satisfies the loot check.
        Gather(EItemCode.StonePickaxe, "StoneNode", EItemCode.Stone, EItemCode.IronOre);
    }

    // A flint hatchet on a tree (the Shrubs spawner's Tree) chops wood into the holder's inventory.
    [Fact]
    public void HatchetHitsOnATreeGiveWood()
    {
        // Wood is passed twice because a tree yields only the one kind.
        Gather(EItemCode.StoneHatchet, "Tree", EItemCode.Wood, EItemCode.Wood);
    }

    private static void Gather(EItemCode tool, string prefab, EItemCode loot, EItemCode otherLoot)
    {
        GameManager game;
        using (PlayerProcess server = Game.JoinAsAdminClient(out game))
        {
            PlayerInventory inventory = game.FocusedPlayer.GetComponent<PlayerInventory>();
            Game.Run("g " + (int)tool + " 1");
            // The give goes through the server, so this waits for the tool to arrive.
            Assert.True(Game.StepUntil(() => inventory.CountItem((int)tool) == 1, 20));
            Game.Run("spawn " + prefab);
            ResourceNode node = null;
            // Only nodes within 6 m of the player count. That is the one the admin just spawned,
            // not the level's spawned rocks.
            Assert.True(Game.StepUntil(() => (node = Object.FindObjectsOfType<ResourceNode>().FirstOrDefault(n => Vector3.Distance(n.transform.position, inventory.transform.position) < 6f)) != null, 20));
            MainMenuEvents.Instance.Resume();
            Approach(node.transform);
            EquippedHandlerOwner hand = game.FocusedPlayer.GetComponent<EquippedHandlerOwner>();
            // The button is pressed with Press until the tool stays equipped, because a single
            // hotbar press may not stick.
            Assert.True(Press("Hotbar1", () => hand.GetEquippedItem() != null && hand.GetEquippedItem().Item.ItemId == (int)tool));
            Rewired.ReInput.SetButton("PrimaryFire", true);
            // The button is held, not pressed, so swings repeat. Either loot kind counts, within
            // 40 s.
            Assert.True(Game.StepUntil(() => inventory.CountItem((int)loot) + inventory.CountItem((int)otherLoot) > 0, 40));
            // The button is released before checking the node so no further swing can break it.
            Rewired.ReInput.SetButton("PrimaryFire", false);
            // The node must still be there, so the loot came from a swing that did not break it. A
            // destroyed node compares equal to null under Unity.
            Assert.True(node != null && node.gameObject.activeInHierarchy);
        }
    }

    [Fact]
    public void SleeperCommandsSetTheServerConfigOrExplain()
    {
        GameManager game = Game.Start();
        Game.Run("sleepersenabled 0");
        Game.Run("sleepernames 1");
        Assert.False(game.ServerConfig.SleepersEnabled);
        Assert.True(game.ServerConfig.SleeperNames);
        // An invalid value must log the command's usage.
        Game.Run("sleepersenabled x");
        Assert.True(Game.Logged("format is: sleepersenabled <0/1>"));
    }

    // A dedicated server (Player process) with this process as its admin client, joined and spawned.
    // Presses and releases a button until the condition holds and keeps holding (one press may only end the current
    // use; a window the client opens closes again when the server denies the use).
    internal static bool Press(string button, System.Func<bool> done)
    {
        // There are at most 4 rounds. Each holds the button for a full second, because StepUntil
        // on a false condition always runs its whole time. In the worst case this is about 16 s
        // before giving up.
        for (int attempt = 0; attempt < 4; attempt++)
        {
            Rewired.ReInput.SetButton(button, true);
            Game.StepUntil(() => false, 1);
            Rewired.ReInput.SetButton(button, false);
            // Success needs two things: done must hold within 2 s, and it must not turn false
            // again within the next second. The inner StepUntil returns true as soon as done
            // fails, so negating it rejects a use that the server reverses at once.
            if (Game.StepUntil(done, 2) && !Game.StepUntil(() => !done(), 1)) return true;
        }
        return false;
    }

    // A door spawned ahead of the player, who resumes from the menu and presses Use: the
    // client's AU reaches the server's BaseUsableDevice (touched by the server's raycast), DoorSingleServer toggles and
    // "DOP" opens it on the client; using it again closes it.
    [Fact]
    public void UsingADoorOpensItForTheClientAndClosesItAgain()
    {
        GameManager game;
        using (PlayerProcess server = Game.JoinAsAdminClient(out game))
        {
            Game.Run("spawn WoodDoor");
            DoorSingleClient door = null;
            Assert.True(Game.StepUntil(() => (door = Object.FindObjectOfType<DoorSingleClient>()) != null, 20));
            MainMenuEvents.Instance.Resume();
            Assert.True(Press("Use", () => door.IsOpen));
            // While the door is open its verb must read Close.
            Assert.Equal(EInteractionVerb.Close, door.GetComponent<BaseUsableDeviceClient>().DisplayData.InteractionVerb);
            Assert.True(Press("Use", () => !door.IsOpen));
        }
    }

    // The server's 20 Hz player tick raycasts from the player's view; a usable device in reach is touched.
    [Fact]
    public void ServerTouchesTheUsableThePlayerLooksAt()
    {
        PlayerProcess client;
        PlayerStatManager player = StatsTests.Join(out client);
        using (client)
        {
            // The door is placed 4 m along world +z from the player.
            GameObject door = HNetworkManager.Instance.NetInstantiate("WoodDoor", player.transform.position + new Vector3(0, 0, 4), Quaternion.identity, GameManager.GetSceneTime());
            var usable = door.GetComponent<BaseUsableDevice>();
            Assert.True(Game.StepUntil(() => usable.IsAllowed(player.InteractServer), 10));
        }
    }

    // A living player who disconnects leaves a sleeper holding their items; killing it drops them and
    // clears the sleeper from the identity. A client joined meanwhile is sent its naked ragdoll (NakedRagdoll, the pooled PlayerRagdoll).
    // Back, the player has his selected hotbar slot again: an item given to him lands in his hand.
    [Fact]
    public void DisconnectLeavesASleeperThatDropsTheItemsWhenKilled()
    {
        PlayerIdentity identity;
        SleeperCrate sleeper = DisconnectWithArrows("playerlootmode 3", out identity);
        Assert.Equal(5, sleeper.GetComponent<Inventory>().CountItem((int)EItemCode.Arrow));
        // STEAM_ID is set only while the other process is launched, which inherits this
        // environment. It is cleared right after so the reconnect below starts without it and is
        // matched back to identity.
        System.Environment.SetEnvironmentVariable("STEAM_ID", "76561197960265731");
        PlayerProcess other = Game.Player("-batchmode", "-exec", "connect 127.0.0.1:" + GameManager.Instance.ServerConfig.Port);
        System.Environment.SetEnvironmentVariable("STEAM_ID", null);
        using (other)
        {
            // The first player is gone, so this waits for the other client's player.
            Assert.True(Game.StepUntil(() => Object.FindObjectOfType<PlayerStatManager>() != null, 60));
            Game.StepUntil(() => false, 2);

            // This value is far beyond any health, so one call kills the sleeper.
            sleeper.GetComponent<EntityStats>().GetFluidEffect(EEntityFluidEffectType.Health).AddValue(-100000f, new EntityEffectSourceData(), false, false);
            Assert.True(Game.StepUntil(() => identity.Sleeper == null && (sleeper == null || !sleeper.gameObject.activeInHierarchy), 10));
            // The five arrows must turn up in some inventory after the death.
            Assert.Contains(Object.FindObjectsOfType<Inventory>(), i => i.CountItem((int)EItemCode.Arrow) == 5);
            Game.StepUntil(() => false, 2);
            // The other client's output is read under its lock.
            lock (other.Output) Assert.DoesNotContain(other.Output, l => l.Contains("Exception"));
        }
        using (Game.Player("-batchmode", "-exec", "connect 127.0.0.1:" + GameManager.Instance.ServerConfig.Port))
        {
            PlayerStatManager player = null;
            // The reconnect must be matched to the disconnected identity.
            Assert.True(Game.StepUntil(() => (player = Object.FindObjectsOfType<PlayerStatManager>().FirstOrDefault(p => p.AttachedIdentity == identity)) != null, 60));
            GlobalItemManager.Instance.GiveItem(EItemCode.StonePickaxe, 1, player.Storage);
            EquippedHandlerServer hand = player.GetComponent<EquippedHandlerServer>();
            Assert.True(Game.StepUntil(() => hand.GetEquippedItem() != null && hand.GetEquippedItem().Item.ItemId == (int)EItemCode.StonePickaxe, 10), "the pickaxe is not in the restored hotbar slot");
        }
    }

    // With sleepersenabled 0 a disconnecting player leaves a DisabledSleeper: it holds their items for their return
    // but has no stats to be hit.
    [Fact]
    public void WithSleepersDisabledADisconnectLeavesAnUnhittableSleeper()
    {
        PlayerIdentity identity;
        SleeperCrate sleeper = DisconnectWithArrows("sleepersenabled 0", out identity);
        // The sleeper has no EntityStats, so nothing can hit it.
        Assert.Null(sleeper.GetComponent<EntityStats>());
        Assert.Equal(5, sleeper.GetComponent<Inventory>().CountItem((int)EItemCode.Arrow));
    }

    // A joined player, after the console command, holds 5 arrows and disconnects: returns the sleeper the identity keeps.
    private static SleeperCrate DisconnectWithArrows(string command, out PlayerIdentity identity)
    {
        PlayerProcess client;
        PlayerStatManager player = StatsTests.Join(out client);
        Game.Run(command);
        GlobalItemManager.Instance.GiveItem(EItemCode.Arrow, 5, player.Storage);
        identity = GameManager.Instance.GetSession(player.networkView.owner).Identity;
        client.Dispose();
        SleeperCrate sleeper = null;
        Assert.True(Game.StepUntil(() => (sleeper = Object.FindObjectOfType<SleeperCrate>()) != null, 20));
        // The identity must hold this very sleeper.
        Assert.Same(sleeper, identity.Sleeper);
        return sleeper;
    }

    // Holds a button down until the condition holds, pressing again if the hold did not start a use.
    internal static bool Hold(string button, System.Func<bool> done)
    {
        for (int attempt = 0; attempt < 5; attempt++)
        {
            // This runs before every hold, the first one included.
            Game.Step(10);
            Rewired.ReInput.SetButton(button, true);
            // Unlike Press, the button is released as soon as done holds or 3 s pass. Success is
            // not re-checked afterwards.
            bool held = Game.StepUntil(done, 3);
            Rewired.ReInput.SetButton(button, false);
            if (held) return true;
        }
        return false;
    }

    // Walks the client's player up to a device the admin's "spawn" placed ahead (or nearer), then looks down at its centre from
    // the eyes (the client touches usables within 3 m of the eyes).
    internal static void Approach(Transform device, float near = 2.5f)
    {
        Transform player = GameManager.Instance.FocusedPlayer.transform;
        Rewired.ReInput.SetButton("MoveForwards", true);
        // Only the horizontal distance counts, so a device's height doesn't stop the walk. The
        // result is ignored: after 10 s the player stops wherever he is, and the asserts that
        // follow catch a device out of reach.
        Game.StepUntil(() => Vector2.Distance(new Vector2(player.position.x, player.position.z), new Vector2(device.position.x, device.position.z)) < near, 10);
        Rewired.ReInput.SetButton("MoveForwards", false);
        // The player settles for 0.2 s after release so the camera pivot has stopped before the
        // direction is measured.
        Game.StepUntil(() => false, 0.2);
        // This is the height component of the unit vector from the camera pivot to the device's
        // centre, which is the target Look turns to.
        Look((device.position - player.GetComponentInChildren<Assets.Scripts.Core.CamPivot>().transform.position).normalized.y);
    }

    // Tilts the client's view to the given height of its look direction (0 looks ahead, where the admin's "spawn" places
    // things). Frames at real time: a burst of fixed frames runs the client's clock ahead of the server's, whose ResetClock then
    // holds the client's ticks (and the input they sample) back for as long.
    internal static void Look(float y)
    {
        WorldItemInteractClient view = GameManager.Instance.FocusedPlayer.GetComponent<WorldItemInteractClient>();
        float sign = 1f;
        // There are at most 100 nudges. The loop stops once the look height is within 0.05 of y.
        for (int i = 0; i < 100 && Mathf.Abs(view.LookDirection.y - y) > 0.05f; i++)
        {
            float before = view.LookDirection.y;
            float want = before < y ? 1f : -1f;
            Rewired.ReInput.SetAxis("LookY", want * sign * 0.5f);
            int frame = Time.frameCount;
            // The axis is kept for at most one frame (1 s cap), so each nudge is a single frame's
            // turn.
            Game.StepUntil(() => Time.frameCount > frame, 1);
            Rewired.ReInput.SetAxis("LookY", 0f);
            // This 0.06 s of real time lets the nudge reach the server before the direction is
            // measured again.
            Game.StepUntil(() => false, 0.06);
            // A nudge that moved the view against the wanted direction flips the sign for every
            // later nudge, so the loop copes with either LookY polarity. For example, with want =
            // 1, before = 0.10 and an after value of 0.05, the product is -0.05, so the sign
            // flips.
            if ((view.LookDirection.y - before) * want < 0) sign = -sign;
        }
    }

    // The admin's client places a campfire from its kit and uses it: the CampfireWindow opens; lighting it
    // with no fuel is refused ("Insufficient Fuel"); a raw steak and iron ore dropped on its cooking slots stay as they are
    // while it is unlit; with a log dropped on its fuel slot it lights, burns the log and warms the player, and its own heat
    // (wood, 250) cooks the steak but leaves the ore; coal dropped on the fuel slot burns next (510) and smelts the ore into
    // shaped iron; the button puts it out again.
    [Fact]
    public void CampfireLitFromItsWindowCooksAndSmeltsAndWarmsThePlayer()
    {
        GameManager game;
        using (PlayerProcess server = Game.JoinAsAdminClient(out game))
        {
            PlayerInventory inventory = game.FocusedPlayer.GetComponent<PlayerInventory>();
            MainMenuEvents.Instance.Resume();
            CampfireMachine campfire = ConstructionTests.PlaceKit<CampfireMachine>(EItemCode.Campfire);
            foreach (EItemCode item in new[] { EItemCode.Wood, EItemCode.Coal, EItemCode.RawSteak, EItemCode.IronOre })
                Game.Run("g " + (int)item + " 1");
            Approach(campfire.transform);
            Assert.True(Press("Use", () => CampfireWindow.Instance.IsOpen));
            CampfireWindow window = CampfireWindow.Instance;
            window.TogglePower();
            Assert.True(Game.StepUntil(() => System.Array.Exists(Object.FindObjectsOfType<BaseAlert>(), a => a.AlertHash == "Alerts/Insufficient Fuel"), 5));
            Assert.False(campfire.GetPowered());

            Inventory storage = campfire.GetComponent<Inventory>();
            System.Action<ItemSlot, EItemCode> drop = (slot, item) =>
            {
                // Each drop first waits for the given item to reach the player's inventory.
                Assert.True(Game.StepUntil(() => inventory.CountItem((int)item) == 1, 10));
                // The item moves from the player's slot holding it into the window slot's own
                // storage slot.
                slot.Storage.MoveItem(inventory, slot.SlotNumber, ConstructionTests.Slot(inventory, item));
                Assert.True(Game.StepUntil(() => storage.CountItem((int)item) == 1, 5));
            };
            drop(window.StorageSlots[0], EItemCode.RawSteak);
            drop(window.StorageSlots[1], EItemCode.IronOre);
            // This must stay false: the steak lies for 10 s in the unlit fire and is not cooked.
            Assert.False(Game.StepUntil(() => storage.CountItem((int)EItemCode.RawSteak) == 0, 10));
            drop(window.FuelSlot, EItemCode.Wood);
            var heat = inventory.GetComponent<EntityStats>().GetFluidEffect(EEntityFluidEffectType.ExternalTemperature);
            // The baseline temperature is taken before lighting, so the rise below is the fire's.
            float cold = heat.GetValue();
            window.TogglePower();
            Assert.True(Game.StepUntil(() => campfire.GetPowered() && campfire.SmokeParticleSystem.isPlaying, 5));
            Assert.True(Game.StepUntil(() => storage.CountItem((int)EItemCode.Wood) == 0, 5));
            // The player must warm by more than 50 degrees over that baseline.
            Assert.True(Game.StepUntil(() => heat.GetValue() > cold + 50, 10));
            drop(window.FuelSlot, EItemCode.Coal);

            // On failure, the message reports the campfire temperature.
            Assert.True(WithoutCreatures(server, () => storage.CountItem(5) == 1, 60), "steak not cooked at " + campfire.Temperature);
            // The ore must still be there when the steak is done, so the wood's heat alone does
            // not smelt it.
            Assert.Equal(1, storage.CountItem((int)EItemCode.IronOre));
            Assert.True(WithoutCreatures(server, () => storage.CountItem((int)EItemCode.ShapedIron) == 1, 90), "ore not smelted at " + campfire.Temperature + ", health " + inventory.GetComponent<EntityStats>().GetFluidEffect(EEntityFluidEffectType.Health).GetValue());
            Assert.Equal(0, storage.CountItem((int)EItemCode.IronOre));

            window.TogglePower();
            Assert.True(Game.StepUntil(() => !campfire.GetPowered(), 5));
        }
    }

    // Steps until the condition holds, the admin's server console clearing the creatures every second meanwhile.
    internal static bool WithoutCreatures(PlayerProcess server, System.Func<bool> done, int seconds)
    {
        // Any stops at the first true round. Each round clears the four creature kinds and then
        // steps at most 1 s, so seconds is the whole budget. For example, 60 allows up to 60
        // rounds and 240 console commands.
        return Enumerable.Range(0, seconds).Any(_ =>
        {
            foreach (string creature in new[] { "AIB", "AIR", "AIS", "AIT" }) server.Send("destroyall " + creature);
            return Game.StepUntil(done, 1);
        });
    }

    // The lit campfire's heat falls off over its 6 m range: backed away to 5 m from it the player is warmed but unharmed (the wood's
    // 250 degrees only burn from 160 up); walked into the fire he burns.
    [Fact]
    public void ALitCampfireWarmsFromAFewMetresAwayAndBurnsThoseInIt()
    {
        GameManager game;
        using (PlayerProcess server = Game.JoinAsAdminClient(out game))
        {
            Game.Run("g " + (int)EItemCode.Wood + " 1");
            Game.Run("spawn Campfire");
            CampfireMachine campfire = null;
            Assert.True(Game.StepUntil(() => (campfire = Object.FindObjectOfType<CampfireMachine>()) != null, 20));
            MainMenuEvents.Instance.Resume();
            Approach(campfire.transform);
            Assert.True(Press("Use", () => CampfireWindow.Instance.IsOpen));
            PlayerInventory inventory = game.FocusedPlayer.GetComponent<PlayerInventory>();
            Inventory storage = campfire.GetComponent<Inventory>();
            Assert.True(Game.StepUntil(() => inventory.CountItem((int)EItemCode.Wood) == 1, 10));
            // This assumes the given log sits in the player's slot 0 and moves it to the
            // campfire's slot 0.
            storage.MoveItem(inventory, 0, 0);
            Assert.True(Game.StepUntil(() => storage.CountItem((int)EItemCode.Wood) == 1, 5));
            var heat = inventory.GetComponent<EntityStats>().GetFluidEffect(EEntityFluidEffectType.ExternalTemperature);
            var health = inventory.GetComponent<EntityStats>().GetFluidEffect(EEntityFluidEffectType.Health);
            float cold = heat.GetValue();
            CampfireWindow.Instance.TogglePower();
            Assert.True(Game.StepUntil(() => campfire.GetPowered(), 5));
            CampfireWindow.Instance.Close();

            Transform player = game.FocusedPlayer.transform;
            Rewired.ReInput.SetButton("MoveBackwards", true);
            // The 3D distance must exceed 4.9 m, within a 10 s cap.
            Game.StepUntil(() => Vector3.Distance(player.position, campfire.transform.position) > 4.9f, 10);
            Rewired.ReInput.SetButton("MoveBackwards", false);
            // At that distance the temperature must be both under 40 and over 5 above the
            // baseline.
            Assert.True(Game.StepUntil(() => heat.GetValue() < 40f && heat.GetValue() > cold + 5f, 10));
            // This must stay false: health remains at 100 for 6 s at that distance.
            Assert.False(Game.StepUntil(() => health.GetValue() < 100f, 6));

            // A near distance of 0.3 walks the player right into the fire.
            Approach(campfire.transform, 0.3f);
            Assert.True(Game.StepUntil(() => health.GetValue() < 100f, 10));
        }
    }

    // A fridge ahead of the admin's client opens the GenericFuelMachineWindow (its coolant slot and two
    // bars); switched on with 2 coolant in slot 0 and a raw steak in slot 1 it burns one coolant (the next only after
    // 1/speed = 555 s), brings its inside down to its RefrigerationTemperature (-20) and freezes the steak after its
    // 120 s while the player stays at it unharmed (its chill is gone at the 2.4 m he uses it from); switched off it warms
    // again. The admin's server console clears the creatures every second meanwhile.
    [Fact]
    public void FridgeSwitchedOnFromItsWindowBurnsCoolantAndFreezesASteak()
    {
        GameManager game;
        using (PlayerProcess server = Game.JoinAsAdminClient(out game))
        {
            PlayerInventory inventory = game.FocusedPlayer.GetComponent<PlayerInventory>();
            Game.Run("g " + (int)EItemCode.CrudeCoolant + " 2");
            Game.Run("g " + (int)EItemCode.RawSteak + " 1");
            Assert.True(Game.StepUntil(() => inventory.CountItem((int)EItemCode.CrudeCoolant) == 2 && inventory.CountItem((int)EItemCode.RawSteak) == 1, 10));
            Game.Run("spawn Fridge");
            FridgeMachine fridge = null;
            Assert.True(Game.StepUntil(() => (fridge = Object.FindObjectOfType<FridgeMachine>()) != null, 20));
            MainMenuEvents.Instance.Resume();
            Approach(fridge.transform);
            GenericFuelMachineWindow window = GenericFuelMachineWindow.Instance;
            Assert.True(Press("Use", () => window.IsOpen));
            MachineDisplayBar[] bars = window.BarContainer.GetComponentsInChildren<MachineDisplayBar>();
            Assert.Equal(2, bars.Length);

            Inventory storage = fridge.GetComponent<Inventory>();
            // This finds the first inventory slot holding that item. It throws if there is none.
            System.Func<EItemCode, int> slotOf = code => Enumerable.Range(0, inventory.Capacity).First(i => inventory.GetSlot(i) != null && inventory.GetSlot(i).Item.ItemId == (int)code);
            storage.MoveItem(inventory, 0, slotOf(EItemCode.CrudeCoolant));
            storage.MoveItem(inventory, 1, slotOf(EItemCode.RawSteak));
            Assert.True(Game.StepUntil(() => storage.CountItem((int)EItemCode.CrudeCoolant) == 2 && storage.CountItem((int)EItemCode.RawSteak) == 1, 5));
            var health = inventory.GetComponent<EntityStats>().GetFluidEffect(EEntityFluidEffectType.Health);
            window.TogglePower();
            // Switching on burns the first of the 2 coolant at once, leaving 1.
            Assert.True(Game.StepUntil(() => fridge.GetPowered() && storage.CountItem((int)EItemCode.CrudeCoolant) == 1, 5));
            // The first bar must fall below -19, close to the fridge's -20.
            Assert.True(WithoutCreatures(server, () => bars[0].Slider.value < -19f, 60));

            // The player stays at the open fridge, unharmed, while the steak freezes.
            Assert.True(WithoutCreatures(server, () => health.GetValue() < 100f || storage.CountItem((int)EItemCode.FrozenRawSteak) == 1, 150));
            Assert.Equal(100f, health.GetValue());
            Assert.Equal(0, storage.CountItem((int)EItemCode.RawSteak));
            // The second coolant must still be unburnt when the steak is frozen.
            Assert.Equal(1, storage.CountItem((int)EItemCode.CrudeCoolant));
            window.TogglePower();
            Assert.True(Game.StepUntil(() => !fridge.GetPowered(), 5));
            // Once switched off, the inside must warm past -10 within 20 s.
            Assert.True(Game.StepUntil(() => bars[0].Slider.value > -10f, 20));
        }
    }

    // The drill kit in hand (hotbar 1) places its ghost on the ground and PrimaryFire deploys a drill; used, it opens
    // the GenericFuelMachineWindow; switched on with a log in its fuel slot it rolls its loot into its storage every
    // SpawnTime s and stops when the log is burnt.
    [Fact]
    public void DrillPlacedFromItsKitDrillsLootUntilItsFuelRunsOut()
    {
        GameManager game;
        using (PlayerProcess server = Game.JoinAsAdminClient(out game))
        {
            PlayerInventory inventory = game.FocusedPlayer.GetComponent<PlayerInventory>();
            Game.Run("g " + (int)EItemCode.AutomaticDrill + " 1");
            Assert.True(Game.StepUntil(() => inventory.CountItem((int)EItemCode.AutomaticDrill) == 1, 20));
            Game.Run("g " + (int)EItemCode.Wood + " 1");
            MainMenuEvents.Instance.Resume();
            // Selecting the kit must bring up its placement ghost.
            Assert.True(Press("Hotbar1", () => Object.FindObjectOfType<ConstructionPrefabProxy>() != null));
            // The view is tilted down so the ghost lands on the ground ahead. The next second lets
            // it settle.
            Look(-0.6f);
            Game.StepUntil(() => false, 1);
            DrillMachine drill = null;
            Assert.True(Press("PrimaryFire", () => (drill = Object.FindObjectOfType<DrillMachine>()) != null));
            // Placing the drill must use the kit up.
            Assert.True(Game.StepUntil(() => inventory.CountItem((int)EItemCode.AutomaticDrill) == 0, 10));

            Approach(drill.transform);
            GenericFuelMachineWindow window = GenericFuelMachineWindow.Instance;
            Assert.True(Press("Use", () => window.IsOpen));
            Inventory storage = drill.GetComponent<Inventory>();
            // The log goes in slot 0, the fuel slot, which the loot check below skips.
            storage.MoveItem(inventory, 0, Enumerable.Range(0, inventory.Capacity).First(i => inventory.GetSlot(i) != null && inventory.GetSlot(i).Item.ItemId == (int)EItemCode.Wood));
            Assert.True(Game.StepUntil(() => storage.CountItem((int)EItemCode.Wood) == 1, 5));
            window.TogglePower();
            Assert.True(Game.StepUntil(() => drill.GetPowered() && storage.CountItem((int)EItemCode.Wood) == 0, 5));
            // Loot may land in any slot from 1 to Capacity - 1.
            Assert.True(Game.StepUntil(() => Enumerable.Range(1, storage.Capacity - 1).Any(i => storage.GetSlot(i) != null), 15));
            // The log must burn out and the drill stop within 45 s.
            Assert.True(Game.StepUntil(() => !drill.GetPowered(), 45));
        }
    }

    // The level's wild spawners on a listening server: the MultiSpawner waits out its InitialWaitTime, then puts stone
    // nodes on its GroundMarker ground, up to its limit; the ResourceSpawner spawns its trees there; the
    // SpawnerGroup spawns through its child once its wait and interval have passed, up to its limit of one.
    [Fact]
    public void WildSpawnersFillTheirMarkedGroundAfterTheirInitialWait()
    {
        Game.Host();
        MultiSpawner rocks = Object.FindObjectOfType<MultiSpawner>();
        ResourceSpawner shrubs = Object.FindObjectOfType<ResourceSpawner>();
        System.Func<int> nodes = () => rocks.GetComponentsInChildren<ResourceNode>().Length;
        // For the first 3 s there must be no nodes yet.
        Assert.False(Game.StepUntil(() => nodes() > 0, 3));
        Assert.True(Game.StepUntil(() => nodes() == rocks.SpawnedLimit, 30));
        // A further 3 s must not push the count past SpawnedLimit.
        Assert.False(Game.StepUntil(() => nodes() > rocks.SpawnedLimit, 3));
        // Every node must lie within 40 m of the first spawn's position.
        Assert.All(rocks.GetComponentsInChildren<ResourceNode>(), n => Assert.InRange(Vector3.Distance(n.transform.position, rocks.Spawns[0].Position), 0f, 40f));
        Assert.True(Game.StepUntil(() => shrubs.GetComponentsInChildren<ResourceNode>().Length == 4, 5));
        SpawnerGroup group = Object.FindObjectOfType<SpawnerGroup>();
        // The group must reach exactly one node.
        Assert.True(Game.StepUntil(() => group.GetComponentsInChildren<ResourceNode>().Length == 1, 10));
        // It must then stay at one for another 6 s.
        Assert.False(Game.StepUntil(() => group.GetComponentsInChildren<ResourceNode>().Length > 1, 6));
    }

    // A planted owrong on a listening server cannot be gathered until its MaxGrowthTime has passed (game time,
    // checked on its slow update), then offers Gather; killed, it is removed.
    [Fact]
    public void PlantRipensAfterItsGrowthTimeAndIsRemovedWhenKilled()
    {
        Game.Host();
        GameObject plant = HNetworkManager.Instance.NetInstantiate("Owrong", new Vector3(1100, 0, 1100), Quaternion.identity, GameManager.GetSceneTime());
        var usable = plant.GetComponent<GrowingPlantUsable>();
        float planted = Time.time;
        // Each step advances 2 s, with a 5 ms sleep between steps. The trailing 2 s of stepping
        // lets the slow update apply the new age before DisplayData is read.
        System.Action<float> grow = until => { while (Time.time < planted + until) { PlayerLoop.Step(2f); System.Threading.Thread.Sleep(5); } Game.StepUntil(() => false, 2); };
        // The marks at 590 s and 610 s after planting must fall on either side of the plant's
        // MaxGrowthTime for both asserts to hold.
        grow(590f);
        Assert.Equal(EInteractionBlockedReason.NotRipeYet, usable.DisplayData.BlockedReason);
        grow(610f);
        Assert.Equal(EInteractionBlockedReason.None, usable.DisplayData.BlockedReason);
        Assert.Equal(EInteractionVerb.Gather, usable.DisplayData.InteractionVerb);

        plant.GetComponent<EntityStats>().GetFluidEffect(EEntityFluidEffectType.Health).AddValue(-1000f, new EntityEffectSourceData(), false, false);
        Assert.True(Game.StepUntil(() => plant == null || !plant.activeInHierarchy, 5));
    }

    // A raid drill ahead of the admin's client: used, it opens the RaidDrillWindow; its power button without
    // fuel is refused; with gasoline in its fuel slot it starts ("RaidDrillTogglePower"), the target RPM slider sets its
    // speed ("SetTargetRPM") and the server's state ("RaidDrillUpdateStateClient") shows it burning fuel, spinning at
    // that RPM and heating up; the button stops it again.
    [Fact]
    public void RaidDrillStartedFromItsWindowSpinsAtTheTargetRpm()
    {
        GameManager game;
        using (PlayerProcess server = Game.JoinAsAdminClient(out game))
        {
            PlayerInventory inventory = game.FocusedPlayer.GetComponent<PlayerInventory>();
            Game.Run("g " + (int)EItemCode.Gasoline + " 1");
            Game.Run("spawn RaidDrill");
            RaidDrillMachineClient drill = null;
            Assert.True(Game.StepUntil(() => (drill = Object.FindObjectOfType<RaidDrillMachineClient>()) != null, 20));
            MainMenuEvents.Instance.Resume();
            Approach(drill.transform);
            RaidDrillWindow window = RaidDrillWindow.Instance;
            Assert.True(Press("Use", () => window.IsOpen));
            window.TogglePowered();
            Assert.True(Game.StepUntil(() => System.Array.Exists(Object.FindObjectsOfType<BaseAlert>(), a => a.AlertHash == "Alerts/Insufficient Fuel"), 5));
            Assert.False(drill.GetPowered());

            Inventory storage = drill.GetComponent<Inventory>();
            Assert.True(Game.StepUntil(() => inventory.CountItem((int)EItemCode.Gasoline) == 1, 10));
            storage.MoveItem(inventory, 0, Enumerable.Range(0, inventory.Capacity).First(i => inventory.GetSlot(i) != null && inventory.GetSlot(i).Item.ItemId == (int)EItemCode.Gasoline));
            Assert.True(Game.StepUntil(() => storage.CountItem((int)EItemCode.Gasoline) == 1, 5));
            window.TogglePowered();
            // The drill runs only if fuel consumption is scheduled and the gasoline has gone from
            // the slot.
            Assert.True(Game.StepUntil(() => drill.GetPowered() && drill.NextFuelConsumption > 0 && storage.CountItem((int)EItemCode.Gasoline) == 0, 5));
            // Setting the value raises the slider's onValueChanged, as a drag would.
            window.TargetRPMSlider.GetComponent<UnityEngine.UI.Slider>().value = 60f;
            // The drill must reach 55 of the 60 target RPM and be warmer than 0.
            Assert.True(Game.StepUntil(() => drill.TargetRpm == 60f && drill.RPM > 55f && drill.Temperature > 0f, 10));
            window.TogglePowered();
            Assert.True(Game.StepUntil(() => !drill.GetPowered(), 5));
        }
    }

    // A raid drill destroyed on a listening server falls apart: its bit, motor and base drop beside it, and it goes.
    [Fact]
    public void DestroyedRaidDrillDropsItsPartsAndGoes()
    {
        Game.Host();
        GameObject drill = HNetworkManager.Instance.NetInstantiate("RaidDrill", new Vector3(1100, 0, 1100), Quaternion.identity, GameManager.GetSceneTime());
        // The drill gets these steps before it is killed.
        Game.Step(3);
        drill.GetComponent<EntityStats>().GetFluidEffect(EEntityFluidEffectType.Health).AddValue(-100000f, new EntityEffectSourceData(), false, false);
        Assert.True(Game.StepUntil(() => drill == null || !drill.activeInHierarchy, 5));
        var dropped = Object.FindObjectsOfType<WorldItemUsableServer>().Select(w => w.GetComponent<Inventory>().GetSlot(0).Item.ItemId).ToList();
        Assert.Contains((int)EItemCode.RaidDrillBit, dropped);
        Assert.Contains((int)EItemCode.RaidDrillMotor, dropped);
        Assert.Contains((int)EItemCode.RaidDrillBase, dropped);
    }

    // With a player on, the level's LootSpawner (after its InitialWaitTime) puts a loot cache, filled from its loot
    // config, on the ground under each of its LootSpawnPoints, one per point and no more than its limit.
    [Fact]
    public void LootSpawnerPutsFilledCachesAtItsSpawnPointsOncePlayersAreOn()
    {
        PlayerProcess client;
        StatsTests.Join(out client);
        using (client)
        {
            LootSpawner spawner = Object.FindObjectOfType<LootSpawner>();
            System.Func<Inventory[]> caches = () => spawner.GetComponentsInChildren<Inventory>();
            // For 30 s there must be no caches, which covers its InitialWaitTime.
            Assert.False(Game.StepUntil(() => caches().Length > 0, 30));
            // Exactly two caches must appear, one per spawn point.
            Assert.True(Game.StepUntil(() => caches().Length == 2, 60));
            Assert.False(Game.StepUntil(() => caches().Length > 2, 3));
            Assert.All(caches(), c => Assert.True(c.CountItem((int)EItemCode.Stone) > 0));
            // Being more than 3 m apart shows the two caches sit at different points.
            Assert.True(Vector3.Distance(caches()[0].transform.position, caches()[1].transform.position) > 3f);
            // Adding an item to a cache must not make its slow update throw over the next 3 s.
            GlobalItemManager.Instance.GiveItem(EItemCode.IronOre, 1, caches()[0]);
            Game.StepUntil(() => false, 3);
            Assert.False(Game.Logged("Exception in SlowUpdate"));
        }
    }

    // Owrong seeds in hand (hotbar 1) plant an owrong on the ground ahead (PrimaryFire); the client shows
    // its first stage, then each in turn, the last (ripe) once MaxGrowthTime has passed on its clock (stepped fast here).
    [Fact]
    public void SeedsPlantAnOwrongThatShowsItsStagesAsItGrows()
    {
        GameManager game;
        using (PlayerProcess server = Game.JoinAsAdminClient(out game))
        {
            PlayerInventory inventory = game.FocusedPlayer.GetComponent<PlayerInventory>();
            Game.Run("g " + (int)EItemCode.OwrongSeeds + " 1");
            Assert.True(Game.StepUntil(() => inventory.CountItem((int)EItemCode.OwrongSeeds) == 1, 20));
            MainMenuEvents.Instance.Resume();
            Assert.True(Press("Hotbar1", () => Object.FindObjectOfType<ConstructionPrefabProxy>() != null));
            Look(-0.6f);
            Game.StepUntil(() => false, 1);
            GrowingPlantClient plant = null;
            Assert.True(Press("PrimaryFire", () => (plant = Object.FindObjectOfType<GrowingPlantClient>()) != null));
            Assert.True(Game.StepUntil(() => inventory.CountItem((int)EItemCode.OwrongSeeds) == 0, 10));
            Assert.True(plant.Stages[0].activeSelf && !plant.Stages[2].activeSelf);
            float planted = Time.time;
            foreach (int stage in new[] { 1, 2 })
            {
                // Stage 1 is due 450 s after planting and stage 2 after 750 s (150 + 300 × stage).
                // Each loop step advances 1 s.
                while (Time.time < planted + 150f + 300f * stage) { PlayerLoop.Step(1f); System.Threading.Thread.Sleep(2); }
                // Another 2 s of real stepping lets the client's stage switch show before the
                // check.
                Game.StepUntil(() => false, 2);
                Assert.True(plant.Stages[stage].activeSelf && !plant.Stages[stage - 1].activeSelf);
            }
        }
    }

    // C4 ahead of the admin's client: holding Use arms it (the client starts beeping and drops the
    // interaction); holding Use again defuses it, which removes it and gives the C4 back. Another one, armed and left,
    // explodes on time (a pooled C4 comes back disarmed).
    [Fact]
    public void HeldUseArmsC4WhichExplodesOnTimeOrIsDefusedBackIntoTheInventory()
    {
        GameManager game;
        using (PlayerProcess server = Game.JoinAsAdminClient(out game))
        {
            PlayerInventory inventory = game.FocusedPlayer.GetComponent<PlayerInventory>();
            MainMenuEvents.Instance.Resume();
            for (int round = 0; round < 2; round++)
            {
                // Each round starts looking straight ahead, where spawn places the C4, undoing the
                // previous round's Approach.
                Look(0f);
                Game.Run("spawn C4Dynamic");
                ExplosiveDynamicClient c4 = null;
                Assert.True(Game.StepUntil(() => (c4 = Object.FindObjectOfType<ExplosiveDynamicClient>()) != null, 20));
                Approach(c4.transform);
                Assert.True(Hold("Use", () => c4.IsArmed));
                // The light is the beeping the client starts once the C4 is armed.
                Assert.True(Game.StepUntil(() => c4.Light.enabled, 2));
                if (round == 0)
                {
                    Assert.True(Hold("Use", () => c4 == null || !c4.gameObject.activeInHierarchy));
                    Assert.True(Game.StepUntil(() => inventory.CountItem((int)EItemCode.C4Explosive) == 1, 5));
                }
                else
                {
                    // The armed C4 must survive 5 s and then be gone within the next 6 s.
                    Assert.False(Game.StepUntil(() => c4 == null || !c4.gameObject.activeInHierarchy, 5));
                    Assert.True(Game.StepUntil(() => c4 == null || !c4.gameObject.activeInHierarchy, 6));
                    // The count is still 1, from round 0's defuse. The exploded C4 gives nothing
                    // back.
                    Assert.Equal(1, inventory.CountItem((int)EItemCode.C4Explosive));
                }
            }
        }
    }

    // A sign ahead of the admin's client: using it opens the SignWindow; the label typed there is sent when the
    // window closes and shows on the sign; a label over 100 characters is refused.
    [Fact]
    public void SignWindowSetsTheLabelUpTo100Characters()
    {
        GameManager game;
        using (PlayerProcess server = Game.JoinAsAdminClient(out game))
        {
            Game.Run("spawn Sign");
            SignProxy sign = null;
            Assert.True(Game.StepUntil(() => (sign = Object.FindObjectOfType<SignProxy>()) != null, 20));
            MainMenuEvents.Instance.Resume();
            Approach(sign.transform);
            // The second label is one character over the 100 limit and must be refused.
            foreach (string label in new[] { "Keep out", new string('x', 101) })
            {
                Assert.True(Press("Use", () => SignWindow.Instance.IsOpen));
                SignWindow.Instance.LabelEdit.text = label;
                SignWindow.Instance.Close();
                // The result is ignored on purpose. For the 101-character label the full 5 s runs
                // out, and the label must still read "Keep out" afterwards.
                Game.StepUntil(() => sign.Label == label, 5);
                Assert.Equal("Keep out", sign.Label);
                Assert.True(sign.LabelContainer.activeSelf);
            }
        }
    }

    // A poison trap ahead of the admin's client, hit with a flint hatchet (hotbar 1, held PrimaryFire) until it dies:
    // its death poisons the player who killed it beside it (the client's own Toxin rises) and the trap goes.
    [Fact]
    public void PoisonTrapPoisonsThePlayerWhoSetsItOffAndGoes()
    {
        GameManager game;
        using (PlayerProcess server = Game.JoinAsAdminClient(out game))
        {
            GameObject trap = ApproachWith(game, EItemCode.StoneHatchet, "PoisonTrap", 1.8f);
            IEntityFluidEffect toxin = game.FocusedPlayer.GetComponent<EntityStats>().GetFluidEffect(EEntityFluidEffectType.Toxin);
            Assert.Equal(0f, toxin.GetValue());
            Rewired.ReInput.SetButton("PrimaryFire", true);
            Assert.True(Game.StepUntil(() => trap == null || !trap.activeInHierarchy, 20));
            Rewired.ReInput.SetButton("PrimaryFire", false);
            Assert.True(Game.StepUntil(() => toxin.GetValue() > 0f, 5));
            // Neither this process's log nor the server's may show an exception.
            Assert.False(Game.Logged("Exception"));
            lock (server.Output) Assert.DoesNotContain(server.Output, l => l.Contains("Exception"));
        }
    }

    // The admin's client is given a tool, walks up to the prefab it spawns ahead and takes the tool in hand (hotbar 1).
    private static GameObject ApproachWith(GameManager game, EItemCode tool, string prefab, float near)
    {
        PlayerInventory inventory = game.FocusedPlayer.GetComponent<PlayerInventory>();
        Game.Run("g " + (int)tool + " 1");
        Assert.True(Game.StepUntil(() => inventory.CountItem((int)tool) == 1, 20));
        Game.Run("spawn " + prefab);
        GameObject target = null;
        // The spawned object is found by its clone's name, the prefab name followed by
        // "Proxy(Clone)".
        Assert.True(Game.StepUntil(() => (target = GameObject.Find(prefab + "Proxy(Clone)")) != null, 20));
        MainMenuEvents.Instance.Resume();
        Approach(target.transform, near);
        EquippedHandlerOwner hand = game.FocusedPlayer.GetComponent<EquippedHandlerOwner>();
        // Any equipped item counts here.
        Assert.True(Press("Hotbar1", () => hand.GetEquippedItem() != null));
        return target;
    }

    // A spawner trap ahead of the client's player, who walks into it once its InitialWaitTime has passed:
    // the server's TrapTriggerServer fires SpawnerTrapServer, which spawns its prefab (a rock) and removes the trap.
    [Fact]
    public void WalkingIntoASpawnerTrapSpawnsItsPrefabAndRemovesTheTrap()
    {
        GameManager game;
        using (PlayerProcess server = Game.JoinAsAdminClient(out game))
        {
            Game.Run("spawn SpawnerTrap");
            GameObject trap = null;
            Assert.True(Game.StepUntil(() => (trap = GameObject.Find("SpawnerTrapProxy(Clone)")) != null, 20));
            Vector3 at = trap.transform.position;
            // These 2 s let the trap's InitialWaitTime pass before the player walks in.
            Game.StepUntil(() => false, 2);
            MainMenuEvents.Instance.Resume();
            Rewired.ReInput.SetButton("MoveForwards", true);
            // The rock must appear within about 0.32 m of the trap (sqrt 0.1).
            Assert.True(Game.StepUntil(() => Object.FindObjectsOfType<ResourceNode>().Any(r => (r.transform.position - at).sqrMagnitude < 0.1f), 10));
            Rewired.ReInput.SetButton("MoveForwards", false);
            Assert.True(Game.StepUntil(() => trap == null || !trap.activeInHierarchy, 5));
        }
    }

    // A trap whose trigger a player is already inside when it appears ignores that entry (InitialWaitTime).
    [Fact]
    public void TrapIgnoresAPlayerAlreadyInsideWhenItAppears()
    {
        PlayerProcess client;
        PlayerStatManager player = StatsTests.Join(out client);
        using (client)
        {
            // The trap appears on the player's own position, so he is inside its trigger from the
            // start.
            GameObject trap = HNetworkManager.Instance.NetInstantiate("SpawnerTrap", player.transform.position, Quaternion.identity, GameManager.GetSceneTime());
            Game.StepUntil(() => false, 2);
            Assert.False(trap.GetComponent<SpawnerTrapServer>().Triggered);
        }
    }

    // A Medusa vine ahead of the admin's client, hit with a stone pickaxe (hotbar 1, held PrimaryFire): the vine hits
    // the player back at once (the client's own health falls).
    [Fact]
    public void MedusaVineHitsBackThePlayerWhoHitsIt()
    {
        GameManager game;
        using (PlayerProcess server = Game.JoinAsAdminClient(out game))
        {
            GameObject vine = ApproachWith(game, EItemCode.StonePickaxe, "MedusaVine", 2f);
            IEntityFluidEffect health = game.FocusedPlayer.GetComponent<EntityStats>().GetFluidEffect(EEntityFluidEffectType.Health);
            float before = health.GetValue();
            Rewired.ReInput.SetButton("PrimaryFire", true);
            // A hit back must take more than 5 health.
            Assert.True(Game.StepUntil(() => health.GetValue() < before - 5f, 10));
            Rewired.ReInput.SetButton("PrimaryFire", false);
            Assert.False(Game.Logged("Exception"));
            lock (server.Output) Assert.DoesNotContain(server.Output, l => l.Contains("Exception"));
        }
    }

    // A Medusa vine at the player's feet on a listening server (no creatures about, as its growth is stepped fast):
    // its trigger and poison zone stay off until it is ripe (MaxGrowthTime, game time), then the player inside is hit and poisoned.
    [Fact]
    public void MedusaVineOnceRipeHitsAndPoisonsThePlayerTouchingIt()
    {
        PlayerProcess client;
        PlayerStatManager player = StatsTests.Join(out client);
        using (client)
        {
            // The creature director is removed so nothing spawns during the long fast-stepped
            // growth.
            Object.Destroy(Object.FindObjectOfType<CreatureSpawnDirector>().gameObject);
            HNetworkManager.Instance.NetInstantiate("MedusaVine", player.transform.position, Quaternion.identity, GameManager.GetSceneTime());
            float planted = Time.time;
            IEntityFluidEffect toxin = player.Stats.GetFluidEffect(EEntityFluidEffectType.Toxin);
            // Only exact "Applying hitback" lines count. The log is read under its lock.
            System.Func<int> hits = () => { lock (Game.Log) return Game.Log.Count(l => l == "Applying hitback"); };
            // Time is stepped in 0.5 s steps up to 590 s after planting, when the vine must still
            // be harmless.
            while (Time.time < planted + 590f) { PlayerLoop.Step(0.5f); System.Threading.Thread.Sleep(1); }
            Game.StepUntil(() => false, 2);
            Assert.Equal(0, hits());
            Assert.Equal(0f, toxin.GetValue());
            while (Time.time < planted + 610f) { PlayerLoop.Step(0.5f); System.Threading.Thread.Sleep(1); }
            // Exactly one hitback is allowed once the vine is ripe.
            Assert.True(Game.StepUntil(() => hits() == 1 && toxin.GetValue() > 0f, 5));
            Assert.False(Game.Logged("Exception"));
            lock (client.Output) Assert.DoesNotContain(client.Output, l => l.Contains("Exception"));
        }
    }

    // The raid drill kit in hand (hotbar 1) puts its ghost on the wall looked at (a door's leaf ahead) and
    // PrimaryFire deploys a raid drill there, facing into the wall; the kit is used up.
    [Fact]
    public void RaidDrillKitPlacesADrillFacingTheWallLookedAt()
    {
        GameManager game;
        using (PlayerProcess server = Game.JoinAsAdminClient(out game))
        {
            PlayerInventory inventory = game.FocusedPlayer.GetComponent<PlayerInventory>();
            Game.Run("g " + (int)EItemCode.RaidDrill + " 1");
            Assert.True(Game.StepUntil(() => inventory.CountItem((int)EItemCode.RaidDrill) == 1, 20));
            Game.Run("spawn WoodDoor");
            DoorSingleClient door = null;
            Assert.True(Game.StepUntil(() => (door = Object.FindObjectOfType<DoorSingleClient>()) != null, 20));
            MainMenuEvents.Instance.Resume();
            Approach(door.transform);
            Assert.True(Press("Hotbar1", () => Object.FindObjectOfType<ConstructionPrefabProxy>() != null));
            // One second is stepped so the ghost settles on the door leaf before placing.
            Game.StepUntil(() => false, 1);
            RaidDrillMachineClient drill = null;
            Assert.True(Press("PrimaryFire", () => (drill = Object.FindObjectOfType<RaidDrillMachineClient>()) != null));
            Assert.True(Game.StepUntil(() => inventory.CountItem((int)EItemCode.RaidDrill) == 0, 10));
            Vector3 away = drill.transform.position - inventory.transform.position;
            // The drill's forward must point away from the player, in the horizontal plane, within
            // about 45 degrees (a dot product above 0.7).
            Assert.True(Vector3.Dot(drill.transform.forward, new Vector3(away.x, 0f, away.z).normalized) > 0.7f);
        }
    }

    // A player killed with playerlootmode 3 leaves a cache of their items; back from the respawn, using it
    // opens the RemoteStorage window with a slot per cache slot; a quick-move (AutoEquip click) on the arrows' slot
    // takes them back, and the emptied cache goes.
    [Fact]
    public void DeathCacheOpensInTheRemoteStorageWindowAndGivesItsItemsBack()
    {
        GameManager game;
        using (PlayerProcess server = Game.JoinAsAdminClient(out game))
        {
            PlayerInventory inventory = game.FocusedPlayer.GetComponent<PlayerInventory>();
            Game.Run("playerlootmode 3");
            Game.Run("g " + (int)EItemCode.Arrow + " 5");
            Assert.True(Game.StepUntil(() => inventory.CountItem((int)EItemCode.Arrow) == 5, 20));
            Game.Run("kill");
            Inventory cache = null;
            Assert.True(Game.StepUntil(() => (cache = Object.FindObjectsOfType<Inventory>().FirstOrDefault(i => i.name.StartsWith("WorldItemCache"))) != null, 20));
            CanvasGroup timer = RespawnTimer.Instance.GetComponent<CanvasGroup>();
            // The respawn timer shows and then hides again, marking the respawn as done.
            Assert.True(Game.StepUntil(() => timer.alpha == 1f, 20));
            Assert.True(Game.StepUntil(() => timer.alpha == 0f, 40));
            Game.StepUntil(() => false, 2);
            MainMenuEvents.Instance.Resume();
            Rewired.ReInput.SetButton("MoveBackwards", true);
            // The player backs off over 3 m (9 squared) so Approach has room to walk up again.
            Game.StepUntil(() => (inventory.transform.position - cache.transform.position).sqrMagnitude > 9f, 10);
            Rewired.ReInput.SetButton("MoveBackwards", false);
            Approach(cache.transform);
            // Approach aims at the cache's centre; this tilt sets the final view used to open it.
            Look(-0.55f);
            // The window instance is looked up once and reused below.
            RemoteStorageWindow window = RemoteStorageWindow.Instance;
            Assert.True(Press("Use", () => window.IsOpen));
            ItemSlot slot = null;
            Assert.True(Game.StepUntil(() => (slot = window._itemSlots.Select(s => s.GetComponent<ItemSlot>()).FirstOrDefault(s => s.gameObject.activeSelf && s.Item != null && s.Item.Item.ItemId == (int)EItemCode.Arrow)) != null, 10));
            // The window shows exactly one active slot per cache slot.
            Assert.Equal(cache.Capacity, window._itemSlots.Count(s => s.activeSelf));
            Rewired.ReInput.SetButton("AutoEquip", true);
            // A pointer id of -1 is Unity's left mouse button. AutoEquip is held so the click
            // counts as a quick move.
            slot.OnPointerUp(new UnityEngine.EventSystems.PointerEventData(null) { pointerId = -1 });
            Rewired.ReInput.SetButton("AutoEquip", false);
            Assert.True(Game.StepUntil(() => inventory.CountItem((int)EItemCode.Arrow) == 5, 10));
            // The emptied cache must go.
            Assert.True(Game.StepUntil(() => cache == null || !cache.gameObject.activeInHierarchy, 10));
        }
    }
}
