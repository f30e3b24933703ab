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
            Rewired.ReInput.SetButton("PrimaryFire", true);
            var held = System.Diagnostics.Stopwatch.StartNew();
            Game.StepUntil(() => held.Elapsed.TotalSeconds > 0.3, 5);
            Rewired.ReInput.SetButton("PrimaryFire", false);
            Assert.True(Game.StepUntil(() => equip.GetEquippedItem().AuxData == 11, 10), "clip " + equip.GetEquippedItem().AuxData);
        }
    }
}
