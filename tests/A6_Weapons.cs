using UnityEngine;
using Xunit;

// A6: antilag verification of hit claims against the hitbox history the server's player tick writes.
public class A6_Weapons
{
    [Fact]
    public void HitClaimsAreVerifiedAgainstTheRecordedHitboxHistory()
    {
        PlayerProcess client;
        PlayerStatManager player = A4_Stats.Join(out client);
        using (client)
        {
            var history = player.GetComponent<HitboxHistoryManager>();
            var entity = player.GetComponent<NetworkEntityManagerBase>();
            Assert.True(Game.StepUntil(() => entity.EntityTime > 60, 20));
            // the latest tick the server recorded (ticks follow the client's input, so times can be skipped)
            int then = entity.EntityTime - 1;
            Collider collider;
            while (history.GetRowData(then, EHitboxItem.Head, out collider) == null) then--;
            // aimed at the head where it was then (it may have moved since)
            Vector3 origin = history.GetRowData(then, EHitboxItem.Head, out collider).Position - Vector3.forward * 5f;
            HitInfo hit;
            Vector3 offset;
            EHitboxItem item;

            Assert.True(history.VerifyHit(then, EHitboxItem.Head, origin, Vector3.forward, out hit, out offset));
            Assert.True(history.VerifyHitAny(then, origin, Vector3.forward, out hit, out offset, out item));
            Assert.Equal(EHitboxItem.Head, item);
            // a claim passing beside the recorded pose, or naming a hitbox the entity lacks, is refused
            Assert.False(history.VerifyHit(then, EHitboxItem.Head, origin + Vector3.up, Vector3.forward, out hit, out offset));
            Assert.False(history.VerifyHit(then, EHitboxItem.LeftFoot, origin, Vector3.forward, out hit, out offset));
            // a claim for a time not yet recorded is refused
            Assert.False(history.VerifyHit(entity.EntityTime + 50, EHitboxItem.Head, origin, Vector3.forward, out hit, out offset));
        }
    }

    // The client's input as its "C" RPC brings it to the server (the client of the Player process presses nothing).
    private static void Press(PlayerStatManager player, InputControls input)
    {
        var manager = player.GetComponent<NetworkEntityManagerPlayerServer>();
        var stream = new uLink.BitStream(false);
        stream.WriteInt32(manager.EntityTime);
        // aimed where the client aims (its own "C" messages keep coming)
        input.DirectionVector = player.GetComponent<CharacterMotorSimple>().InputControls.DirectionVector;
        InputControls.WriteToStream(stream, ref input);
        manager.C(stream, new uLink.NetworkMessageInfo(manager.networkView.owner, 0, 0, default(uLink.NetworkFlags), null));
    }

