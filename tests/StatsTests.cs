using System.Linq;
using UnityEngine;
using Xunit;

// The stats of a player that a real client (Player process) spawns on a server hosted here.
public class StatsTests
{
    /// <summary>
    /// Hosts a server in this process and starts a separate client process against its port. The
    /// caller owns the returned process and must dispose it, which every test here does with
    /// `using`. The player is searched for during the 60 allowed for the spawn, then 5 more steps
    /// pass before the stats are read.
    /// </summary>
    public static PlayerStatManager Join(out PlayerProcess client)
    {
        GameManager game = Game.Host();
        client = Game.Player("-batchmode", "-exec", "connect 127.0.0.1:" + game.ServerConfig.Port);
        PlayerStatManager player = null;
        Assert.True(Game.StepUntil(() => (player = Object.FindObjectOfType<PlayerStatManager>()) != null, 60), "no player spawned");
        Game.Step(5);
        return player;
    }

    private static float Value(PlayerStatManager player, EEntityFluidEffectType type)
    {
        // The current value of one fluid stat of the player's EntityStats.
        return player.Stats.GetFluidEffect(type).GetValue();
    }

    private static void Apply(PlayerStatManager player, IEntityEffect effect)
    {
        // Applies with no hitbox and a factor of 1, so the effect's own amount is used unchanged.
        effect.Apply(player.Stats, EHitboxItem.None, 1f);
    }

    [Fact]
    public void PlayerStatsTickThroughTheLoadBalancer()
    {
        PlayerProcess client;
        PlayerStatManager player = Join(out client);
        using (client)
        {
            // Taken before any waiting, as the baseline the drop is measured against.
            float nutrition = Value(player, EEntityFluidEffectType.Nutrition);
            // Waiting for TimeAlive of 2 gives the stats at least that long to tick before
            // Nutrition is compared.
            Assert.True(Game.StepUntil(() => Value(player, EEntityFluidEffectType.TimeAlive) >= 2f, 20));
            Assert.True(Value(player, EEntityFluidEffectType.Nutrition) < nutrition);
            // the Hungerbar derivative follows 100 - Nutrition
            Assert.Equal(100f - Value(player, EEntityFluidEffectType.Nutrition), Value(player, EEntityFluidEffectType.Hungerbar), 0);
        }
    }

    [Fact]
    public void DamageToDeathDropsTheLootAndRespawns()
    {
        PlayerProcess client;
        PlayerStatManager player = Join(out client);
        using (client)
        {
            Game.Run("playerlootmode 3");
            GlobalItemManager.Instance.GiveItem(EItemCode.Arrow, 5, player.Storage);
            Assert.Equal(5, player.Storage.CountItem((int)EItemCode.Arrow));
            // An amount of -150 is more than the 100 health the player has after a respawn, so
            // this one application kills.
            Apply(player, new EntityEffectFluid(EEntityFluidEffectType.Damage, EEntityEffectFluidModifierType.AddValuePure, -150f));
            Assert.True(Game.StepUntil(() => player.Dead, 10));
            // The dropped loot is another inventory holding exactly the 5 arrows.
            Assert.Contains(Object.FindObjectsOfType<Inventory>(), i => i != player.Storage && i.CountItem((int)EItemCode.Arrow) == 5);
            // The dead player's own storage must be emptied, not copied from.
            Assert.Equal(0, player.Storage.CountItem((int)EItemCode.Arrow));
            Game.Step(20);
            // Twenty steps after death, the dead player is moved far below the level.
            Assert.True(player.transform.position.y < -4000f);
            // RespawnTime starts at 10 s
            Assert.True(Game.StepUntil(() => !player.Dead, 30));
            // A respawned player is back at full health, 100.
            Assert.Equal(100f, Value(player, EEntityFluidEffectType.Health));
            Assert.True(player.transform.position.y > -4000f);
        }
    }

