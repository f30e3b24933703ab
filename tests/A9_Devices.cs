using System.Linq;
using UnityEngine;
using Xunit;

public class A9_Devices
{
    [Fact]
    public void MinedRockDropsLootAndDiesWhenBroken()
    {
        Game.Host();
        GameObject rock = HNetworkManager.Instance.NetInstantiate("StoneNode", Vector3.zero, Quaternion.identity, GameManager.GetSceneTime());
        Assert.NotNull(rock);
        Game.Step(3);
        var stats = rock.GetComponent<EntityStats>();
        int before = Object.FindObjectsOfType<WorldItemUsableServer>().Length;
        stats.GetFluidEffect(EEntityFluidEffectType.MineHealth).AddValue(-150f, new EntityEffectSourceData { Location = Vector3.up, Normal = Vector3.up, Value = -150f }, false, false);
        Assert.True(Object.FindObjectsOfType<WorldItemUsableServer>().Length > before);

        stats.GetFluidEffect(EEntityFluidEffectType.Damage).AddValue(-100000f, new EntityEffectSourceData(), false, false);
        Assert.True(Game.StepUntil(() => rock == null || !rock.activeInHierarchy, 10));
    }

    [Fact]
    public void SleeperCommandsSetTheServerConfigOrExplain()
    {
        GameManager game = Game.Start();
        Game.Run("sleepersenabled 0");
        Game.Run("sleepernames 1");
        Assert.False(game.ServerConfig.SleepersEnabled);
        Assert.True(game.ServerConfig.SleeperNames);
        Game.Run("sleepersenabled x");
        Assert.True(Game.Logged("format is: sleepersenabled <0/1>"));
    }

    // A dedicated server (Player process) with this process as its admin client, joined and spawned.
    // Presses and releases a button until the condition holds (one press may only end the current use).
    private static bool Press(string button, System.Func<bool> done)
    {
        for (int attempt = 0; attempt < 4; attempt++)
        {
            Rewired.ReInput.SetButton(button, true);
            Game.StepUntil(() => false, 1);
            Rewired.ReInput.SetButton(button, false);
            if (Game.StepUntil(done, 2)) return true;
        }
        return false;
    }

