/*
 * Exercises the item table, loot rolls, dropped world items, inventory moves and crafting, first
 * inside this process alone and then against a dedicated server child process that this process
 * joins as a client. The in-process tests call Game.Start or Game.Host and read managers directly.
 * The networked tests open a server through Server inside a using block, which disposes the
 * process at the end. They share Give and Mine to fill and read the focused player's inventory.
 * Server-side effects arrive some frames later, so each assertion that depends on them follows a
 * Game.StepUntil wait rather than the call that triggers it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Core;
using UnityEngine;
using Xunit;

public class ItemsTests
{
    [Fact]
    public void ItemTableIsBuiltAtStart()
    {
        Game.Start();
        Dictionary<int, IItem> items = GlobalItemManager.Instance.GetItems();
        // The count must match exactly, so adding or removing any item definition breaks this
        // assertion.
        Assert.Equal(274, items.Count);
        // Each dictionary key must equal its item's own ItemId, so lookups by id and the id stored
        // on the item agree.
        Assert.All(items, kv => Assert.Equal(kv.Key, kv.Value.ItemId));
        Assert.Equal("Items/Wood Log", GlobalItemManager.Instance.GetItem((int)EItemCode.Wood).GetNameKey());
        // Looking up an id with no entry returns null rather than throwing.
        Assert.Null(GlobalItemManager.Instance.GetItem(19999));
    }

    [Fact]
    public void LootRollGivesOnlyItemsOfItsTable()
    {
        Game.Host();
        var seen = new HashSet<EItemCode>();
        // Two hundred rolls make it likely that every entry of the tree stump table shows up at
        // least once, since the final set equality fails if Wood or Coal never came up.
        for (int i = 0; i < 200; i++)
        {
            List<ItemInstance> loot = LootCalculator.Instance.RollConfig(ELootConfig.PropLootConfig_TreeStump);
            Assert.NotEmpty(loot);
            foreach (ItemInstance item in loot)
            {
                seen.Add((EItemCode)item.Item.ItemId);
                Assert.True(item.StackSize >= 1);
            }
        }
        // This is set equality, not a subset check: any item outside Wood and Coal, or either one
        // missing across all rolls, fails the test.
        Assert.Equal(new HashSet<EItemCode> { EItemCode.Wood, EItemCode.Coal }, seen);
    }

    [Fact]
    public void EveryLootTableRollsKnownItems()
    {
        Game.Host();
        // Walks every value of the enum, so a new loot config is checked without changing this
        // test.
        foreach (ELootConfig config in Enum.GetValues(typeof(ELootConfig)))
        {
            for (int i = 0; i < 20; i++)
            {
                foreach (ItemInstance item in LootCalculator.Instance.RollConfig(config))
                {
                    // A null Item means the roll produced an id that the item table cannot
                    // resolve.
                    Assert.True(item.Item != null, config + " rolls an item missing from the item table");
                    Assert.True(item.StackSize > 0, config + " rolls an empty stack");
                }
            }
        }
    }

    [Fact]
    public void DroppedItemLiesInTheWorldAsOneSlot()
    {
        Game.Host();
        ItemInstance wood = GlobalItemManager.Instance.ConstructItem(EItemCode.Wood, 7);
        GameObject dropped = GlobalItemManager.SpawnWorldItem(wood, Vector3.zero, Vector3.zero);
        // Three frames pass before the spawned object's Inventory component is read.
        Game.Step(3);
        Inventory storage = dropped.GetComponent<Inventory>();
        Assert.Equal(1, storage.Capacity);
        // Same, not Equal: the single slot holds the very instance that was passed to
        // SpawnWorldItem.
        Assert.Same(wood, storage.GetSlot(0));
    }

    // A dedicated server (Player process) and this process as its client, joined and spawned.
    private static PlayerProcess Server(bool admin = true)
    {
        // Each server takes its own port from Game.NextPort, so servers started one after another
        // in a run do not share a port.
        int port = Game.NextPort();
        // With admin set, the exec string chains a second command after a ';', adding this
        // process's Steam id as admin. The client that joins next can then use admin commands such
        // as "g". Without it, the command is just "host <port>".
        string exec = "host " + port + (admin ? ";addadmin " + Steamworks.SteamUser.GetSteamID().m_SteamID : "");
        PlayerProcess server = Game.Player("-batchmode", "-nographics", "-exec", exec);
        // The connect below happens only after this state change appears in the server's output.
        Assert.True(server.WaitFor("Game state Ready -> Hosting", 60));
        GameManager game = Game.Start();
        Game.Run("connect 127.0.0.1:" + port);
        // Returns only after the client reaches ClientReady, so callers can read the focused
        // player right away.
        Assert.True(Game.StepUntil(() => game.GameState == EGameState.ClientReady, 60));
        return server;
    }

    private static PlayerInventory Mine()
    {
        // Resolved through GameManager.Instance on every call rather than cached, so it follows
        // whichever player is focused at that moment.
        return GameManager.Instance.FocusedPlayer.GetComponent<PlayerInventory>();
    }

    private static void Give(EItemCode item, int count)
    {
        // Records the count before the command so the wait checks for exactly count more. For
        // example, holding 10 and giving 5 waits for 15. The items come from the server, so this
        // only succeeds for an admin client.
        int before = Mine().CountItem((int)item);
        Game.Run("g " + (int)item + " " + count);
        Assert.True(Game.StepUntil(() => Mine().CountItem((int)item) == before + count, 20));
    }

    [Fact]
    public void GiveCommandFillsFullStacksIntoTheInventory()
    {
        using (Server())
        {
            // Reads the stack limit from the item table instead of hard-coding it, so the expected
            // slot layout follows the data.
            int max = GlobalItemManager.Instance.GetItem((int)EItemCode.Wood).MaxStackSize;
            // Asks for max * 2 + 3 wood. If max were 100, that is 203 wood: slots 0 and 1 end up
            // full and slot 2 holds the remaining 3.
            Give(EItemCode.Wood, max * 2 + 3);
            PlayerInventory inventory = Mine();
            Assert.Equal(max, inventory.GetSlot(0).StackSize);
            Assert.Equal(max, inventory.GetSlot(1).StackSize);
            Assert.Equal(3, inventory.GetSlot(2).StackSize);
            // The player inventory has a fixed 26 slots.
            Assert.Equal(26, inventory.Capacity);
        }
    }

    [Fact]
    public void GiveCommandIsRefusedToNonAdmins()
    {
        using (Server(admin: false))
        {
            Game.Run("g " + (int)EItemCode.Wood + " 5");
            // A predicate that is never true makes StepUntil simply step for the whole limit,
            // giving the server time to answer. Its result is ignored. The same pattern appears in
            // later tests.
            Game.StepUntil(() => false, 3);
            Assert.Equal(0, Mine().CountItem((int)EItemCode.Wood));
        }
    }

    [Fact]
    public void SplitMoveAndSlotRules()
    {
        using (Server())
        {
            Give(EItemCode.Wood, 10);
            PlayerInventory inventory = Mine();
            // Splitting a stack of 10 leaves 5 in slot 0 and puts 5 in the next free slot, slot 1.
            inventory.SplitSlot(0);
            Assert.True(Game.StepUntil(() => inventory.GetSlot(1) != null && inventory.GetSlot(0).StackSize == 5));
            // MoveItem is called on the target inventory; its arguments are the source inventory,
            // the target slot and the source slot. Here the call moves slot 1 into slot 17.
            inventory.MoveItem(inventory, 17, 1);
            Assert.True(Game.StepUntil(() => inventory.GetSlot(17) != null && inventory.GetSlot(1) == null));
            Assert.Equal(5, inventory.GetSlot(17).StackSize);
            // Moving onto a slot that holds the same item merges the stacks: 5 + 5 = 10 in slot
            // 17, and slot 0 empties.
            inventory.MoveItem(inventory, 17, 0);
            Assert.True(Game.StepUntil(() => inventory.GetSlot(0) == null && inventory.GetSlot(17) != null && inventory.GetSlot(17).StackSize == 10));
            // wood is no head gear: the move into the head slot is refused and the stack stays
            inventory.MoveItem(inventory, 8, 17);
            // The refusal produces no change to wait for, so the test steps a fixed time and then
            // checks that both slots are untouched.
            Game.StepUntil(() => false, 2);
            Assert.Null(inventory.GetSlot(8));
            Assert.Equal(10, inventory.GetSlot(17).StackSize);
        }
    }

    // The client drops slot 0 as ItemSlot's drag-out does (a step ahead); the world item reaches the client
    // with its icon and stack (WorldItemUsableServer's full display data), and the server ages the raw steak in it without
    // fault. Walking up to it and looking at it, the server's look ray touches it, and pressing Use gives the stack back
    // and removes the item from the world.
    [Fact]
    public void DroppedSlotIsPickedBackUpWithUse()
    {
        using (PlayerProcess server = Server())
        {
            Give(EItemCode.RawSteak, 1);
            PlayerInventory inventory = Mine();
            MainMenuEvents.Instance.Resume();
            WorldItemInteractClient look = inventory.GetComponent<WorldItemInteractClient>();
            // Drops the stack from the look origin along the look direction.
            inventory.DropSlot(0, look.transform.position, look.LookDirection);
            BaseUsableDeviceClient dropped = null;
            // The assignment inside the predicate captures the client-side object once it exists,
            // and the stack size of 1 shows that its display data has arrived.
            Assert.True(Game.StepUntil(() => (dropped = UnityEngine.Object.FindObjectOfType<BaseUsableDeviceClient>()) != null && dropped.DisplayData.ItemStackSize == 1));
            Assert.Equal(EItemCode.RawSteak, dropped.DisplayData.ItemIcon);
            Assert.Equal(EInteractionVerb.ItemIconDefer, dropped.DisplayData.InteractionVerb);
            Assert.Null(inventory.GetSlot(0));
            Game.StepUntil(() => false, 2); // the server's slow updates of the world item, come to rest
            DevicesTests.Approach(dropped.transform);
            // Game.Press presses Use and reports whether the predicate became true.
            Assert.True(Game.Press("Use", () => inventory.CountItem((int)EItemCode.RawSteak) == 1));
            // Either a destroyed object or an inactive one counts as removed from the world.
            Assert.True(Game.StepUntil(() => dropped == null || !dropped.gameObject.activeInHierarchy));
            // Output is read under its lock, because it is shared with whatever appends the
            // server's lines.
            lock (server.Output) Assert.DoesNotContain(server.Output, l => l.Contains("Exception"));
        }
    }

    // A quick-move (ItemSlot's click with AutoEquip held: PlayerHudManager picks the target range, the storage
    // sends RPCAutoMoveItem) sends a hotbar stack into the main inventory, whose first slot is 16 (past the gear
    // slots and the inventory window's first slot), and from there back onto the hotbar. A right-click splits it in two.
    [Fact]
    public void QuickMoveSendsAStackBetweenHotbarAndMainInventory()
    {
        using (Server())
        {
            Give(EItemCode.Wood, 10);
            PlayerInventory inventory = Mine();
            // Hotbar slot 0 is inventory slot 0; the quick-move sends its stack to 16, the first
            // main-inventory slot.
            QuickMove(GameObject.Find("HotbarSlot0").GetComponent<ItemSlot>());
            Assert.True(Game.StepUntil(() => inventory.GetSlot(0) == null && inventory.GetSlot(16) != null));
            Assert.Equal(10, inventory.GetSlot(16).StackSize);
            // Holding Inventory for two frames opens the window so that its ItemSlots can be read.
            Rewired.ReInput.SetButton("Inventory", true);
            Game.Step(2);
            Rewired.ReInput.SetButton("Inventory", false);
            Assert.Equal(16, InventoryWindow.Instance.ItemSlots[0].GetSlotNumber());
            QuickMove(InventoryWindow.Instance.ItemSlots[0]);
            Assert.True(Game.StepUntil(() => inventory.GetSlot(16) == null && inventory.GetSlot(0) != null));
            // In Unity's PointerEventData, pointerId -2 is the right mouse button.
            GameObject.Find("HotbarSlot0").GetComponent<ItemSlot>().OnPointerUp(new UnityEngine.EventSystems.PointerEventData(null) { pointerId = -2 });
            // Splitting the 10 that returned to slot 0 leaves 5 there and puts 5 in slot 1.
            Assert.True(Game.StepUntil(() => inventory.GetSlot(1) != null && inventory.GetSlot(1).StackSize == 5), "a right-click did not split the stack");
            Game.StepUntil(() => false, 1);
            Assert.Equal(5, inventory.GetSlot(0).StackSize);
            Assert.Equal(5, inventory.GetSlot(1).StackSize);
        }
    }

    private static void QuickMove(ItemSlot slot)
    {
        // AutoEquip must be held while OnPointerUp runs, since that is when the click reads it. It
        // is released right after so later clicks are plain. pointerId -1 is the left mouse
        // button.
        Rewired.ReInput.SetButton("AutoEquip", true);
        slot.OnPointerUp(new UnityEngine.EventSystems.PointerEventData(null) { pointerId = -1 });
        Rewired.ReInput.SetButton("AutoEquip", false);
    }

    // An admin spawns a workbench ahead and walks up to it; materials moved into its storage are
    // crafted there by a Workbench recipe: the blade spins and sawdust flies while crafting, and the product lands in
    // the bench's storage.
    [Fact]
    public void WorkbenchCraftsFromItsOwnStorage()
    {
        using (Server())
        {
            // Wood is given first, so it sits in slot 0 and flint in slot 1, as the moves below
            // expect.
            Give(EItemCode.Wood, 5);
            Give(EItemCode.Flint, 5);
            PlayerInventory inventory = Mine();
            Game.Run("spawn Workbench");
            WorkbenchProxy bench = null;
            Assert.True(Game.StepUntil(() => (bench = UnityEngine.Object.FindObjectOfType<WorkbenchProxy>()) != null));
            MainMenuEvents.Instance.Resume();
            Rewired.ReInput.SetButton("MoveForwards", true);
            // Moves forward until within 2 units of the bench or until the limit of 10 runs out.
            Game.StepUntil(() => Vector3.Distance(inventory.transform.position, bench.transform.position) < 2f, 10);
            Rewired.ReInput.SetButton("MoveForwards", false);
            Game.StepUntil(() => false, 1);
            CrafterWindow window = CrafterWindow.Instance;
            Assert.True(DevicesTests.Press("Use", () => window.IsOpen));
            Inventory storage = bench.GetComponent<Inventory>();
            // Moves the player's slot 0 into bench slot 0 and player slot 1 into bench slot 1,
            // since the call is made on the bench's storage with the player's inventory as source.
            storage.MoveItem(inventory, 0, 0);
            storage.MoveItem(inventory, 1, 1);
            Assert.True(Game.StepUntil(() => storage.CountItem((int)EItemCode.Wood) == 5 && storage.CountItem((int)EItemCode.Flint) == 5));
            // The first recipe produces StoneHatchet. The first button in the list, which includes
            // inactive buttons, is the one clicked to select it.
            Assert.Equal(EItemCode.StoneHatchet, ((ItemGeneratorStatic)bench.RecipeDefinitions.GetRecipeByIndex(0).Generator).ItemId);
            window.RecipeContainer.GetComponentsInChildren<UnityEngine.UI.Button>(true)[0].onClick.Invoke();
            window.CraftButtonPressed();
            Assert.True(Game.StepUntil(() => bench.ItemQueue.Count == 1 && bench.SawDustParticles.isPlaying));
            Quaternion blade = bench.Blade.rotation;
            // The blade must turn within the limit of 2 while the item is queued.
            Assert.True(Game.StepUntil(() => bench.Blade.rotation != blade, 2));
            Assert.True(Game.StepUntil(() => storage.CountItem((int)EItemCode.StoneHatchet) == 1, 20));
            // The craft consumed all 5 wood from the bench's storage; flint is not checked.
            Assert.Equal(0, storage.CountItem((int)EItemCode.Wood));
            Assert.True(Game.StepUntil(() => bench.ItemQueue.Count == 0 && !bench.SawDustParticles.isPlaying));
        }
    }

    [Fact]
    public void CancelledCraftRefundsItsMaterials()
    {
        using (Server())
        {
            Give(EItemCode.Wood, 20);
            PlayerInventory inventory = Mine();
            CrafterProxy crafter = inventory.GetComponent<CrafterProxy>();
            Rewired.ReInput.SetButton("Inventory", true);
            Game.Step(2);
            Rewired.ReInput.SetButton("Inventory", false);
            // Switches the open inventory window to hand crafting, which the player's own
            // CrafterProxy serves.
            InventoryWindow.Instance.ToggleHandCraft();
            CrafterWindow window = CrafterWindow.Instance;
            window.RecipeContainer.GetComponentsInChildren<UnityEngine.UI.Button>(true)[0].onClick.Invoke();
            window.CraftButtonPressed();
            // Queuing the first recipe takes all 20 wood out of the inventory at once.
            Assert.True(Game.StepUntil(() => crafter.ItemQueue.Count == 1 && inventory.CountItem((int)EItemCode.Wood) == 0));
            Assert.True(Game.StepUntil(() => window.QueueContainer.GetComponentsInChildren<WorkbenchQueueItemDisplay>().Length == 1, 10));
            window.QueueContainer.GetComponentInChildren<WorkbenchQueueItemDisplay>().CancelButton.onClick.Invoke();
            // Cancelling the only queued entry returns the full 20 wood.
            Assert.True(Game.StepUntil(() => crafter.ItemQueue.Count == 0 && inventory.CountItem((int)EItemCode.Wood) == 20));
            // Confirms the cancelled craft produced no Workbench.
            Assert.Equal(0, inventory.CountItem((int)EItemCode.Workbench));
        }
    }
}