    [Fact]
    public void BinaryEffectsStackAndExpire()
    {
        PlayerProcess client;
        PlayerStatManager player = Join(out client);
        using (client)
        {
            var timed = EEntityBinaryEffectType.Idgaf;
            // Two timed applications of the same effect: one expires after 1 s, the other after 3
            // s.
            Apply(player, new EntityEffectAddBinaryEffect(timed, new AppliedEntityBinaryEffect("S_Holy02", "Test").AutoExpire(1f)));
            Apply(player, new EntityEffectAddBinaryEffect(timed, new AppliedEntityBinaryEffect("S_Holy02", "Test").AutoExpire(3f)));
            Assert.True(player.Stats.HasBinaryEffect(timed));
            // Started only after both applications, so the elapsed time is measured from them.
            var clock = System.Diagnostics.Stopwatch.StartNew();
            Assert.True(Game.StepUntil(() => !player.Stats.HasBinaryEffect(timed), 10));
            // stacking a longer expiry keeps the longer one
            Assert.True(clock.Elapsed.TotalSeconds > 2);

            // untimed effects are counted: each application needs its own removal
            var slow = new AppliedEntityBinaryEffect("S_Holy02", "Slow").AddEffect(new EntityEffectFluid(EEntityFluidEffectType.Pace, EEntityEffectFluidModifierType.ImpactMultiplier, -0.5f));
            // The same `add` object is applied twice and removed twice. The effect must still be
            // present after the first removal.
            var add = new EntityEffectAddBinaryEffect(EEntityBinaryEffectType.Wet, slow);
            Apply(player, add);
            Apply(player, add);
            add.Remove(player.Stats, EHitboxItem.None);
            Assert.True(player.Stats.HasBinaryEffect(EEntityBinaryEffectType.Wet));
            add.Remove(player.Stats, EHitboxItem.None);
            Assert.False(player.Stats.HasBinaryEffect(EEntityBinaryEffectType.Wet));
        }
    }

    [Fact]
    public void ThresholdTriggersApplyAndRemoveSymptoms()
    {
        PlayerProcess client;
        PlayerStatManager player = Join(out client);
        using (client)
        {
            // spawn protection (TimeAlive below 3) nullifies damage with mods
            Assert.True(Game.StepUntil(() => Value(player, EEntityFluidEffectType.TimeAlive) > 3.5f, 10));
            // 70 is above the 60 at which Irradiated ends. At a decay of 1.5/s it falls below 60
            // in about 7 s (10 / 1.5), inside the 10 allowed.
            Apply(player, new EntityEffectFluid(EEntityFluidEffectType.Radiation, EEntityEffectFluidModifierType.AddValuePure, 70f));
            Assert.True(Game.StepUntil(() => player.Stats.HasBinaryEffect(EEntityBinaryEffectType.Irradiated), 10));
            // the repeated damage, at most every 5 s while irradiated
            Assert.True(Game.StepUntil(() => Value(player, EEntityFluidEffectType.Health) < 100f, 10));
            // Radiation decays at 1.5/s: below 60 the mirrored end event removes the symptom
            Assert.True(Game.StepUntil(() => !player.Stats.HasBinaryEffect(EEntityBinaryEffectType.Irradiated), 10));
            // The symptom must have gone because the value crossed 60, not for another reason.
            Assert.True(Value(player, EEntityFluidEffectType.Radiation) < 60f);
        }
    }

    // The player walks somewhere: his position on the server, which drives his movement.
    private static void Walk(PlayerStatManager player, Vector3 position)
    {
        // Only the server-side transform is moved; the client follows from the server.
        player.transform.position = position;
    }

    // The level's Ocean (EffectZone with the ocean builders) wets and slows the player inside its trigger;
    // leaving it removes the effects again.
    [Fact]
    public void OceanZoneAppliesItsEffectsInsideAndRemovesThemOnLeaving()
    {
        PlayerProcess client;
        PlayerStatManager player = Join(out client);
        using (client)
        {
            Vector3 spawn = player.transform.position;
            // Same height and depth as the spawn, but x of 5000, inside the Ocean's trigger.
            Walk(player, new Vector3(5000f, spawn.y, spawn.z));
            Assert.True(Game.StepUntil(() => player.Stats.HasBinaryEffect(EEntityBinaryEffectType.Wet), 10));
            // the Wet symptom soaks him at 0.1/s against the 0.016/s drying
            Assert.True(Game.StepUntil(() => Value(player, EEntityFluidEffectType.Dampness) > 0.1f, 10));

            Walk(player, spawn);
            Assert.True(Game.StepUntil(() => !player.Stats.HasBinaryEffect(EEntityBinaryEffectType.Wet), 10));
            // Read after Wet has gone, so any further change comes from drying alone.
            float dampness = Value(player, EEntityFluidEffectType.Dampness);
            Assert.True(Game.StepUntil(() => Value(player, EEntityFluidEffectType.Dampness) < dampness, 10));
        }
    }