    private static void Hold(PlayerStatManager player, InputControls input, float seconds)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        Game.StepUntil(() => { Press(player, input); return clock.Elapsed.TotalSeconds > seconds; }, 30);
    }

    // J110 + J111 + J120: hotbar key 1 equips the hatchet (NetworkEventEquipItem), Primary swings it; the server's
    // raycast from the cam pivot hits a rock in front and the hatchet's Damage effect takes its Health.
    [Fact]
    public void SwingingAHatchetAtAnEntityTakesItsHealth()
    {
        PlayerProcess client;
        PlayerStatManager player = A4_Stats.Join(out client);
        using (client)
        {
            var equip = player.GetComponent<EquippedHandlerServer>();
            GlobalItemManager.Instance.GiveItem(GlobalItemManager.Instance.GetItem(89), 1, player.Storage);
            Hold(player, new InputControls { Hotbar1 = true }, 1f);
            Assert.NotNull(equip.GetEquippedItem());
            Assert.Equal(89, equip.GetEquippedItem().Item.ItemId);

            Transform pivot = player.GetComponentInChildren<Assets.Scripts.Core.CamPivot>().transform;
            GameObject rock = HNetworkManager.Instance.NetInstantiate("StoneNode", pivot.position + pivot.forward * 2f, Quaternion.identity, 0);
            var health = rock.GetComponent<EntityStats>().GetFluidEffect(EEntityFluidEffectType.Health);
            Hold(player, new InputControls { Primary = true }, 1.5f);
            Assert.True(health.GetValue() <= 475f, "health " + health.GetValue());
        }
    }

    // J114 + J124 + J125: an empty pistol reloads its clip from the inventory's bullets; a trigger pull launches a preloaded
    // BulletProjectile from the cam pivot, whose flight hits a rock in front and applies the pistol's Damage to its Health.
    [Fact]
    public void FiringAPistolReloadsFromTheInventoryAndTheBulletTakesHealth()
    {
        PlayerProcess client;
        PlayerStatManager player = A4_Stats.Join(out client);
        using (client)
        {
            var equip = player.GetComponent<EquippedHandlerServer>();
            GlobalItemManager.Instance.GiveItem(GlobalItemManager.Instance.GetItem(279), 1, player.Storage);
            GlobalItemManager.Instance.GiveItem(EItemCode.PistolBullet, 20, player.Storage);
            Hold(player, new InputControls { Hotbar1 = true }, 3f);
            Transform pivot = player.GetComponentInChildren<Assets.Scripts.Core.CamPivot>().transform;
            ItemInstance pistol = equip.GetEquippedItem();
            Assert.Equal(12, pistol.AuxData);
            Assert.Equal(8, player.Storage.CountItem((int)EItemCode.PistolBullet));

            GameObject rock = HNetworkManager.Instance.NetInstantiate("StoneNode", pivot.position + pivot.forward * 10f, Quaternion.identity, 0);
            var health = rock.GetComponent<EntityStats>().GetFluidEffect(EEntityFluidEffectType.Health);
            Hold(player, new InputControls { PrimaryTrigger = true }, 0.3f);
            Hold(player, new InputControls(), 0.5f);
            Assert.Equal(11, pistol.AuxData);
            Assert.Equal(483f, health.GetValue(), 1);
        }
    }

    private static GameObject RockAhead(PlayerStatManager player, float distance)
    {
        Transform pivot = player.GetComponentInChildren<Assets.Scripts.Core.CamPivot>().transform;
        return HNetworkManager.Instance.NetInstantiate("StoneNode", pivot.position + pivot.forward * distance, Quaternion.identity, 0);
    }

    private static float Health(GameObject entity)
    {
        return entity.GetComponent<EntityStats>().GetFluidEffect(EEntityFluidEffectType.Health).GetValue();
    }

    // J117 + J127: the bow sights after equipping, Secondary+Primary draws, releasing Primary looses a preloaded ArrowProjectile
    // whose SpawningProjectileImpactBehavior applies the bow's Damage to the rock in front.
    [Fact]
    public void ABowDrawnAndReleasedShootsAnArrowIntoTheTarget()
    {
        PlayerProcess client;
        PlayerStatManager player = A4_Stats.Join(out client);
        using (client)
        {
            GlobalItemManager.Instance.GiveItem(GlobalItemManager.Instance.GetItem(47), 1, player.Storage);
            GlobalItemManager.Instance.GiveItem(EItemCode.Arrow, 5, player.Storage);
            Hold(player, new InputControls { Hotbar1 = true }, 1.5f);
            GameObject rock = RockAhead(player, 6f);
            Hold(player, new InputControls { Secondary = true }, 1.5f);
            Hold(player, new InputControls { Secondary = true, Primary = true }, 1.2f);
            Assert.Equal(500f, Health(rock));
            Hold(player, new InputControls { Secondary = true }, 0.6f);
            Assert.Equal(465f, Health(rock), 1);
        }
    }

    // J119 + J124: Reload raises the spear, Primary throws its preloaded SpearProjectile (the spear leaves the inventory);
    // the hit takes the rock's health and the spear stays where it struck as a world item to pick back up.
    [Fact]
    public void ARaisedSpearIsThrownAndLiesWhereItStruck()
    {
        PlayerProcess client;
        PlayerStatManager player = A4_Stats.Join(out client);
        using (client)
        {
            GlobalItemManager.Instance.GiveItem(GlobalItemManager.Instance.GetItem(128), 1, player.Storage);
            Hold(player, new InputControls { Hotbar1 = true }, 1.5f);
            GameObject rock = RockAhead(player, 4f);
            Hold(player, new InputControls { Reload = true }, 0.15f);
            Hold(player, new InputControls(), 2f);
            Hold(player, new InputControls { Primary = true }, 0.3f);
            Hold(player, new InputControls(), 1f);
            Assert.Equal(0, player.Storage.CountItem(128));
            Assert.True(Health(rock) < 500f, "health " + Health(rock));
            Assert.Contains(Object.FindObjectsOfType<Inventory>(), i => i != player.Storage && i.CountItem(128) == 1);
        }
    }

    // J122 + J129: dynamite charged with Secondary is thrown on release (stack -1); its fuse runs out and the ExplosionServer it
    // spawns damages the creature within its radius, not the one beyond it.
    [Fact]
    public void ThrownDynamiteExplodesOnWhatIsInItsRadiusOnly()
    {
        PlayerProcess client;
        PlayerStatManager player = A4_Stats.Join(out client);
        using (client)
        {
            GlobalItemManager.Instance.GiveItem(GlobalItemManager.Instance.GetItem(155), 2, player.Storage);
            Hold(player, new InputControls { Hotbar1 = true }, 1f);
            Hold(player, new InputControls { Secondary = true }, 0.5f);
            Hold(player, new InputControls(), 0.3f);
            Assert.Equal(1, player.Storage.CountItem(155));
            // the dynamite lies where it fell; a creature beside it, another beyond its 10 m radius
            Vector3 lying = Object.FindObjectOfType<ExplosiveDynamicServer>().transform.position;
            GameObject near = HNetworkManager.Instance.NetInstantiate("AIBor", lying + Vector3.right * 3f, Quaternion.identity, 0);
            GameObject far = HNetworkManager.Instance.NetInstantiate("AIBor", lying + Vector3.right * 30f, Quaternion.identity, 0);
            // held in place (their AI would walk them about)
            foreach (GameObject creature in new[] { near, far })
            {
                creature.GetComponent<AIEntity>().enabled = false;
                creature.GetComponent<NetMovementDeterministicWaypointServer>().enabled = false;
            }
            near.transform.position = lying + Vector3.right * 3f;
            far.transform.position = lying + Vector3.right * 30f;
            Assert.True(Game.StepUntil(() => Health(near) < 100f, 15), near.transform.position + " " + lying);
            Assert.NotNull(Object.FindObjectOfType<ExplosionServer>());
            Assert.Equal(100f, Health(far));
        }
    }

    // J116: the shotgun reloads shell by shell from the inventory; one pull fires its pellets (PelletProjectile) with a spread
    // that still puts them all into a rock close in front.
    [Fact]
    public void AShotgunReloadsShellsAndItsPelletsAllHit()
    {
        PlayerProcess client;
        PlayerStatManager player = A4_Stats.Join(out client);
        using (client)
        {
            var equip = player.GetComponent<EquippedHandlerServer>();
            GlobalItemManager.Instance.GiveItem(GlobalItemManager.Instance.GetItem(125), 1, player.Storage);
            GlobalItemManager.Instance.GiveItem(EItemCode.ShotgunShell, 8, player.Storage);
            Hold(player, new InputControls { Hotbar1 = true }, 4.5f);
            ItemInstance shotgun = equip.GetEquippedItem();
            Assert.Equal(6, shotgun.AuxData);
            Assert.Equal(2, player.Storage.CountItem((int)EItemCode.ShotgunShell));
            GameObject rock = RockAhead(player, 3f);
            Hold(player, new InputControls { Primary = true }, 0.2f);
            Hold(player, new InputControls(), 0.5f);
            Assert.Equal(5, shotgun.AuxData);
            Assert.Equal(500f - 8 * 35f, Health(rock), 1);
        }
    }

    // J109 + J110 + J111 + J114: on a client of a dedicated server, hotbar key 1 equips the pistol on its own EquippedHandlerOwner
    // too; its PrimaryFire press fires on the server, whose clip count (AuxUpdateClient) comes back to the owner's pistol.
    [Fact]
    public void AClientsOwnPrimaryFireFiresItsEquippedPistol()
    {
        GameManager game;
        using (A7_Construction.JoinAsClient(out game))
        {
            Game.Run("g 279 1");
            Game.Run("g " + (int)EItemCode.PistolBullet + " 20");
            var equip = game.FocusedPlayer.GetComponent<EquippedHandlerOwner>();
            Assert.True(Game.StepUntil(() => game.FocusedPlayer.GetComponent<PlayerInventory>().CountItem((int)EItemCode.PistolBullet) == 20, 20));
            Rewired.ReInput.SetButton("Hotbar1", true);
            Assert.True(Game.StepUntil(() => equip.GetEquippedItem() != null && equip.GetEquippedItem().AuxData == 12, 20));
            Rewired.ReInput.SetButton("Hotbar1", false);
            Assert.Equal(279, equip.GetEquippedItem().Item.ItemId);

            Game.StepUntil(() => false, 1);
            Game.Press("PrimaryFire");
            Assert.True(Game.StepUntil(() => equip.GetEquippedItem().AuxData == 11, 10), "clip " + equip.GetEquippedItem().AuxData);
        }
    }

    // J115: the automatic rifle keeps firing while Primary is held, each bullet taking its Damage off the rock in front; letting go stops it.
    [Fact]
    public void AnAutomaticRifleFiresWhileTheTriggerIsHeld()
    {
        PlayerProcess client;
        PlayerStatManager player = A4_Stats.Join(out client);
        using (client)
        {
            var equip = player.GetComponent<EquippedHandlerServer>();
            GlobalItemManager.Instance.GiveItem(GlobalItemManager.Instance.GetItem(98), 1, player.Storage);
            GlobalItemManager.Instance.GiveItem(EItemCode.ARBullet, 30, player.Storage);
            Hold(player, new InputControls { Hotbar1 = true }, 4.5f);
            ItemInstance rifle = equip.GetEquippedItem();
            Assert.Equal(30, rifle.AuxData);
            GameObject rock = RockAhead(player, 10f);
            Hold(player, new InputControls { Primary = true }, 0.3f);
            Hold(player, new InputControls(), 0.5f);
            int fired = 30 - rifle.AuxData;
            Assert.InRange(fired, 3, 10);
            Assert.Equal(500f - 20f * fired, Health(rock), 1);
        }
    }

    // J121 + J113: the machine wrench takes disassembly steps off a crate (the owner's charge bar shows what is left), but inside the cell of a stake that has not authorised its holder
    // the hit is refused.
    [Fact]
    public void TheMachineWrenchDisassemblesOnlyWhereItsHolderMayBuild()
    {
        PlayerProcess client;
        PlayerStatManager player = A4_Stats.Join(out client);
        using (client)
        {
            GlobalItemManager.Instance.GiveItem(GlobalItemManager.Instance.GetItem(314), 1, player.Storage);
            Hold(player, new InputControls { Hotbar1 = true }, 1f);
            Transform pivot = player.GetComponentInChildren<Assets.Scripts.Core.CamPivot>().transform;
            GameObject crate = HNetworkManager.Instance.NetInstantiate("StorageCrate", pivot.position + pivot.forward * 1.5f + Vector3.down * 0.5f, Quaternion.identity, 0);
            var steps = crate.GetComponent<EntityStats>().GetFluidEffect(EEntityFluidEffectType.MachineDisassembly);
            Hold(player, new InputControls { Primary = true }, 1.5f);
            Assert.True(steps.GetValue() < 5f, "steps " + steps.GetValue());

            float left = steps.GetValue();
            HNetworkManager.Instance.NetInstantiate("OwnershipStake", crate.transform.position + Vector3.down * 2f, Quaternion.identity, 0);
            Hold(player, new InputControls { Primary = true }, 1.5f);
            Assert.Equal(left, steps.GetValue());
            // the owner's client took the charge bar event (NetworkEventSetChargeTimer) and the alert without fault
            lock (client.Output) Assert.DoesNotContain(client.Output, l => l.Contains("Exception"));
        }
    }

    // A dedicated server (Player process), this game joined to it as an admin client with the item in hand (a second client, Player
    // process, brought onto it by "teleport" after it walked off the spawn point, and this one stepped back to face it); then the attack
    // holds PrimaryFire and the other player must die, within 10 s of being brought: a claim checked against its pose 10 s before
    // (the oldest history) would miss. Returns whether the attacker's hit marker flashed (PS/PF "ArrowHit" from the server).
    private static bool AttackAnotherPlayer(int item, string more, bool atHead = false)
    {
        int port = Game.NextPort();
        ulong me = Steamworks.SteamUser.GetSteamID().m_SteamID;
        using (PlayerProcess server = Game.Player("-batchmode", "-nographics", "-exec", "host " + port + ";addadmin " + me))
        {
            Assert.True(server.WaitFor("Game state Ready -> Hosting", 60));
            GameManager game = Game.Start();
            Game.Run("connect 127.0.0.1:" + port);
            Assert.True(Game.StepUntil(() => game.GameState == EGameState.ClientReady && game.FocusedPlayer != null, 60));
            MainMenuEvents.Instance.Resume();
            System.Environment.SetEnvironmentVariable("STEAM_ID", "76561197960265731");
            PlayerProcess other = Game.Player("-batchmode", "-exec", "connect 127.0.0.1:" + port);
            System.Environment.SetEnvironmentVariable("STEAM_ID", null);
            using (other)
            {
                NetworkEntityManagerPlayerProxy target = null;
                Assert.True(Game.StepUntil(() => (target = Object.FindObjectOfType<NetworkEntityManagerPlayerProxy>()) != null, 60));
                Game.Run("g " + item + " 1");
                Game.Run(more);
                var equip = game.FocusedPlayer.GetComponent<EquippedHandlerOwner>();
                Rewired.ReInput.SetButton("Hotbar1", true);
                Assert.True(Game.StepUntil(() => equip.GetEquippedItem() != null, 20));
                Rewired.ReInput.SetButton("Hotbar1", false);
                Game.Press("MoveForwards", 1.5f);
                Game.Run("teleport 76561197960265731 " + me);
                var since = System.Diagnostics.Stopwatch.StartNew();
                Assert.True(Game.StepUntil(() => Vector3.Distance(target.transform.position, game.FocusedPlayer.transform.position) < 0.5f, 20));
                Game.Press("MoveBackwards", 1f);
                Assert.InRange(Vector3.Distance(target.transform.position, game.FocusedPlayer.transform.position), 0.8f, 2.5f);
                if (atHead) // high on the head: a hit just above the chest box starts its next cast inside it, a chest claim at (0,0,0)
                    A9_Devices.Look((target.transform.Find("HitboxHead").position + Vector3.up * 0.2f - game.FocusedPlayer.GetComponentInChildren<Assets.Scripts.Core.CamPivot>().transform.position).normalized.y);

                var marker = Object.FindObjectOfType<CrosshairHitIndicator>();
                bool marked = false;
                Rewired.ReInput.SetButton("PrimaryFire", true);
                Assert.True(Game.StepUntil(() => { marked |= marker.AlphaValue > 0; return target.transform.position.y < -1000f; }, 20), "target at " + target.transform.position);
                Rewired.ReInput.SetButton("PrimaryFire", false);
                Assert.True(since.Elapsed.TotalSeconds < 9.5, "died " + since.Elapsed.TotalSeconds + " s after being brought");
                // J77 + J51 (proxy): here the dead player's proxy went ragdoll (a pooled PlayerRagdoll, its body moved away) and is back at its respawn
                Transform body = target.transform.Find("Offset/Model/HighLod");
                Assert.Equal(-1000f, body.localPosition.y);
                Assert.Contains(Object.FindObjectsOfType<CharacterMeshManager>(), m => m.name.StartsWith("PlayerRagdoll"));
                Assert.True(Game.StepUntil(() => body.localPosition == Vector3.zero, 30));
                // the owner's own effects (fire, material sound and puff on impact) ran without fault
                lock (Game.Log) Assert.DoesNotContain(Game.Log, l => l.Contains("Exception"));
                return marked;
            }
        }
    }

    // J112 + J119 + J128: the owner's spear thrust at another player's proxy claims the hit (NetworkEventClaimAntilagHit, at the tick the
    // proxy showed); the server verifies it against that player's hitbox history and the thrust kills it.
    [Fact]
    public void AClientsMeleeHitClaimOnAnotherPlayerIsVerified()
    {
        AttackAnotherPlayer(226, "g " + (int)EItemCode.Stone + " 1");
    }

    // J114 + J124 + J128: the owner's own rifle bullets hit another player's proxy and claim the hits ("ClaimHit" RPC, at the tick the
    // proxy showed); the server verifies them against that player's hitbox history and the bullets kill it. J257: aimed at the
    // head, a head hit sends the shooter "PS" (ArrowHit), which flashes its hit marker.
    [Fact]
    public void AClientsBulletHitClaimOnAnotherPlayerIsVerified()
    {
        Assert.True(AttackAnotherPlayer(98, "g " + (int)EItemCode.ARBullet + " 30", true), "no hit marker");
    }

    // J99: the admin's client opens its Roach's window, moves a paint can into the paint slot and applies it ("ApplyPaint"); the
    // server moves it to the painted gear slot, whose gear event equips it on the client's RoachProxy with its paintable mesh manager.
    [Fact]
    public void AClientPaintsItsVehicle()
    {
        GameManager game;
        using (PlayerProcess server = Game.JoinAsAdminClient(out game))
        {
            Game.Run("spawn Roach");
            Game.Run("g " + (int)EItemCode.Paint001 + " 1");
            VehicleClientSimple roach = null;
            Assert.True(Game.StepUntil(() => (roach = Object.FindObjectOfType<VehicleClientSimple>()) != null, 20));
            var inventory = game.FocusedPlayer.GetComponent<PlayerInventory>();
            var storage = roach.GetComponent<Inventory>();
            Assert.True(Game.StepUntil(() => inventory.CountItem((int)EItemCode.Paint001) == 1, 10));
            A8_Vehicles.OpenWindow(roach);
            storage.MoveItem(inventory, 5, System.Array.FindIndex(inventory.Items, i => i != null && i.Item.ItemId == (int)EItemCode.Paint001));
            Assert.True(Game.StepUntil(() => inventory.CountItem((int)EItemCode.Paint001) == 0, 10));
            RoachWindow.Instance.ApplyPaint();
            var gear = roach.GetComponent<EquippedHandlerProxy>().EquippedGearState;
            Assert.True(Game.StepUntil(() => gear.TryGetValue(6, out object state) && state is PaintItemEquippedState, 10));
            Assert.Same(roach.GetComponent<VehicleAttachmentManager>(), ((PaintItemEquippedState)gear[6]).MeshManager);
        }
    }

    // A meteor aimed at a rock explodes on it without fault: its ExplosiveProjectileImpactBehavior finds the rock's stats in its radius
    // (meteors carry no entity effects of their own).
    [Fact]
    public void AMeteorExplodesOnARock()
    {
        Game.Host();
        Vector3 at = new Vector3(1025f, 0.5f, 1030f);
        HNetworkManager.Instance.NetInstantiate("StoneNode", at, Quaternion.identity, 0);
        ServerDirector.PlayableBounds = new Bounds(at, Vector3.zero);
        GameObject meteor = HNetworkManager.Instance.NetInstantiate("Meteor", at + Vector3.up * 200f, Quaternion.identity, GameManager.GetSceneTime());
        var impact = meteor.GetComponent<ExplosiveProjectileImpactBehavior>();
        Assert.True(Game.StepUntil(() => impact.IsDone(), 20), meteor.transform.position.ToString());
        Game.Step(3);
        Assert.False(Game.Logged("Exception"));
    }
}