    // J181 + J182 + J183 + J185: a door spawned ahead of the player, who resumes from the menu and presses Use: the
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
            Assert.Equal(EInteractionVerb.Close, door.GetComponent<BaseUsableDeviceClient>().DisplayData.InteractionVerb);
            Assert.True(Press("Use", () => !door.IsOpen));
        }
    }

    // J183: the server's 20 Hz player tick raycasts from the player's view; a usable device in reach is touched.
    [Fact]
    public void ServerTouchesTheUsableThePlayerLooksAt()
    {
        PlayerProcess client;
        PlayerStatManager player = A4_Stats.Join(out client);
        using (client)
        {
            GameObject door = HNetworkManager.Instance.NetInstantiate("WoodDoor", player.transform.position + new Vector3(0, 0, 4), Quaternion.identity, GameManager.GetSceneTime());
            var usable = door.GetComponent<BaseUsableDevice>();
            Assert.True(Game.StepUntil(() => usable.IsAllowed(player.InteractServer), 10));
        }
    }

    // J204: a living player who disconnects leaves a sleeper holding their items; killing it drops them and
    // clears the sleeper from the identity.
    [Fact]
    public void DisconnectLeavesASleeperThatDropsTheItemsWhenKilled()
    {
        PlayerProcess client;
        PlayerStatManager player = A4_Stats.Join(out client);
        Game.Run("playerlootmode 3");
        GlobalItemManager.Instance.GiveItem(EItemCode.Arrow, 5, player.Storage);
        PlayerIdentity identity = GameManager.Instance.GetSession(player.networkView.owner).Identity;
        client.Dispose();
        SleeperCrate sleeper = null;
        Assert.True(Game.StepUntil(() => (sleeper = Object.FindObjectOfType<SleeperCrate>()) != null, 20));
        Assert.Same(sleeper, identity.Sleeper);
        Assert.Equal(5, sleeper.GetComponent<Inventory>().CountItem((int)EItemCode.Arrow));

        sleeper.GetComponent<EntityStats>().GetFluidEffect(EEntityFluidEffectType.Health).AddValue(-100000f, new EntityEffectSourceData(), false, false);
        Assert.True(Game.StepUntil(() => identity.Sleeper == null && (sleeper == null || !sleeper.gameObject.activeInHierarchy), 10));
        Assert.Contains(Object.FindObjectsOfType<Inventory>(), i => i.CountItem((int)EItemCode.Arrow) == 5);
    }

    // Holds a button down until the condition holds, pressing again if the hold did not start a use.
    private static bool Hold(string button, System.Func<bool> done)
    {
        for (int attempt = 0; attempt < 3; attempt++)
        {
            Game.Step(10);
            Rewired.ReInput.SetButton(button, true);
            bool held = Game.StepUntil(done, 3);
            Rewired.ReInput.SetButton(button, false);
            if (held) return true;
        }
        return false;
    }

    // Walks the client's player up to a device the admin's "spawn" placed ahead, then looks down at its centre from
    // the eyes, 1 m up (the client touches usables within 3 m of the eyes).
    private static void Approach(Transform device)
    {
        Transform player = GameManager.Instance.FocusedPlayer.transform;
        Rewired.ReInput.SetButton("MoveForwards", true);
        Game.StepUntil(() => Vector2.Distance(new Vector2(player.position.x, player.position.z), new Vector2(device.position.x, device.position.z)) < 2.5f, 10);
        Rewired.ReInput.SetButton("MoveForwards", false);
        Game.Step(10);
        Look((device.position - player.position - Vector3.up).normalized.y);
    }

    // Tilts the client's view to the given height of its look direction (0 looks ahead, where the admin's "spawn" places
    // things).
    private static void Look(float y)
    {
        WorldItemInteractClient view = GameManager.Instance.FocusedPlayer.GetComponent<WorldItemInteractClient>();
        float sign = 1f;
        for (int i = 0; i < 100 && Mathf.Abs(view.LookDirection.y - y) > 0.05f; i++)
        {
            float before = view.LookDirection.y;
            float want = before < y ? 1f : -1f;
            Rewired.ReInput.SetAxis("LookY", want * sign * 0.5f);
            Game.Step(1);
            Rewired.ReInput.SetAxis("LookY", 0f);
            Game.Step(3);
            if ((view.LookDirection.y - before) * want < 0) sign = -sign;
        }
    }

    // J191 + J192: the admin's client spawns a campfire ahead and uses it: the CampfireWindow opens; lighting it with no
    // fuel is refused ("Insufficient Fuel"); with a log moved into its slot it lights, burns the log and warms the
    // player; the button puts it out again.
    [Fact]
    public void CampfireLitFromItsWindowBurnsItsFuelAndWarmsThePlayer()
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
            CampfireWindow.Instance.TogglePower();
            Assert.True(Game.StepUntil(() => System.Array.Exists(Object.FindObjectsOfType<BaseAlert>(), a => a.AlertHash == "Alerts/Insufficient Fuel"), 5));
            Assert.False(campfire.GetPowered());

            PlayerInventory inventory = game.FocusedPlayer.GetComponent<PlayerInventory>();
            Inventory storage = campfire.GetComponent<Inventory>();
            Assert.True(Game.StepUntil(() => inventory.CountItem((int)EItemCode.Wood) == 1, 10));
            storage.MoveItem(inventory, 0, 0);
            Assert.True(Game.StepUntil(() => storage.CountItem((int)EItemCode.Wood) == 1, 5));
            var heat = inventory.GetComponent<EntityStats>().GetFluidEffect(EEntityFluidEffectType.ExternalTemperature);
            float cold = heat.GetValue();
            CampfireWindow.Instance.TogglePower();
            Assert.True(Game.StepUntil(() => campfire.GetPowered() && campfire.SmokeParticleSystem.isPlaying, 5));
            Assert.True(Game.StepUntil(() => storage.CountItem((int)EItemCode.Wood) == 0, 5));
            Assert.True(Game.StepUntil(() => heat.GetValue() > cold + 50, 10));

            CampfireWindow.Instance.TogglePower();
            Assert.True(Game.StepUntil(() => !campfire.GetPowered(), 5));
        }
    }

    // J193: a fridge ahead of the admin's client opens the GenericFuelMachineWindow (its coolant slot and two bars);
    // switched on with coolant moved into slot 0 it burns the coolant and chills the player; switched off again.
    [Fact]
    public void FridgeSwitchedOnFromItsWindowBurnsCoolantAndChillsThePlayer()
    {
        GameManager game;
        using (PlayerProcess server = Game.JoinAsAdminClient(out game))
        {
            Game.Run("g " + (int)EItemCode.CrudeCoolant + " 1");
            Game.Run("spawn Fridge");
            FridgeMachine fridge = null;
            Assert.True(Game.StepUntil(() => (fridge = Object.FindObjectOfType<FridgeMachine>()) != null, 20));
            MainMenuEvents.Instance.Resume();
            Approach(fridge.transform);
            GenericFuelMachineWindow window = GenericFuelMachineWindow.Instance;
            Assert.True(Press("Use", () => window.IsOpen));
            Assert.Equal(2, Object.FindObjectsOfType<MachineDisplayBar>().Length);

            PlayerInventory inventory = game.FocusedPlayer.GetComponent<PlayerInventory>();
            Inventory storage = fridge.GetComponent<Inventory>();
            Assert.True(Game.StepUntil(() => inventory.CountItem((int)EItemCode.CrudeCoolant) == 1, 10));
            storage.MoveItem(inventory, 0, 0);
            Assert.True(Game.StepUntil(() => storage.CountItem((int)EItemCode.CrudeCoolant) == 1, 5));
            var heat = inventory.GetComponent<EntityStats>().GetFluidEffect(EEntityFluidEffectType.ExternalTemperature);
            float warm = heat.GetValue();
            window.TogglePower();
            Assert.True(Game.StepUntil(() => fridge.GetPowered() && storage.CountItem((int)EItemCode.CrudeCoolant) == 0, 5));
            Assert.True(Game.StepUntil(() => heat.GetValue() < warm - 20, 10));
            window.TogglePower();
            Assert.True(Game.StepUntil(() => !fridge.GetPowered(), 5));
        }
    }

    // J201 + J202: C4 ahead of the admin's client: holding Use arms it (the client starts beeping and drops the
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
                Look(0f);
                Game.Run("spawn C4Dynamic");
                ExplosiveDynamicClient c4 = null;
                Assert.True(Game.StepUntil(() => (c4 = Object.FindObjectOfType<ExplosiveDynamicClient>()) != null, 20));
                Approach(c4.transform);
                Assert.True(Hold("Use", () => c4.IsArmed));
                Assert.True(Game.StepUntil(() => c4.Light.enabled, 2));
                if (round == 0)
                {
                    Assert.True(Hold("Use", () => c4 == null || !c4.gameObject.activeInHierarchy));
                    Assert.True(Game.StepUntil(() => inventory.CountItem((int)EItemCode.C4Explosive) == 1, 5));
                }
                else
                {
                    Assert.False(Game.StepUntil(() => c4 == null || !c4.gameObject.activeInHierarchy, 5));
                    Assert.True(Game.StepUntil(() => c4 == null || !c4.gameObject.activeInHierarchy, 6));
                    Assert.Equal(1, inventory.CountItem((int)EItemCode.C4Explosive));
                }
            }
        }
    }

    // J203: a sign ahead of the admin's client: using it opens the SignWindow; the label typed there is sent when the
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
            foreach (string label in new[] { "Keep out", new string('x', 101) })
            {
                Assert.True(Press("Use", () => SignWindow.Instance.IsOpen));
                SignWindow.Instance.LabelEdit.text = label;
                SignWindow.Instance.Close();
                Game.StepUntil(() => sign.Label == label, 5);
                Assert.Equal("Keep out", sign.Label);
                Assert.True(sign.LabelContainer.activeSelf);
            }
        }
    }

    // J189: a poison trap killed by a player beside it poisons that player and removes itself.
    [Fact]
    public void PoisonTrapPoisonsThePlayerWhoSetsItOffAndGoes()
    {
        PlayerProcess client;
        PlayerStatManager player = A4_Stats.Join(out client);
        using (client)
        {
            GameObject trap = HNetworkManager.Instance.NetInstantiate("PoisonTrap", player.transform.position + new Vector3(0, 0, 2), Quaternion.identity, GameManager.GetSceneTime());
            Game.Step(3);
            IEntityFluidEffect toxin = player.Stats.GetFluidEffect(EEntityFluidEffectType.Toxin);
            float before = toxin.GetValue();
            trap.GetComponent<EntityStats>().GetFluidEffect(EEntityFluidEffectType.Health).AddValue(-1000f, new EntityEffectSourceData { EntitySource = player.gameObject }, false, false);
            Assert.True(toxin.GetValue() > before);
            Assert.True(Game.StepUntil(() => trap == null || !trap.activeInHierarchy, 5));
        }
    }

    // J188 + J190: a spawner trap ahead of the client's player, who walks into it once its InitialWaitTime has passed:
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
            Game.StepUntil(() => false, 2);
            MainMenuEvents.Instance.Resume();
            Rewired.ReInput.SetButton("MoveForwards", true);
            Assert.True(Game.StepUntil(() => Object.FindObjectsOfType<ResourceNode>().Any(r => (r.transform.position - at).sqrMagnitude < 0.1f), 10));
            Rewired.ReInput.SetButton("MoveForwards", false);
            Assert.True(Game.StepUntil(() => trap == null || !trap.activeInHierarchy, 5));
        }
    }

    // J188: a trap whose trigger a player is already inside when it appears ignores that entry (InitialWaitTime).
    [Fact]
    public void TrapIgnoresAPlayerAlreadyInsideWhenItAppears()
    {
        PlayerProcess client;
        PlayerStatManager player = A4_Stats.Join(out client);
        using (client)
        {
            GameObject trap = HNetworkManager.Instance.NetInstantiate("SpawnerTrap", player.transform.position, Quaternion.identity, GameManager.GetSceneTime());
            Game.StepUntil(() => false, 2);
            Assert.False(trap.GetComponent<SpawnerTrapServer>().Triggered);
        }
    }
}