    // The level's RadiationHazardZone (TimedEffectZone) adds 10 radiation each second the player stays inside,
    // and no more once he has left.
    [Fact]
    public void TimedZoneReappliesWhileInsideOnly()
    {
        PlayerProcess client;
        PlayerStatManager player = Join(out client);
        using (client)
        {
            Vector3 spawn = player.transform.position;
            // A point inside the RadiationHazardZone.
            Walk(player, new Vector3(1025f, spawn.y, 4000f));
            // At 10 per second, 25 needs at least three applications.
            Assert.True(Game.StepUntil(() => Value(player, EEntityFluidEffectType.Radiation) >= 25f, 10));
            Walk(player, spawn);
            // A condition that never holds, so the whole limit of 2 passes. Any application still
            // due from the zone lands before the baseline is read.
            Game.StepUntil(() => false, 2);
            float radiation = Value(player, EEntityFluidEffectType.Radiation);
            Game.StepUntil(() => false, 3);
            // Outside the zone nothing is added, so decay alone must lower the value over the 3
            // waited.
            Assert.True(Value(player, EEntityFluidEffectType.Radiation) < radiation);
        }
    }

    // A Bor (animal-node stats) killed on the server drops its loot (RollConfig) and its corpse goes
    // 1 s after NetworkEventDie has sent OnDead.
    [Fact]
    public void AnimalDeathDropsLootAndRemovesTheCorpse()
    {
        Game.Host();
        // Spawned directly on the server at scene time, with no client involved.
        GameObject bor = HNetworkManager.Instance.NetInstantiate("AIBor", new Vector3(1025f, 0f, 1025f), Quaternion.identity, GameManager.GetSceneTime());
        Game.Step(5);
        EntityStats stats = bor.GetComponent<EntityStats>();
        Assert.Equal(100f, stats.GetFluidEffect(EEntityFluidEffectType.Health).GetValue());
        // Doubled by the head, -60 makes 120 damage against the 100 health checked above, so a
        // single hit kills.
        new EntityEffectFluid(EEntityFluidEffectType.PlayerToCreatureDamage, EEntityEffectFluidModifierType.AddValueWithMods, -60f).Apply(stats, new EntityEffectSourceData(), EHitboxItem.Head, 1f);
        // the head proxy doubles the damage
        Assert.True(Game.StepUntil(() => bor.GetComponent<AnimalStatManager>().Dead, 5));
        // The loot is a WorldItem inventory with something in its first slot.
        Assert.Contains(Object.FindObjectsOfType<Inventory>(), i => i.name.StartsWith("WorldItem") && i.GetSlot(0) != null);
        // The corpse counts as gone whether it is destroyed or only deactivated.
        Assert.True(Game.StepUntil(() => bor == null || !bor.activeInHierarchy, 10));
    }

    // An admin client throws dynamite a few metres ahead and, as its fuse runs out, spawns a Bor beside it; the explosion kills it on the server, and its proxy
    // here goes ragdoll (RagdollManager: a pooled BorRagdoll where it stood, its model moved away) before the corpse goes.
    [Fact]
    public void AKilledBorsProxyGoesRagdoll()
    {
        GameManager game;
        using (PlayerProcess server = Game.JoinAsAdminClient(out game))
        {
            MainMenuEvents.Instance.Resume();
            Game.Run("g 155 5");
            EquippedHandlerOwner equip = game.FocusedPlayer.GetComponent<EquippedHandlerOwner>();
            // Held until the item is in hand, then released so it is not pressed again.
            Rewired.ReInput.SetButton("Hotbar1", true);
            Assert.True(Game.StepUntil(() => equip.GetEquippedItem() != null, 20));
            Rewired.ReInput.SetButton("Hotbar1", false);
            Game.StepUntil(() => false, 1);
            // Aims down so the throw lands a few metres ahead.
            DevicesTests.Look(-0.4f);
            Game.Press("SecondaryFire", 0.5f);
            ExplosiveDynamicClient dynamite = null;
            Assert.True(Game.StepUntil(() => (dynamite = Object.FindObjectOfType<ExplosiveDynamicClient>()) != null, 5));
            // a Bor beside it as the fuse (3 s) runs out
            DevicesTests.Look(0f);
            Game.StepUntil(() => false, 1);
            Game.Run("spawn AIBor");
            // The reference point for the proxy search, which allows 6 m from here.
            Vector3 ahead = game.FocusedPlayer.transform.position;
            RagdollManager bor = null;
            Assert.True(Game.StepUntil(() => (bor = Object.FindObjectsOfType<RagdollManager>().FirstOrDefault(r => r.name.StartsWith("AIBorProxy") && Vector3.Distance(r.transform.position, ahead) < 6f)) != null, 5));
            // The proxy's model is moved 1000 below its root once the ragdoll takes over. The
            // message records the three positions.
            Assert.True(Game.StepUntil(() => bor.TargetRoot.localPosition.y == -1000f, 10), "bor at " + bor.transform.position + " dynamite at " + dynamite.transform.position + " me at " + ahead);
            // The pooled ragdoll must stand within 1 m of where the proxy stood.
            Assert.Contains(Object.FindObjectsOfType<RagdollSanityChecker>(), r => r.name.StartsWith("BorRagdoll") && Vector3.Distance(r.transform.position, bor.transform.position) < 1f);
            // The logs are locked because they are read while still being written.
            lock (Game.Log) Assert.DoesNotContain(Game.Log, l => l.Contains("Exception"));
            lock (server.Output) Assert.DoesNotContain(server.Output, l => l.Contains("Exception"));
        }
    }

