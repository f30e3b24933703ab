using System.Linq;
using UnityEngine;
using Xunit;

// Antilag verification of hit claims against the hitbox history the server's player tick writes.
public class WeaponsTests
{
    [Fact]
    public void HitClaimsAreVerifiedAgainstTheRecordedHitboxHistory()
    {
        PlayerProcess client;
        PlayerStatManager player = StatsTests.Join(out client);
        using (client)
        {
            var history = player.GetComponent<HitboxHistoryManager>();
            var entity = player.GetComponent<NetworkEntityManagerBase>();
            // Waits until more than 60 entity times have passed so there is history to query;
            // fails after 20 s.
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

            // The same claim is checked twice: once naming the head, and once through the search
            // of every hitbox, which must report the head.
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

    // The admin's client, its main menu closed, given the item (and more, a "g" command) and holding it (hotbar key 1).
    internal static EquippedHandlerOwner Equip(GameManager game, int item, string more = null)
    {
        MainMenuEvents.Instance.Resume();
        Game.Run("g " + item + " 1");
        if (more != null) Game.Run(more);
        var equip = game.FocusedPlayer.GetComponent<EquippedHandlerOwner>();
        // The item has to be in the inventory before hotbar key 1 is pressed, or there is nothing
        // to equip.
        Assert.True(Game.StepUntil(() => game.FocusedPlayer.GetComponent<PlayerInventory>().CountItem(item) > 0, 20));
        Rewired.ReInput.SetButton("Hotbar1", true);
        Assert.True(Game.StepUntil(() => equip.GetEquippedItem() != null, 20));
        // Released once the item is equipped, so the key is not still down for later presses.
        Rewired.ReInput.SetButton("Hotbar1", false);
        Assert.Equal(item, equip.GetEquippedItem().Item.ItemId);
        return equip;
    }

    private static int Count(EItemCode item)
    {
        return GameManager.Instance.FocusedPlayer.GetComponent<PlayerInventory>().CountItem((int)item);
    }

    // Holds a button until the condition holds.
    private static bool Hold(string button, System.Func<bool> done, int seconds)
    {
        // The button is released even when the condition never held; the result says whether it
        // did.
        Rewired.ReInput.SetButton(button, true);
        bool held = Game.StepUntil(done, seconds);
        Rewired.ReInput.SetButton(button, false);
        return held;
    }

    // Hotbar key 1 equips the hatchet (NetworkEventEquipItem), PrimaryFire swings it; the server's
    // raycast from the cam pivot hits the rock ahead and the hatchet's Damage effect takes its Health until it is removed.
    [Fact]
    public void SwingingAHatchetAtAnEntityTakesItsHealth()
    {
        GameManager game;
        using (PlayerProcess server = Game.JoinAsAdminClient(out game))
        {
            Equip(game, 89);
            GameObject rock = RockAhead();
            // A destroyed rock compares equal to null through Unity's overloaded ==, and a
            // deactivated one is no longer active in the hierarchy. Either counts as removed.
            Assert.True(Hold("PrimaryFire", () => rock == null || !rock.activeInHierarchy, 40));
        }
    }

    // A rock the admin spawns ahead, walked up to and aimed at.
    private static GameObject RockAhead()
    {
        Transform player = GameManager.Instance.FocusedPlayer.transform;
        Game.StepUntil(() => false, 2); // the spawned player's view is reset a moment later; aim after it
        Game.Run("spawn StoneNode");
        ResourceNode rock = null;
        // Only a node within 6 units of the player counts. The assignment inside the lambda keeps
        // the node that was found.
        Assert.True(Game.StepUntil(() => (rock = Object.FindObjectsOfType<ResourceNode>().FirstOrDefault(r => Vector3.Distance(r.transform.position, player.position) < 6f)) != null, 20));
        DevicesTests.Approach(rock.transform);
        return rock.gameObject;
    }

    // The bow sights after equipping, SecondaryFire+PrimaryFire draws, releasing PrimaryFire looses a preloaded
    // arrow (one taken from the inventory) whose SpawningProjectileImpactBehavior applies the bow's Damage to the rock ahead
    // until it is removed.
    [Fact]
    public void ABowDrawnAndReleasedShootsAnArrowIntoTheTarget()
    {
        GameManager game;
        using (PlayerProcess server = Game.JoinAsAdminClient(out game))
        {
            Equip(game, 47, "g " + (int)EItemCode.Arrow + " 30");
            GameObject rock = RockAhead();
            // SecondaryFire stays held for every shot so the bow stays sighted.
            Rewired.ReInput.SetButton("SecondaryFire", true);
            Game.StepUntil(() => false, 2);
            // At most 30 shots, one per arrow given, stopping early once the rock is gone.
            for (int shot = 0; shot < 30 && rock != null && rock.activeInHierarchy; shot++)
            {
                // Held 2 s to draw; the release at the end of Hold looses the arrow.
                Hold("PrimaryFire", () => false, 2);
                DevicesTests.WithoutCreatures(server, () => false, 1);
            }
            Rewired.ReInput.SetButton("SecondaryFire", false);
            Assert.True(rock == null || !rock.activeInHierarchy);
            // With 30 arrows given, at most 15 left means at least 15 were spent.
            Assert.InRange(Count(EItemCode.Arrow), 0, 15);
        }
    }

    // The client's Reload raises the spear, PrimaryFire throws its preloaded SpearProjectile (the spear leaves the
    // inventory); it strikes the rock ahead and lies there as a world item showing the spear, to pick back up.
    [Fact]
    public void ARaisedSpearIsThrownAndLiesWhereItStruck()
    {
        GameManager game;
        using (PlayerProcess server = Game.JoinAsAdminClient(out game))
        {
            EquippedHandlerOwner equip = Equip(game, 128);
            GameObject rock = RockAhead();
            // The cast fails unless item 128 equips a spear state.
            var spear = (SpearItemEquippedState)equip.EquippedState;
            Game.Press("Reload", 0.2f);
            Assert.True(Game.StepUntil(() => spear.IsRaised, 5));
            Game.Press("PrimaryFire", 0.2f);
            // Item 128 is given once, so a count of 0 means the spear has left the inventory.
            Assert.True(Game.StepUntil(() => Count((EItemCode)128) == 0, 10));
            BaseUsableDeviceClient lying = null;
            Assert.True(Game.StepUntil(() => (lying = Object.FindObjectOfType<BaseUsableDeviceClient>()) != null && lying.DisplayData.ItemIcon == (EItemCode)128, 10));
            Assert.InRange(Vector3.Distance(lying.transform.position, rock.transform.position), 0f, 2f); // a metre back along its flight from where it struck
            // Output is read under its lock, the same way it is read wherever this file reads it.
            lock (server.Output) Assert.DoesNotContain(server.Output, l => l.Contains("Exception"));
            Assert.False(Game.Logged("Exception"));
        }
    }

    // Dynamite charged with SecondaryFire is thrown on release (stack -1); its fuse runs out and the ExplosionServer
    // it spawns explodes on the client too (ExplodeScaled to its proxy), where the proxy, moved with the server's body, has come to lie.
    [Fact]
    public void ThrownDynamiteExplodesOnWhatIsInItsRadiusOnly()
    {
        GameManager game;
        using (PlayerProcess server = Game.JoinAsAdminClient(out game))
        {
            // Equip gives one stick and the extra command gives a second. One throw leaves 2 - 1 =
            // 1.
            Equip(game, 155, "g 155 1");
            // Look takes the y component of a view direction, as the head aim in
            // AttackAnotherPlayer shows, so 0.3 tilts the throw upward.
            DevicesTests.Look(0.3f);
            Game.Press("SecondaryFire", 0.5f);
            Assert.True(Game.StepUntil(() => Count((EItemCode)155) == 1, 10));
            ExplosiveDynamicClient dynamite = null;
            Assert.True(Game.StepUntil(() => (dynamite = Object.FindObjectOfType<ExplosiveDynamicClient>()) != null, 5));
            Vector3 hand = dynamite.transform.position, last = hand;
            ExplosionProxy explosion = null;
            Assert.True(Game.StepUntil(() =>
            {
                // Tracks the client's dynamite while it exists, so last keeps its final position
                // after it is gone.
                if (dynamite != null && dynamite.gameObject.activeInHierarchy) last = dynamite.transform.position;
                return (explosion = Object.FindObjectOfType<ExplosionProxy>()) != null;
            }, 20));
            // Thrown more than 5 units from the hand and exploded within 2 units of where it was
            // last seen.
            Assert.True(Vector3.Distance(last, explosion.transform.position) < 2f && Vector3.Distance(hand, last) > 5f, "thrown from " + hand + ", last seen at " + last + ", exploded at " + explosion.transform.position);
            lock (server.Output) Assert.DoesNotContain(server.Output, l => l.Contains("Exception"));
            Assert.False(Game.Logged("Exception"));
        }
    }

    // The shotgun reloads shell by shell from the inventory; each pull fires its pellets (PelletProjectile, 35 each) with a
    // spread that still puts them all into the rock close ahead: two pulls take its 500 Health.
    [Fact]
    public void AShotgunReloadsShellsAndItsPelletsAllHit()
    {
        GameManager game;
        using (PlayerProcess server = Game.JoinAsAdminClient(out game))
        {
            EquippedHandlerOwner equip = Equip(game, 125, "g " + (int)EItemCode.ShotgunShell + " 8");
            // A clip of 6 loaded from the 8 shells given leaves 8 - 6 = 2 in the inventory.
            Assert.True(Game.StepUntil(() => equip.GetEquippedItem().AuxData == 6, 10));
            Assert.Equal(2, Count(EItemCode.ShotgunShell));
            GameObject rock = RockAhead();
            Game.Press("PrimaryFire", 0.2f);
            Assert.True(Game.StepUntil(() => equip.GetEquippedItem().AuxData == 5, 10));
            // At 35 a pellet, 500 Health needs 15 pellets, so the rock survives one pull but not
            // two.
            Assert.True(rock != null && rock.activeInHierarchy);
            Game.StepUntil(() => false, 2);
            Game.Press("PrimaryFire", 0.2f);
            Assert.True(Game.StepUntil(() => equip.GetEquippedItem().AuxData == 4, 10));
            Assert.True(Game.StepUntil(() => rock == null || !rock.activeInHierarchy, 5));
        }
    }

    // On a client of a dedicated server, hotbar key 1 equips the pistol on its own EquippedHandlerOwner
    // too; its PrimaryFire press fires on the server, whose clip count (AuxUpdateClient) comes back to the owner's pistol.
    [Fact]
    public void AClientsOwnPrimaryFireFiresItsEquippedPistol()
    {
        GameManager game;
        using (ConstructionTests.JoinAsClient(out game))
        {
            Game.Run("g 279 1");
            Game.Run("g " + (int)EItemCode.PistolBullet + " 20");
            var equip = game.FocusedPlayer.GetComponent<EquippedHandlerOwner>();
            // Waits for all 20 bullets before equipping, so the clip loads from them.
            Assert.True(Game.StepUntil(() => game.FocusedPlayer.GetComponent<PlayerInventory>().CountItem((int)EItemCode.PistolBullet) == 20, 20));
            Rewired.ReInput.SetButton("Hotbar1", true);
            // A full clip of 12 from 20 bullets leaves 20 - 12 = 8.
            Assert.True(Game.StepUntil(() => equip.GetEquippedItem() != null && equip.GetEquippedItem().AuxData == 12, 20));
            Rewired.ReInput.SetButton("Hotbar1", false);
            Assert.Equal(279, equip.GetEquippedItem().Item.ItemId);
            Assert.Equal(8, game.FocusedPlayer.GetComponent<PlayerInventory>().CountItem((int)EItemCode.PistolBullet));

            Game.StepUntil(() => false, 1);
            Game.Press("PrimaryFire");
            // One shot takes the clip from 12 to 11; the message reports the clip if it does not.
            Assert.True(Game.StepUntil(() => equip.GetEquippedItem().AuxData == 11, 10), "clip " + equip.GetEquippedItem().AuxData);
        }
    }

    // The automatic rifle keeps firing while PrimaryFire is held, each bullet taking its Damage (20) off the rock ahead
    // until it is removed; letting go stops it.
    [Fact]
    public void AnAutomaticRifleFiresWhileTheTriggerIsHeld()
    {
        GameManager game;
        using (PlayerProcess server = Game.JoinAsAdminClient(out game))
        {
            EquippedHandlerOwner equip = Equip(game, 98, "g " + (int)EItemCode.ARBullet + " 30");
            // A clip of 30 takes every bullet given.
            Assert.True(Game.StepUntil(() => equip.GetEquippedItem().AuxData == 30, 10));
            GameObject rock = RockAhead();
            Assert.True(Hold("PrimaryFire", () => rock == null || !rock.activeInHierarchy, 20));
            // Waits a second so the count from the last shot fired has arrived.
            Game.StepUntil(() => false, 1);
            int left = equip.GetEquippedItem().AuxData;
            // At 20 damage a bullet, 500 Health takes 25 bullets, so 30 - 25 = 5 is the most that
            // may be left.
            Assert.InRange(left, 0, 5);
            Game.StepUntil(() => false, 1);
            // The count has not changed a second after release, so firing stopped with the
            // trigger.
            Assert.Equal(left, equip.GetEquippedItem().AuxData);
        }
    }

    // The machine wrench takes disassembly steps off a crate (the owner's charge bar shows what is left), but
    // inside the cell of a stake that has not authorised its holder the hit is refused ("No Build Permission").
    [Fact]
    public void TheMachineWrenchDisassemblesOnlyWhereItsHolderMayBuild()
    {
        GameManager game;
        using (PlayerProcess server = Game.JoinAsAdminClient(out game))
        {
            Equip(game, 314);
            Game.StepUntil(() => false, 2);
            Game.Run("spawn StorageCrate");
            GameObject crate = null;
            Assert.True(Game.StepUntil(() => (crate = GameObject.Find("StorageCrateProxy(Clone)")) != null, 20));
            DevicesTests.Approach(crate.transform);
            UnityEngine.UI.Image bar = ThrowChargeIndicator.Instance.GetComponent<UnityEngine.UI.Image>();
            // A bar that is partly filled shows that some steps have been taken and some remain.
            Assert.True(Hold("PrimaryFire", () => bar.fillAmount > 0f && bar.fillAmount < 1f, 10));
            Game.StepUntil(() => false, 2);

            float left = bar.fillAmount;
            Game.Run("spawn OwnershipStake"); // beyond the crate, in its cell
            Assert.True(Game.StepUntil(() => Object.FindObjectOfType<OwnershipStakeClient>() != null, 20));
            Assert.True(Hold("PrimaryFire", () => System.Array.Exists(Object.FindObjectsOfType<BaseAlert>(), a => a.AlertHash == "Alerts/No Build Permission"), 10));
            // Exact equality: the refused hit must not change the fill at all.
            Assert.Equal(left, bar.fillAmount);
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
            // The variable is set only while the second client process starts, which inherits it,
            // then cleared so later launches do not get it. The teleport below names the same ID.
            System.Environment.SetEnvironmentVariable("STEAM_ID", "76561197960265731");
            PlayerProcess other = Game.Player("-batchmode", "-exec", "connect 127.0.0.1:" + port);
            System.Environment.SetEnvironmentVariable("STEAM_ID", null);
            using (other)
            {
                NetworkEntityManagerPlayerProxy target = null;
                // The only player proxy on this client is the other player's.
                Assert.True(Game.StepUntil(() => (target = Object.FindObjectOfType<NetworkEntityManagerPlayerProxy>()) != null, 60));
                Game.Run("g " + item + " 1");
                Game.Run(more);
                var equip = game.FocusedPlayer.GetComponent<EquippedHandlerOwner>();
                Rewired.ReInput.SetButton("Hotbar1", true);
                Assert.True(Game.StepUntil(() => equip.GetEquippedItem() != null, 20));
                Rewired.ReInput.SetButton("Hotbar1", false);
                Game.Press("MoveForwards", 1.5f);
                Game.Run("teleport 76561197960265731 " + me);
                // Timed from the teleport, so the check below holds the kill to the 10 s of
                // history.
                var since = System.Diagnostics.Stopwatch.StartNew();
                Assert.True(Game.StepUntil(() => Vector3.Distance(target.transform.position, game.FocusedPlayer.transform.position) < 0.5f, 20));
                Game.Press("MoveBackwards", 1f);
                // Stepping back leaves the target 0.8 to 2.5 units away, in reach of a melee
                // thrust.
                Assert.InRange(Vector3.Distance(target.transform.position, game.FocusedPlayer.transform.position), 0.8f, 2.5f);
                if (atHead) // high on the head: a hit just above the chest box starts its next cast inside it, a chest claim at (0,0,0)
                    DevicesTests.Look((target.transform.Find("HitboxHead").position + Vector3.up * 0.2f - game.FocusedPlayer.GetComponentInChildren<Assets.Scripts.Core.CamPivot>().transform.position).normalized.y);

                var marker = Object.FindObjectOfType<CrosshairHitIndicator>();
                bool marked = false;
                Rewired.ReInput.SetButton("PrimaryFire", true);
                // marked records any flash while the trigger is held. The proxy dropping below y =
                // -1000 is taken as the death.
                Assert.True(Game.StepUntil(() => { marked |= marker.AlphaValue > 0; return target.transform.position.y < -1000f; }, 20), "target at " + target.transform.position);
                Rewired.ReInput.SetButton("PrimaryFire", false);
                // 9.5 s leaves a margin under the 10 s the history holds.
                Assert.True(since.Elapsed.TotalSeconds < 9.5, "died " + since.Elapsed.TotalSeconds + " s after being brought");
                // Here the dead player's proxy went ragdoll (a pooled PlayerRagdoll, its body moved away) and is back at its respawn
                Transform body = target.transform.Find("Offset/Model/HighLod");
                Assert.Equal(-1000f, body.localPosition.y);
                Assert.Contains(Object.FindObjectsOfType<CharacterMeshManager>(), m => m.name.StartsWith("PlayerRagdoll"));
                // A local position of zero again means the body is back after respawn.
                Assert.True(Game.StepUntil(() => body.localPosition == Vector3.zero, 30));
                // the owner's own effects (fire, material sound and puff on impact) ran without fault
                lock (Game.Log) Assert.DoesNotContain(Game.Log, l => l.Contains("Exception"));
                // and the other client's proxy of this player equipped the weapon (its proxy's CamPivot) without fault
                lock (other.Output) Assert.DoesNotContain(other.Output, l => l.Contains("Exception"));
                return marked;
            }
        }
    }

    // The owner's spear thrust at another player's proxy claims the hit (NetworkEventClaimAntilagHit, at the tick the
    // proxy showed); the server verifies it against that player's hitbox history and the thrust kills it.
    [Fact]
    public void AClientsMeleeHitClaimOnAnotherPlayerIsVerified()
    {
        AttackAnotherPlayer(226, "g " + (int)EItemCode.Stone + " 1");
    }

    // The owner's own rifle bullets hit another player's proxy and claim the hits ("ClaimHit" RPC, at the tick the
    // proxy showed); the server verifies them against that player's hitbox history and the bullets kill it. Aimed at the
    // head, a head hit sends the shooter "PS" (ArrowHit), which flashes its hit marker.
    [Fact]
    public void AClientsBulletHitClaimOnAnotherPlayerIsVerified()
    {
        Assert.True(AttackAnotherPlayer(98, "g " + (int)EItemCode.ARBullet + " 30", true), "no hit marker");
    }

    // The admin's client opens its Roach's window, moves a paint can into the paint slot and applies it ("ApplyPaint"); the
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
            VehiclesTests.OpenWindow(roach);
            // Moves the paint can from its inventory slot into slot 5 of the Roach's storage.
            storage.MoveItem(inventory, 5, System.Array.FindIndex(inventory.Items, i => i != null && i.Item.ItemId == (int)EItemCode.Paint001));
            Assert.True(Game.StepUntil(() => inventory.CountItem((int)EItemCode.Paint001) == 0, 10));
            RoachWindow.Instance.ApplyPaint();
            var gear = roach.GetComponent<EquippedHandlerProxy>().EquippedGearState;
            // The painted gear slot is 6. The gear state is polled until the server's move reaches
            // the proxy.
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
        // Starts 200 units above the rock, stamped with the current scene time.
        GameObject meteor = HNetworkManager.Instance.NetInstantiate("Meteor", at + Vector3.up * 200f, Quaternion.identity, GameManager.GetSceneTime());
        var impact = meteor.GetComponent<ExplosiveProjectileImpactBehavior>();
        Assert.True(Game.StepUntil(() => impact.IsDone(), 20), meteor.transform.position.ToString());
        // Steps 3 more seconds after impact so the explosion's work has run before the log is
        // checked.
        Game.Step(3);
        Assert.False(Game.Logged("Exception"));
    }
}
