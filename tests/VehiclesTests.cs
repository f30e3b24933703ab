using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class VehiclesTests
{
    private static GameObject SpawnVehicle()
    {
        return HNetworkManager.Instance.NetInstantiate("Roach", Vector3.zero, Quaternion.identity, GameManager.GetSceneTime());
    }

    [Fact]
    public void StockVehiclesFitsPartsWhoseStatsReachTheVehicle()
    {
        Game.Host();
        GameObject roach = SpawnVehicle();
        Assert.NotNull(roach);
        var inventory = roach.GetComponent<RestrictedInventory>();
        // Before stocking, every restricted slot is empty.
        Assert.All(inventory.Restrictions, r => Assert.Null(inventory.Items[r.SlotNumber]));

        Game.Run("stockvehicles");
        // After stocking, each restricted slot holds an item of that slot's type.
        Assert.All(inventory.Restrictions, r => Assert.True(inventory.Items[r.SlotNumber].Item.IsSlotType(r.SlotType)));

        var stats = roach.GetComponent<EntityStats>();
        Assert.True(Game.StepUntil(() => stats.GetFluidEffect(EEntityFluidEffectType.EnginePower).GetValue() > 0, 10));
        Assert.True(((IVehicleController)roach.GetComponent<VehicleController4Wheel>()).IsKittedOut());
        // A mass above 1 shows the fitted parts' stats have reached the rigidbody.
        Assert.True(Game.StepUntil(() => roach.GetComponent<Rigidbody>().mass > 1, 10));
    }

    [Fact]
    public void VehicleDecayTimeSetsTheServerConfigOrExplains()
    {
        GameManager game = Game.Start();
        Game.Run("vehicledecaytime 60");
        Assert.Equal(60f, game.ServerConfig.VehicleDecayTime);
        // Without an argument the command only logs its usage, and the earlier 60 stays.
        Game.Run("vehicledecaytime");
        Assert.True(Game.Logged("you must enter: vehicledecaytime <seconds>"));
        Assert.Equal(60f, game.ServerConfig.VehicleDecayTime);
    }

    [Fact]
    public void DestroyedVehicleDropsItsPartsAndIsRemoved()
    {
        Game.Host();
        GameObject roach = SpawnVehicle();
        Game.Run("stockvehicles");
        var stats = roach.GetComponent<EntityStats>();
        // The large negative amount is meant to exceed the Roach's health in one step.
        stats.GetFluidEffect(EEntityFluidEffectType.Damage).AddValue(-100000f, new EntityEffectSourceData(), false, false);
        // A destroyed Roach compares equal to null, and a deactivated one is no longer active in
        // the hierarchy. Either counts as removed.
        Assert.True(Game.StepUntil(() => roach == null || !roach.activeInHierarchy, 10));
        // Dropped parts: an inventory with no vehicle controller on it that holds an engine-slot
        // item.
        Assert.Contains(Object.FindObjectsOfType<Inventory>(), i => i.GetComponent<VehicleControllerBase>() == null && i.Items.Any(x => x != null && x.Item.IsSlotType(Assets.Scripts.Core.ESlotType.RoachEngine)));
    }

    // The admin's client resumes, walks up to its Roach's rear bay and uses it until the server keeps the RoachWindow open.
    internal static void OpenWindow(VehicleClientSimple roach)
    {
        MainMenuEvents.Instance.Resume();
        // The condition is never true, so this always waits the full 2 seconds.
        Game.StepUntil(() => false, 2); // the spawned player's view is reset a moment later; aim after it
        DevicesTests.Approach(roach.transform.Find("RearBay"));
        Assert.True(DevicesTests.Press("Use", () => RoachWindow.Instance.IsOpen));
    }

    // The admin's client fuels its stocked Roach through the RoachWindow and uses its door until it sits powered at the wheel.
    private static CharacterMotorSimple FuelAndSit(GameManager game, VehicleClientSimple roach)
    {
        Game.Run("g " + (int)EItemCode.Gasoline + " 5");
        var inventory = game.FocusedPlayer.GetComponent<PlayerInventory>();
        Assert.True(Game.StepUntil(() => inventory.CountItem((int)EItemCode.Gasoline) == 5, 10));
        DevicesTests.Approach(roach.transform.Find("RearBay"));
        Assert.True(DevicesTests.Press("Use", () => RoachWindow.Instance.IsOpen));
        // The count above reached 5 first, so FindIndex finds a slot here, not -1.
        int slot = System.Array.FindIndex(inventory.Items, i => i != null && i.Item.ItemId == (int)EItemCode.Gasoline);
        roach.GetComponent<Inventory>().MoveItem(inventory, 3, slot);
        Assert.True(Game.StepUntil(() => inventory.CountItem((int)EItemCode.Gasoline) == 0, 10));
        RoachWindow.Instance.Close();
        DevicesTests.Approach(roach.transform.Find("Door"));
        var motor = game.FocusedPlayer.GetComponent<CharacterMotorSimple>();
        Assert.True(Game.Press("Use", () => motor.InsideVehicle == roach.DriverSeat));
        Assert.True(Game.StepUntil(() => roach.Powered, 5));
        return motor;
    }

    // The admin's client uses the stocked vehicle's door (its Use button, "AU"): the seat takes the
    // player (NetworkEventEnterVehicle); the seated player's death ("kill") puts them out (NetworkEventDie).
    [Fact]
    public void UsingAVehicleSeatsThePlayerWhoLeavesItOnDeath()
    {
        GameManager game;
        using (PlayerProcess server = Game.JoinAsAdminClient(out game))
        {
            Game.Run("spawn Roach");
            VehicleClientSimple roach = null;
            Assert.True(Game.StepUntil(() => (roach = Object.FindObjectOfType<VehicleClientSimple>()) != null, 20));
            server.Send("stockvehicles");
            MainMenuEvents.Instance.Resume();
            Game.StepUntil(() => false, 2);
            DevicesTests.Approach(roach.transform.Find("Door"));
            var motor = game.FocusedPlayer.GetComponent<CharacterMotorSimple>();
            Assert.True(Game.Press("Use", () => motor.InsideVehicle == roach.DriverSeat));
            // The seat must hold the very player object the client focuses, not an equal copy.
            Assert.Same(game.FocusedPlayer, roach.DriverSeat.Passenger);

            Game.Run("kill");
            Assert.True(Game.StepUntil(() => motor.InsideVehicle == null, 10));
            Assert.Null(roach.DriverSeat.Passenger);
        }
    }

    // The RoachWindow's claim toggle ("RPCToggleClaim") claims an unclaimed vehicle for the player's identity (the
    // claimer's name shown); toggled again, the claim is dropped.
    [Fact]
    public void PlayerHoldsOneVehicleClaimAndUnclaimsIt()
    {
        GameManager game;
        using (PlayerProcess server = Game.JoinAsAdminClient(out game))
        {
            Game.Run("spawn Roach");
            VehicleClientSimple roach = null;
            Assert.True(Game.StepUntil(() => (roach = Object.FindObjectOfType<VehicleClientSimple>()) != null, 20));
            OpenWindow(roach);
            RoachWindow.Instance.ToggleClaim();
            // A non-empty claim string shows the claimer's name arrived with the claim.
            Assert.True(Game.StepUntil(() => roach.ClientClaimed && roach.ClientClaimString.Length > 0, 10));
            RoachWindow.Instance.ToggleClaim();
            Assert.True(Game.StepUntil(() => !roach.ClientClaimed, 10));
        }
    }

    // A wreck the admin's client takes apart with the vehicle wrench (PrimaryFire until its VehicleDissasembly is
    // emptied, the Disassembled event) rolls its loot config into a drop cache and is removed.
    [Fact]
    public void DisassembledWreckDropsItsLootAndIsRemoved()
    {
        GameManager game;
        using (PlayerProcess server = Game.JoinAsAdminClient(out game))
        {
            MainMenuEvents.Instance.Resume();
            Game.Run("g 304 1");
            var equip = game.FocusedPlayer.GetComponent<EquippedHandlerOwner>();
            // Hotbar1 is held only until something is equipped, then released so it isn't pressed
            // again.
            Rewired.ReInput.SetButton("Hotbar1", true);
            Assert.True(Game.StepUntil(() => equip.GetEquippedItem() != null, 20));
            Rewired.ReInput.SetButton("Hotbar1", false);
            Game.Run("spawn VehicleWreck");
            GameObject wreck = null;
            Assert.True(Game.StepUntil(() => (wreck = GameObject.Find("VehicleWreck(Clone)")) != null, 20));
            DevicesTests.Approach(wreck.transform);
            // PrimaryFire is held until the wreck is destroyed or deactivated, then released.
            Rewired.ReInput.SetButton("PrimaryFire", true);
            Assert.True(Game.StepUntil(() => wreck == null || !wreck.activeInHierarchy, 20));
            Rewired.ReInput.SetButton("PrimaryFire", false);
            // The drop cache appears as an inventory whose name starts with WorldItemCache.
            Assert.True(Game.StepUntil(() => Object.FindObjectsOfType<Inventory>().Any(i => i.name.StartsWith("WorldItemCache")), 10));
        }
    }

    // On the client: the admin's client spawns a Roach (its RoachProxy
    // here), the server console stocks it; using its rear bay opens the RoachWindow, through which the client moves
    // gasoline into it and claims it (the claimer's name shown); using its door (a nested view set by "IV") seats the
    // client: the enter event seats the client's own
    // player in the proxy's seat, the fuelled vehicle powers up ("UpdateStateClient"), held MoveForwards throttles the
    // four-wheel motor, whose wheel forces drive it forwards, held StrafeRight steers it to the right while it stays upright,
    // and its state ("S") reaches the client; Use once the exit is available puts the player out.
    [Fact]
    public void ClientFuelsUsesDrivesAndLeavesTheVehicle()
    {
        GameManager game;
        using (PlayerProcess server = Game.JoinAsAdminClient(out game))
        {
            Game.Run("spawn Roach");
            Game.Run("g " + (int)EItemCode.Gasoline + " 5");
            VehicleClientSimple roach = null;
            Assert.True(Game.StepUntil(() => (roach = Object.FindObjectOfType<VehicleClientSimple>()) != null, 20));
            server.Send("stockvehicles");
            var inventory = game.FocusedPlayer.GetComponent<PlayerInventory>();
            Assert.True(Game.StepUntil(() => inventory.CountItem((int)EItemCode.Gasoline) == 5, 10));
            OpenWindow(roach);
            int slot = System.Array.FindIndex(inventory.Items, i => i != null && i.Item.ItemId == (int)EItemCode.Gasoline);
            roach.GetComponent<Inventory>().MoveItem(inventory, 3, slot);
            Assert.True(Game.StepUntil(() => inventory.CountItem((int)EItemCode.Gasoline) == 0, 10));
            RoachWindow.Instance.ToggleClaim();
            Text claim = RoachWindow.Instance.ClaimText;
            Assert.True(Game.StepUntil(() => roach.ClientClaimed && claim.text == roach.ClientClaimString && claim.text.Length > 0, 10));
            RoachWindow.Instance.Close();

            DevicesTests.Approach(roach.transform.Find("Door"));
            var motor = game.FocusedPlayer.GetComponent<CharacterMotorSimple>();
            Assert.True(Game.Press("Use", () => motor.InsideVehicle == roach.DriverSeat));
            // While seated, the player is parented to the Roach. Leaving the seat unparents them.
            Assert.Same(roach.transform, motor.transform.parent);
            Assert.True(Game.StepUntil(() => roach.Powered, 5));
            Vector3 parked = roach.transform.position;
            Rewired.ReInput.SetButton("MoveForwards", true);
            // Projecting the move onto forward needs more than 3 units gained ahead, not sideways
            // or in reverse.
            bool throttled = Game.StepUntil(() => roach.ThrottleAmount > 0.5f && roach.EngineRPM > 0 && Vector3.Dot(roach.transform.position - parked, roach.transform.forward) > 3f, 10);
            Assert.True(throttled);
            Vector3 heading = roach.transform.forward;
            Rewired.ReInput.SetButton("StrafeRight", true);
            // A positive angle about up is a turn to the right, past 30 degrees from the heading
            // taken before steering.
            bool turned = Game.StepUntil(() => Vector3.SignedAngle(heading, roach.transform.forward, Vector3.up) > 30f, 10);
            Rewired.ReInput.SetButton("StrafeRight", false);
            Rewired.ReInput.SetButton("MoveForwards", false);
            Assert.True(turned);
            // A dot above 0.9 keeps the roof within about 26 degrees of vertical.
            Assert.True(Vector3.Dot(roach.transform.up, Vector3.up) > 0.9f);

            Assert.True(Game.Press("Use", () => motor.InsideVehicle == null));
            Assert.Null(motor.transform.parent);
            Assert.False(roach.Powered);
        }
    }

    // The Roach's unsafe-entry seat refuses a player whose head space above it is blocked (a rock the admin spawned
    // over it), and takes them once the server's console has removed the rock.
    [Fact]
    public void SeatRefusesThePlayerWhileItsHeadSpaceIsBlocked()
    {
        GameManager game;
        using (PlayerProcess server = Game.JoinAsAdminClient(out game))
        {
            MainMenuEvents.Instance.Resume();
            Game.StepUntil(() => false, 2);
            Game.Run("spawn Roach");
            VehicleClientSimple roach = null;
            Assert.True(Game.StepUntil(() => (roach = Object.FindObjectOfType<VehicleClientSimple>()) != null, 20));
            DevicesTests.Look(0.3f); // "spawn" places 4 m along the look: over the Roach's seat
            Game.Run("spawn StoneNode");
            Assert.True(Game.StepUntil(() => GameObject.Find("StoneNode(Clone)") != null, 20));
            DevicesTests.Approach(roach.transform.Find("Door"));
            var motor = game.FocusedPlayer.GetComponent<CharacterMotorSimple>();
            // Use must not seat the player while the stone blocks the head space. False means the
            // wait ran out.
            Assert.False(Game.Press("Use", () => motor.InsideVehicle != null));

            server.Send("destroyall stonenode");
            // Waits for the server to report the destruction before trying the seat again.
            Assert.True(server.WaitFor("Destroyed "));
            Assert.True(Game.Press("Use", () => motor.InsideVehicle == roach.DriverSeat));
        }
    }

    // The admin's client drives its fuelled Roach (held MoveForwards, then StrafeRight) until the hard turn
    // rolls it past 80 degrees: its AttachedBodyCrash has the crash manager throw the driver into a crash body
    // ("CrashVehicle", a seat that can't be left, its proxy seating the client); once it lies still on open ground the body
    // gets them up, puts them out and removes itself.
    [Fact]
    public void RolledVehicleThrowsItsDriverIntoACrashBodyThatGetsThemUp()
    {
        GameManager game;
        using (PlayerProcess server = Game.JoinAsAdminClient(out game))
        {
            Game.Run("spawn Roach");
            VehicleClientSimple roach = null;
            Assert.True(Game.StepUntil(() => (roach = Object.FindObjectOfType<VehicleClientSimple>()) != null, 20));
            server.Send("stockvehicles");
            MainMenuEvents.Instance.Resume();
            Game.StepUntil(() => false, 2);
            CharacterMotorSimple motor = FuelAndSit(game, roach);
            Game.StepUntil(() => false, 2); // the crash manager's immunity after sitting down
            Rewired.ReInput.SetButton("MoveForwards", true);
            // Builds up speed for 1.5 seconds before steering, so the turn is hard enough to roll
            // it.
            Game.StepUntil(() => false, 1.5);
            Rewired.ReInput.SetButton("StrafeRight", true);
            VehiclePassenger crash = null;
            // The name check tells the crash proxy's seat apart from the Roach's own driver seat.
            bool thrown = Game.StepUntil(() => (crash = motor.InsideVehicle) != null && crash.name == "CrashVehicleProxy(Clone)", 15);
            Rewired.ReInput.SetButton("StrafeRight", false);
            Rewired.ReInput.SetButton("MoveForwards", false);
            Assert.True(thrown);
            Assert.Same(crash, crash.GetComponent<VehicleClientSimple>().DriverSeat);
            GameObject body = crash.gameObject;
            // Both must hold: the player is out and the crash body has been destroyed.
            Assert.True(Game.StepUntil(() => motor.InsideVehicle == null && body == null, 20));
            // Scanned under the log's lock so lines appended meanwhile can't race the enumeration.
            lock (Game.Log) Assert.DoesNotContain(Game.Log, l => l.Contains("Exception"));
            lock (server.Output) Assert.DoesNotContain(server.Output, l => l.Contains("Exception"));
        }
    }

    // The admin's client draws its vehicles within its LOD budget (PlayerOwnerLODManager on its own player): five
    // Roaches show their high detail under the options' budget; under `lodbudget 10` the options' bias (0.8) keeps high
    // detail for four of them and the last gets its low detail.
    [Fact]
    public void ClientDrawsItsVehiclesWithinItsLodBudget()
    {
        GameManager game;
        using (PlayerProcess server = Game.JoinAsAdminClient(out game))
        {
            for (int i = 0; i < 5; i++) Game.Run("spawn Roach");
            SimpleVehicleLOD[] lods = null;
            // All five proxies must show high detail before the budget is lowered. The array is
            // kept for the next check.
            Assert.True(Game.StepUntil(() => (lods = Object.FindObjectsOfType<SimpleVehicleLOD>()).Length == 5 && lods.All(l => l.HighLOD[0].activeSelf && !l.LowLOD[0].activeSelf), 20));
            Game.Run("lodbudget 10");
            Assert.True(Game.StepUntil(() => lods.Count(l => l.HighLOD[0].activeSelf) == 4 && lods.Count(l => l.LowLOD[0].activeSelf) == 1, 10));
        }
    }

    // The Roach is sent by cell. The admin's client parks one Roach at the spawn and drives another 300 m
    // away, seated the whole way (its cell subscriptions follow the Roach it sits in, whose proxy stays with it): the
    // parked Roach's proxy is gone from the driver once it is out of the driver's cells, and back when the driver returns.
    [Fact]
    public void DrivenRoachLeavesTheRoachParkedAtTheSpawnAndReturns()
    {
        GameManager game;
        using (PlayerProcess server = Game.JoinAsAdminClient(out game))
        {
            Game.Run("spawn Roach");
            VehicleClientSimple parked = null;
            Assert.True(Game.StepUntil(() => (parked = Object.FindObjectOfType<VehicleClientSimple>()) != null, 20));
            MainMenuEvents.Instance.Resume();
            // Sidesteps for 3 seconds so the second Roach spawns apart from the parked one.
            Game.Press("StrafeLeft", 3f);
            Game.Run("spawn Roach");
            VehicleClientSimple roach = null;
            // Picks whichever Roach proxy is not the parked one.
            Assert.True(Game.StepUntil(() => (roach = Object.FindObjectsOfType<VehicleClientSimple>().FirstOrDefault(r => r != parked)) != null, 20));
            server.Send("stockvehicles");
            CharacterMotorSimple motor = FuelAndSit(game, roach);

            Vector3 start = roach.transform.position;
            Rewired.ReInput.SetButton("MoveForwards", true);
            // Also stops at once if the Roach is gone or the driver is out. The assert then
            // separates those failures from success.
            bool away = Game.StepUntil(() => roach == null || motor.InsideVehicle != roach.DriverSeat || Vector3.Distance(roach.transform.position, start) > 300f, 30);
            Rewired.ReInput.SetButton("MoveForwards", false);
            Assert.True(away && roach != null && motor.InsideVehicle == roach.DriverSeat);
            // Unity's overloaded == makes a destroyed proxy compare equal to null.
            Assert.True(parked == null);

            // Back: off the spawn's bearing it brakes, then turns at a crawl (the throttle only while slow); on it, full throttle.
            Vector3 last = roach.transform.position;
            // Starts high so the first frames count as fast, and an off-bearing Roach brakes
            // rather than steering before the average settles.
            float speed = 100f;
            bool back = Game.StepUntil(() =>
            {
                if (roach == null || motor.InsideVehicle != roach.DriverSeat) return true;
                // Smoothed speed: each frame moves 20% of the way toward distance moved over frame
                // time. Frame time is floored at 0.001 s so a zero delta can't divide by zero.
                // From 100 with the Roach standing still, it reads 80, then 64.
                speed = Mathf.Lerp(speed, (roach.transform.position - last).magnitude / Mathf.Max(Time.deltaTime, 0.001f), 0.2f);
                last = roach.transform.position;
                Vector3 to = start - roach.transform.position;
                // The target is flattened to the ground plane so height differences don't count
                // toward the bearing. With up as the axis, a positive angle means the start lies
                // to the right.
                float angle = Vector3.SignedAngle(roach.transform.forward, new Vector3(to.x, 0, to.z), Vector3.up);
                // Off-bearing is more than 12 degrees either side. Crawling is under 4 units per
                // second of smoothed speed.
                bool off = Mathf.Abs(angle) > 12f, crawling = speed < 4f;
                Rewired.ReInput.SetButton("MoveBackwards", off && !crawling);
                Rewired.ReInput.SetButton("StrafeRight", off && crawling && angle > 0);
                Rewired.ReInput.SetButton("StrafeLeft", off && crawling && angle < 0);
                // Throttle is held on bearing, and also while crawling so the off-bearing turn
                // keeps moving.
                Rewired.ReInput.SetButton("MoveForwards", !off || crawling);
                // Done within 100 units of the start. The early return for a lost Roach or seat
                // also ends the wait, so the assert below tells the cases apart.
                return to.magnitude < 100f;
            }, 90);
            foreach (string button in new[] { "MoveBackwards", "StrafeRight", "StrafeLeft", "MoveForwards" }) Rewired.ReInput.SetButton(button, false);
            // The message shows whether the loop ended by arriving or by losing the Roach or seat.
            Assert.True(back && roach != null && motor.InsideVehicle == roach.DriverSeat, "back " + back + ", in " + motor.InsideVehicle);
            // Two proxies again means the parked Roach has been re-sent to the returning driver.
            Assert.True(Game.StepUntil(() => Object.FindObjectsOfType<VehicleClientSimple>().Length == 2, 10));
        }
    }
}