    // Storage lockers (StatsBuilderMachine + StatsBuilderDissasembleable assets) the admin's client spawns: one
    // hit with the machine wrench until its disassembly is used up is removed and refunds its kit to him; one filled with
    // arrows through its window dies to the dynamite he throws down at its foot (the explosion's rays take its 3000 health) and drops
    // the arrows in a cache.
    [Fact]
    public void MachineDiesDroppingItsContentsOrIsDisassembledForARefund()
    {
        GameManager game;
        using (PlayerProcess server = Game.JoinAsAdminClient(out game))
        {
            MainMenuEvents.Instance.Resume();
            PlayerInventory inventory = game.FocusedPlayer.GetComponent<PlayerInventory>();
            Game.Run("g 314 1");
            Game.Run("g 155 5");
            Game.Run("g " + (int)EItemCode.Arrow + " 7");
            // All three gifts must have arrived before any of them is used.
            Assert.True(Game.StepUntil(() => inventory.CountItem((int)EItemCode.Arrow) == 7 && inventory.CountItem(155) == 5 && inventory.CountItem(314) == 1, 20));
            Inventory locker = Spawn("StorageCrate");
            DevicesTests.Approach(locker.transform);
            Equip(inventory, 314);
            // Held through every hit until the locker's disassembly is used up.
            Rewired.ReInput.SetButton("PrimaryFire", true);
            Assert.True(Game.StepUntil(() => locker == null || !locker.gameObject.activeInHierarchy, 20), "not disassembled");
            Rewired.ReInput.SetButton("PrimaryFire", false);
            // The refund is one locker kit back in the player's inventory.
            Assert.True(Game.StepUntil(() => inventory.CountItem((int)EItemCode.StorageLocker) == 1, 10), "no kit");

            Inventory crate = Spawn("StorageCrate");
            DevicesTests.Approach(crate.transform);
            // Items can only be moved once the crate's window is open.
            Assert.True(DevicesTests.Press("Use", () => RemoteStorageWindow.Instance.IsOpen));
            // Moves the arrows' stack from the player's inventory into the crate's first slot.
            crate.MoveItem(inventory, 0, Slot(inventory, (int)EItemCode.Arrow));
            Assert.True(Game.StepUntil(() => crate.CountItem((int)EItemCode.Arrow) == 7, 5));
            RemoteStorageWindow.Instance.Close();
            // Approached again after the window closes, so the throw starts from beside the crate.
            DevicesTests.Approach(crate.transform);
            Equip(inventory, 155);
            // Aimed steeply down so the dynamite lands at the crate's foot.
            DevicesTests.Look(-0.7f);
            // At most one throw for each of the 5 given. The loop stops as soon as the crate is
            // gone.
            for (int i = 0; i < 5 && crate != null && crate.gameObject.activeInHierarchy; i++)
            {
                Game.Press("SecondaryFire", 0.5f);
                Game.StepUntil(() => crate == null || !crate.gameObject.activeInHierarchy, 5);
            }
            Inventory cache = null;
            Assert.True(Game.StepUntil(() => (cache = Object.FindObjectsOfType<Inventory>().FirstOrDefault(i => i.name.StartsWith("WorldItemCache"))) != null, 10), "no cache");
            DevicesTests.Approach(cache.transform);
            Assert.True(DevicesTests.Press("Use", () => RemoteStorageWindow.Instance.IsOpen));
            // The cache must hold all 7 arrows the crate held.
            Assert.True(Game.StepUntil(() => cache.CountItem((int)EItemCode.Arrow) == 7, 5));
            lock (server.Output) Assert.DoesNotContain(server.Output, l => l.Contains("Exception"));
            Assert.False(Game.Logged("Exception"));
        }
    }

    // The device the admin's client spawns level ahead (console "spawn"), its storage as this client holds it.
    private static Inventory Spawn(string prefab)
    {
        // Looks level so the console spawn lands ahead of the player.
        DevicesTests.Look(0f);
        Game.Run("spawn " + prefab);
        Inventory device = null;
        // The client's copy carries the prefab name followed by "Proxy".
        Assert.True(Game.StepUntil(() => (device = Object.FindObjectsOfType<Inventory>().FirstOrDefault(i => i.name.StartsWith(prefab + "Proxy"))) != null, 20));
        return device;
    }

    private static int Slot(PlayerInventory inventory, int item)
    {
        // Returns the first matching slot, or -1 when no slot holds the item.
        return System.Array.FindIndex(inventory.Items, i => i != null && i.Item.ItemId == item);
    }

    // The hotbar key of the item's slot, pressed until the client holds the item.
    private static void Equip(PlayerInventory inventory, int item)
    {
        EquippedHandlerOwner equip = inventory.GetComponent<EquippedHandlerOwner>();
        // Hotbar actions count from 1 and slots from 0, so slot 0 is "Hotbar1".
        Assert.True(DevicesTests.Press("Hotbar" + (Slot(inventory, item) + 1), () => equip.GetEquippedItem() != null && equip.GetEquippedItem().Item.ItemId == item));
    }

    // Players in a campfire the admin's client lights (he stands in it and teleports the other player to
    // him) catch fire. The server syncs the other player's Burning to his proxy here (RPCSyncProxyBinaryEffects through
    // PlayerProxyRPCRouter), whose fire visual lights, and the admin's own to his EffectManagerPlayerOwner through the
    // owner stream; put out, the effector zone removes the heat and both lose the effect.
    [Fact]
    public void BinaryEffectsReachTheOwnerAndOtherPlayersProxies()
    {
        int port = Game.NextPort();
        // The server is a separate process with this client's Steam ID made admin, so its console
        // commands are allowed.
        using (PlayerProcess server = Game.Player("-batchmode", "-nographics", "-exec", "host " + port + ";addadmin " + Steamworks.SteamUser.GetSteamID().m_SteamID))
        {
            Assert.True(server.WaitFor("Game state Ready -> Hosting", 60));
            // A child process takes the environment it is started with. The ID is set only for the
            // other player's process and cleared afterwards, so this client keeps its own.
            System.Environment.SetEnvironmentVariable("STEAM_ID", "76561197960265732");
            PlayerProcess other = Game.Player("-batchmode", "-exec", "connect 127.0.0.1:" + port);
            System.Environment.SetEnvironmentVariable("STEAM_ID", null);
            using (other)
            {
                // The other player must be in the game before this client joins, so its proxy
                // exists here.
                Assert.True(server.WaitFor("Spawned Player", 60));
                GameManager game = Game.Start();
                Game.Run("connect 127.0.0.1:" + port);
                Assert.True(Game.StepUntil(() => game.GameState == EGameState.ClientReady && game.FocusedPlayer != null, 60));
                BinaryEffectManagerPlayerProxy proxy = null;
                Assert.True(Game.StepUntil(() => (proxy = Object.FindObjectOfType<BinaryEffectManagerPlayerProxy>()) != null, 60));
                EffectManagerPlayerOwner owner = game.FocusedPlayer.GetComponent<EffectManagerPlayerOwner>();
                PlayerInventory inventory = game.FocusedPlayer.GetComponent<PlayerInventory>();
                Game.Run("g " + (int)EItemCode.Wood + " 1");
                Game.Run("spawn Campfire");
                CampfireMachine campfire = null;
                // Both the campfire and the wood have to be present before the wood is moved.
                Assert.True(Game.StepUntil(() => (campfire = Object.FindObjectOfType<CampfireMachine>()) != null && inventory.CountItem((int)EItemCode.Wood) == 1, 20));
                MainMenuEvents.Instance.Resume();
                DevicesTests.Approach(campfire.transform, 0.3f);
                // Use is retried up to 4 times, since a single press may not open the window.
                for (int i = 0; i < 4 && !CampfireWindow.Instance.IsOpen; i++)
                {
                    Rewired.ReInput.SetButton("Use", true);
                    Game.StepUntil(() => false, 1);
                    Rewired.ReInput.SetButton("Use", false);
                    Game.StepUntil(() => CampfireWindow.Instance.IsOpen, 2);
                }
                Inventory storage = campfire.GetComponent<Inventory>();
                // Moves the player's first slot into the campfire's first slot, so the wood has to
                // be in the player's first slot.
                storage.MoveItem(inventory, 0, 0);
                Assert.True(Game.StepUntil(() => storage.CountItem((int)EItemCode.Wood) == 1, 5));
                // Only log lines written from this point on are checked at the end.
                int logged = Game.Log.Count;
                CampfireWindow.Instance.TogglePower();
                // Brings the other player into the fire beside this one.
                Game.Run("teleport 76561197960265732 " + Steamworks.SteamUser.GetSteamID().m_SteamID);
                Assert.True(Game.StepUntil(() => proxy.GetCurrentBinaryEffects().Contains(EEntityBinaryEffectType.Burning), 10));
                Assert.True(Game.StepUntil(() => owner.GetCurrentBinaryEffects().Contains(EEntityBinaryEffectType.Burning), 10));
                // The proxy's BinaryEffectProxyParticleSystem takes a pooled fire and emits from it
                ParticlePooledEffect fire = Object.FindObjectOfType<ParticlePooledEffect>();
                // A pooled fire alone is not enough: it must be emitting.
                Assert.True(fire != null && fire.GetParticleSystem().emission.enabled);

                CampfireWindow.Instance.TogglePower();
                Assert.True(Game.StepUntil(() => !proxy.GetCurrentBinaryEffects().Contains(EEntityBinaryEffectType.Burning), 10));
                Assert.True(Game.StepUntil(() => !owner.GetCurrentBinaryEffects().Contains(EEntityBinaryEffectType.Burning), 10));
                // FindObjectOfType skips inactive objects, so null means no active fire is left.
                Assert.True(Game.StepUntil(() => Object.FindObjectOfType<ParticlePooledEffect>() == null, 5));
                // the owner has no receiver for the proxies' sync
                lock (Game.Log) Assert.DoesNotContain(Game.Log.Skip(logged), l => l.Contains("uLink:"));
            }
        }
    }

    // A client's own `kill` lays its body down as a pooled PlayerRagdoll with the camera on it; at the respawn
    // the body is back (GoNormal) and the camera on the player.
    [Fact]
    public void AKilledClientSeesItsRagdollUntilItRespawns()
    {
        GameManager game;
        using (PlayerProcess server = Game.JoinAsAdminClient(out game))
        {
            Transform body = game.FocusedPlayer.GetComponent<RagdollManager>().TargetRoot;
            Transform camera = CameraManager.Instance.transform;
            Game.Run("kill");
            // The model moved 1000 below its root marks the switch to the ragdoll.
            Assert.True(Game.StepUntil(() => body.localPosition.y == -1000f, 20));
            // Single: exactly one PlayerRagdoll must exist.
            CharacterMeshManager ragdoll = Object.FindObjectsOfType<CharacterMeshManager>().Single(m => m.name.StartsWith("PlayerRagdoll"));
            Transform focus = ragdoll.GetComponentInChildren<Assets.Scripts.Core.CamPosition>().transform;
            // The camera must point at the ragdoll's camera position, within 1 degree.
            Assert.True(Game.StepUntil(() => Vector3.Angle(camera.forward, focus.position - camera.position) < 1f, 5), "camera looks " + camera.forward);

            // RespawnTime starts at 10 s
            Assert.True(Game.StepUntil(() => body.localPosition == Vector3.zero, 30));
            Assert.True(Game.StepUntil(() => Vector3.Distance(camera.position, game.FocusedPlayer.transform.position) < 3f, 5));
            lock (Game.Log) Assert.DoesNotContain(Game.Log, l => l.Contains("Exception"));
            lock (server.Output) Assert.DoesNotContain(server.Output, l => l.Contains("Exception"));
        }
    }
}
