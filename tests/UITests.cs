using System;
using System.IO;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The client's front end: the menu scene GameManager creates on a client (Resources/UIFocusManager), the
// connection prompt, the console window, languages from Translations/*.csv chosen by the saved options.
public class UITests : IDisposable
{
    /// <summary>
    /// Beside the Assets folder, where the game reads the language files.
    /// </summary>
    private static readonly string Translations = Path.Combine(Application.dataPath, "..", "Translations");

    public void Dispose()
    {
        // Deletes the language files and every option key these tests save, so later tests and
        // starts see the defaults.
        if (Directory.Exists(Translations)) Directory.Delete(Translations, true);
        foreach (string key in new[] { "HWConfig_Language", "HWConfig_FoV", "HWConfig_MasterVolume", "HWConfig_AnistropicFiltering", "HWConfig_ShadowResolution", "HWConfig_InputBehaviour", "HWConfig_KeyboardMapping", "HWConfig_MouseMapping" }) PlayerPrefs.DeleteKey(key);
        PlayerPrefs.Save();
    }

    [Fact]
    public void PromptShowsConnectingInSavedLanguageThenKickReason()
    {
        Directory.CreateDirectory(Translations);
        // The header names the columns, and each row maps a key to its text in each language.
        File.WriteAllText(Path.Combine(Translations, "a13.csv"), "Key,English,Deutsch\nUI/Connecting,Connecting,Verbinde\n");
        // Saved before the client starts, so the language is chosen from it at start.
        PlayerPrefs.SetString("HWConfig_Language", "Deutsch");
        PlayerPrefs.Save();
        int port = Game.NextPort();
        using (PlayerProcess server = Game.Player("-batchmode", "-nographics", "-exec", "host " + port))
        {
            Assert.True(server.WaitFor("Game state Ready -> Hosting", 60));
            GameManager client = Game.Start();
            Game.Run("connect 127.0.0.1:" + port);
            // Checked with no step in between, so the prompt has to be set by the connect command
            // itself.
            Assert.Equal(PromptPanel.PromptState.Connecting, PromptPanel.Instance.State);
            // The prompt shows the message in capitals: "Verbinde" becomes "VERBINDE".
            Assert.Equal("VERBINDE", PromptPanel.Instance.MessageText.text);
            Assert.True(PromptPanel.Instance.LoadScreenContainer.activeSelf);
            // Not asserted: the kick below is what is being tested.
            Game.StepUntil(() => client.GameState == EGameState.ClientReady, 30);
            server.Send("kick 7656 Too Loud");
            Assert.True(Game.StepUntil(() => PromptPanel.Instance.State == PromptPanel.PromptState.Kicked, 30));
            // The kick reason is also shown in capitals.
            Assert.Contains("TOO LOUD", PromptPanel.Instance.MessageText.text);
            Assert.False(PromptPanel.Instance.LoadScreenContainer.activeSelf);
            // After the kick the client returns to the menu state, not an error state.
            Assert.True(Game.StepUntil(() => client.GameState == EGameState.Ready, 20));
        }
    }

    [Fact]
    public void HostingOpensConsoleWindowThatRunsTypedCommands()
    {
        GameManager game = Game.Host();
        Game.Step(2);
        Assert.True(ConsoleUIManager.Instance.IsOpen);
        Assert.True(UIFocusManager.Instance.InputLocked);
        Assert.True(MainMenuEvents.Instance.DisconnectButton.gameObject.activeSelf);
        Assert.Same(ConsoleUIManager.Instance, SimpleWindowManager.GetWindow("ConsoleWindow"));
        // Two commands separated by ';' must both run.
        ConsoleUIManager.Instance.InputField.text = "servername A13 Console;maxplayers 7";
        Rewired.ReInput.SetButton("TextChat", true);
        Game.Step(2);
        Rewired.ReInput.SetButton("TextChat", false);
        Assert.Equal(7, game.ServerConfig.MaxPlayers);
        // The field is cleared once the input is submitted.
        Assert.Equal(string.Empty, ConsoleUIManager.Instance.InputField.text);
        Game.Step(2);
        // The echo appears only after further steps, so it is checked after the settings.
        Assert.Contains("> maxplayers 7", ConsoleUIManager.Instance.TextOutput.text);
    }

    // A client joined to a Player server: the stat bars show the player's full
    // health, a given item lands in hotbar slot 0 (hovered: its tooltip panels after the delay) with an "item received" toast, the server's spawn-protection
    // notice reaches the text alert panel, and the Inventory key opens the window over the slots past the hotbar.
    [Fact]
    public void JoinedClientHudShowsHealthHotbarItemAlertsAndInventory()
    {
        int port = Game.NextPort();
        using (PlayerProcess server = Game.Player("-batchmode", "-nographics", "-exec", "host " + port + ";addadmin " + Steamworks.SteamUser.GetSteamID().m_SteamID))
        {
            Assert.True(server.WaitFor("Game state Ready -> Hosting", 60));
            GameManager client = Game.Start();
            Game.Run("connect 127.0.0.1:" + port);
            Assert.True(Game.StepUntil(() => client.GameState == EGameState.ClientReady && client.FocusedPlayer != null, 60));
            Game.Step(2);
            StatBarHealth health = UnityEngine.Object.FindObjectOfType<StatBarHealth>();
            // 1 is a full bar; compared to 2 decimal places.
            Assert.Equal(1f, health.GoodSlider.value, 2);
            Game.Run("g " + (int)EItemCode.Stone + " 3");
            Assert.True(Game.StepUntil(() => Slot0().Item != null, 20));
            Assert.Equal((int)EItemCode.Stone, Slot0().Item.Item.ItemId);
            Assert.Equal(3, Slot0().Item.StackSize);
            Slot0().OnPointerEnter(null);
            Assert.True(Game.StepUntil(() => ItemTooltip.Instance.gameObject.activeSelf, 5));
            Assert.Contains("STONE", ItemTooltip.Instance.GetComponentInChildren<TooltipTitlePanel>().TitleText.text);
            // Shown as count/maximum stack, for example "3/" followed by the stone's maximum.
            Assert.Equal("3/" + Slot0().Item.Item.MaxStackSize, ItemTooltip.Instance.GetComponentInChildren<TooltipGenericMainPanel>().StackSize.text);
            Slot0().OnPointerExit(null);
            // The tooltip hides at once on exit, with no delay.
            Assert.False(ItemTooltip.Instance.gameObject.activeSelf);
            // Item alerts are keyed "ITEM_" followed by the item id.
            Assert.True(Game.StepUntil(() => Alert("ITEM_" + (int)EItemCode.Stone) != null, 10));
            Assert.Equal(3, Alert("ITEM_" + (int)EItemCode.Stone).ItemCount);
            // Sent once spawn protection ends, which can take up to 30.
            Assert.True(Game.StepUntil(() => Alert("Alerts/Spawn Protection Removed") is GenericAlertPanel, 30));
            Rewired.ReInput.SetButton("Inventory", true);
            Game.Step(2);
            Rewired.ReInput.SetButton("Inventory", false);
            Assert.True(InventoryWindow.Instance.IsOpen);
            // The window shows only the slots from StartAtSlot on, so with a capacity of, say, 40
            // and StartAtSlot 8 there are 32 slots.
            Assert.Equal(client.FocusedPlayer.GetComponent<PlayerInventory>().Capacity - InventoryWindow.Instance.StartAtSlot, InventoryWindow.Instance.ItemSlots.Count);
        }
    }

    // The Chat key opens typing (input locked), TextChat sends the typed line, the server relays it into the chat panel.
    // `kill` shows the respawn countdown, the health ring empties; the crosshair is found by name.
    [Fact]
    public void JoinedClientChatsThenDiesAndSeesRespawnTimer()
    {
        int port = Game.NextPort();
        using (PlayerProcess server = Game.Player("-batchmode", "-nographics", "-exec", "host " + port))
        {
            Assert.True(server.WaitFor("Game state Ready -> Hosting", 60));
            GameManager client = Game.Start();
            Game.Run("connect 127.0.0.1:" + port);
            Assert.True(Game.StepUntil(() => client.GameState == EGameState.ClientReady && client.FocusedPlayer != null, 60));
            Press("Chat");
            Assert.True(ChatWindow.Instance.IsChatting);
            Assert.True(UIFocusManager.Instance.InputLocked);
            ChatWindow.Instance.ChatInput.text = "hello from the chat window";
            Game.StepUntil(() => false, 1);
            Press("TextChat");
            // Sending releases the input lock that opening the chat took.
            Assert.False(UIFocusManager.Instance.InputLocked);
            Assert.Equal(string.Empty, ChatWindow.Instance.ChatInput.text);
            Assert.True(Game.StepUntil(() => ChatWindow.Instance.TextOutput.text.Contains("hello from the chat window"), 20));

            Assert.NotNull(GameObject.Find("Crosshair").GetComponent<Crosshair>());
            Image ring = UnityEngine.Object.FindObjectOfType<HealthCrosshair>().GetComponent<Image>();
            // More than 0.9 means full health before the kill.
            Assert.True(Game.StepUntil(() => ring.fillAmount > 0.9f, 10));
            Game.Run("kill");
            Assert.True(Game.StepUntil(() => RespawnTimer.Instance.GetComponent<CanvasGroup>().alpha == 1f, 20));
            Assert.True(Game.StepUntil(() => RespawnTimer.Instance.Timer.text != string.Empty && ring.fillAmount < 0.1f, 10));
            // int.Parse throws unless the timer shows a whole number. The number must be between 1
            // and 60.
            Assert.InRange(int.Parse(RespawnTimer.Instance.Timer.text), 1, 60);
        }
    }

    // The inventory window's hand-craft button opens the crafting window over the player's recipes; the hatchet's
    // recipe button selects it (product shown), Craft queues it (a queue row), the materials go and the hatchet comes.
    [Fact]
    public void InventoryOpensHandCraftingWindowThatCraftsTheSelectedRecipe()
    {
        GameManager game;
        using (PlayerProcess server = Game.JoinAsAdminClient(out game))
        {
            PlayerInventory inventory = game.FocusedPlayer.GetComponent<PlayerInventory>();
            Game.Run("g " + (int)EItemCode.Wood + " 5");
            Game.Run("g " + (int)EItemCode.Flint + " 5");
            Assert.True(Game.StepUntil(() => inventory.CountItem((int)EItemCode.Flint) == 5, 20));
            Press("Inventory");
            InventoryWindow.Instance.ToggleHandCraft();
            CrafterWindow window = CrafterWindow.Instance;
            Assert.True(window.IsOpen);
            Button[] recipes = window.RecipeContainer.GetComponentsInChildren<Button>(true);
            // `true` includes inactive buttons, so there is one button for every recipe.
            Assert.Equal(window.Crafter.RecipeDefinitions.GetRecipeCount(), recipes.Length);
            // Selected by position: the fourth button must be the stone hatchet's.
            recipes[3].onClick.Invoke();
            Assert.True(Game.StepUntil(() => window.TargetItemSprite.Item.Item.ItemId == (int)EItemCode.StoneHatchet, 10));
            window.CraftButtonPressed();
            Assert.True(Game.StepUntil(() => window.QueueContainer.GetComponentsInChildren<WorkbenchQueueItemDisplay>().Length == 1, 10));
            Assert.True(Game.StepUntil(() => inventory.CountItem((int)EItemCode.StoneHatchet) == 1, 20));
            // All 5 flint are used up by the one hatchet.
            Assert.Equal(0, inventory.CountItem((int)EItemCode.Flint));
            // The queue row disappears once the craft finishes.
            Assert.True(Game.StepUntil(() => window.QueueContainer.GetComponentsInChildren<WorkbenchQueueItemDisplay>().Length == 0, 10));
        }
    }

    // An ownership stake ahead of the admin's client: using it opens the OwnershipStakeWindow, its amber slot
    // over the stake's storage; Authorize sends the player's claim and the server's authorised list comes back.
    [Fact]
    public void OwnershipStakeWindowAuthorizesThePlayer()
    {
        GameManager game;
        using (PlayerProcess server = Game.JoinAsAdminClient(out game))
        {
            Game.Run("spawn OwnershipStake");
            OwnershipStakeClient stake = null;
            Assert.True(Game.StepUntil(() => (stake = UnityEngine.Object.FindObjectOfType<OwnershipStakeClient>()) != null, 20));
            MainMenuEvents.Instance.Resume();
            DevicesTests.Approach(stake.transform);
            OwnershipStakeWindow window = OwnershipStakeWindow.Instance;
            // Up to 4 presses, as in the campfire test, since one press may not open the window.
            for (int i = 0; i < 4 && !window.IsOpen; i++)
            {
                Rewired.ReInput.SetButton("Use", true);
                Game.StepUntil(() => false, 1);
                Rewired.ReInput.SetButton("Use", false);
                Game.StepUntil(() => window.IsOpen, 2);
            }
            Assert.True(window.IsOpen);
            Assert.Same(stake.Storage, window.AmberSlot.Storage);
            // Checked first, so the authorisation below is the change being tested.
            Assert.False(stake.IsAuthorised);
            window.ToggleAuthorize();
            Assert.True(Game.StepUntil(() => stake.IsAuthorised && window.AuthorizedPlayersLabel.text != string.Empty, 10));
        }
    }

    // The main menu's options window: the FoV slider moved, and Reload rebound (a left click on its button
    // listens for the next key: T); Apply saves both (HWConfig_*) and the next start loads them.
    [Fact]
    public void OptionsWindowAppliesFieldOfViewAndReboundKeyKeptOverRestart()
    {
        Game.Start();
        MainMenuEvents.Instance.OpenOptions();
        OptionsMenu menu = OptionsMenu.Instance;
        Game.Step(2);
        Slider fov = menu.GraphicsContainer.GetComponentInChildren<Slider>();
        // 90 is the default field of view.
        Assert.Equal(90f, fov.value);
        fov.value = 75f;
        // The graphics page is turned off and the controls page on, to reach the key bindings.
        menu.GraphicsToggle.isOn = false;
        menu.ControlsToggle.isOn = true;
        Game.Step(2);
        OptionsControlAssigner reload = Array.Find(menu.ControlsContainer.GetComponentsInChildren<OptionsControlAssigner>(), a => a.DescriptiveName == "Reload");
        OptionsAssignerButton button = reload.GetComponentInChildren<OptionsAssignerButton>();
        Assert.Equal("R", button.GetComponentInChildren<Text>().text);
        // Only a left click starts listening for a new key.
        button.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null) { button = UnityEngine.EventSystems.PointerEventData.InputButton.Left });
        Game.Step();
        Assert.True(menu.ControlManager.InputListenerPrompt.activeSelf);
        // Feeds T as the next key pressed while listening.
        GameManager.Instance.CurrentPlayerInput.controllers.Keyboard.pressedKey = KeyCode.T;
        Game.Step(2);
        Assert.False(menu.ControlManager.ListeningForMapping);
        Assert.Equal("T", button.GetComponentInChildren<Text>().text);
        menu.Apply();
        Assert.False(menu.IsOpen);

        // A fresh start must load both values from the saved options.
        Game.Start();
        Assert.Equal(75f, OptionsManager.Instance.CurrentOptions.Graphics.FoV);
        Assert.Equal(KeyCode.T, GameManager.Instance.CurrentPlayerInput.controllers.maps.GetFirstElementMapWithAction("Reload", true).keyCode);
    }

    // The Inventory key opens the character window with the inventory, on its slots page: the player's equipment
    // slots (8 to 15) over its storage; the key again closes both.
    [Fact]
    public void InventoryKeyOpensCharacterWindowOnItsSlotsPage()
    {
        GameManager game;
        using (PlayerProcess server = Game.JoinAsAdminClient(out game))
        {
            Press("Inventory");
            Assert.True(InventoryWindow.Instance.IsOpen && CharacterWindow.Instance.IsOpen);
            Assert.True(CharacterSlotsWindow.Instance.gameObject.activeInHierarchy);
            Assert.False(CharacterStatsWindow.Instance.gameObject.activeSelf);
            PlayerInventory inventory = game.FocusedPlayer.GetComponent<PlayerInventory>();
            Assert.All(CharacterSlotsWindow.Instance.Slots, s => Assert.Same(inventory, s.Storage));
            // The equipment slots are inventory slots 8 to 15, in that order.
            Assert.Equal(new[] { 8, 9, 10, 11, 12, 13, 14, 15 }, Array.ConvertAll(CharacterSlotsWindow.Instance.Slots, s => s.GetSlotNumber()));
            Press("Inventory");
            Assert.False(InventoryWindow.Instance.IsOpen || CharacterWindow.Instance.IsOpen);
            Assert.False(CharacterSlotsWindow.Instance.gameObject.activeInHierarchy);
        }
    }

    // The character window's stats page lists the player's stats shown in the character window, each with its value.
    [Fact]
    public void CharacterStatsPageListsThePlayersStatsWithValues()
    {
        GameManager game;
        using (PlayerProcess server = Game.JoinAsAdminClient(out game))
        {
            Press("Inventory");
            CharacterWindow.Instance.OpenCharacterStats();
            Game.Step();
            Assert.False(CharacterSlotsWindow.Instance.gameObject.activeSelf);
            CharacterStatReadout[] readouts = CharacterStatsWindow.Instance.GetComponentsInChildren<CharacterStatReadout>();
            // The titles and their order are fixed; the first value must match Pace.
            Assert.Equal(new[] { "Pace", "Heat Protection", "Cold Protection", "Creature Armor" }, Array.ConvertAll(readouts, r => r.TitleText.text));
            EntityStats stats = game.FocusedPlayer.GetComponent<EntityStats>();
            // Formatted with "F", two decimals by default.
            Assert.Equal(stats.GetFluidEffect(EEntityFluidEffectType.Pace).GetValue().ToString("F"), readouts[0].ValueText.text);
            Assert.All(readouts, r => Assert.NotEmpty(r.ValueText.text));
        }
    }

    // The character window's options page: Unclaim with no claim shows the "No Current Claims" alert; with a Roach
    // claimed from its window, Unclaim drops the claim on the server, and the Roach's window shows it unclaimed.
    [Fact]
    public void CharacterOptionsPageUnclaimsTheClaimedRoach()
    {
        GameManager game;
        using (PlayerProcess server = Game.JoinAsAdminClient(out game))
        {
            Press("Inventory");
            CharacterWindow.Instance.OpenCharacterOptions();
            // With no claim the text reads "No Current Claims", and Unclaim only raises an alert.
            Assert.True(Game.StepUntil(() => CharacterOptionsWindow.Instance.VehicleUnclaimText.text == "No Current Claims", 10));
            CharacterOptionsWindow.Instance.UnclaimVehicle();
            Assert.True(Game.StepUntil(() => Alert("Alerts/No Current Claims") is GenericAlertPanel, 10));
            Press("Inventory");

            Game.Run("spawn Roach");
            VehicleClientSimple roach = null;
            Assert.True(Game.StepUntil(() => (roach = UnityEngine.Object.FindObjectOfType<VehicleClientSimple>()) != null, 20));
            VehiclesTests.OpenWindow(roach);
            RoachWindow.Instance.ToggleClaim();
            Assert.True(Game.StepUntil(() => roach.ClientClaimed, 10));
            RoachWindow.Instance.Close();

            Press("Inventory");
            CharacterWindow.Instance.OpenCharacterOptions();
            Text unclaim = CharacterOptionsWindow.Instance.VehicleUnclaimText;
            Assert.True(Game.StepUntil(() => VehicleOwnershipManagerClient.Instance.HasClaim() && unclaim.text == "Unclaim", 10));
            CharacterOptionsWindow.Instance.UnclaimVehicle();
            Assert.True(Game.StepUntil(() => !VehicleOwnershipManagerClient.Instance.HasClaim() && unclaim.text == "No Current Claims", 10));
            Press("Inventory");
            // The Roach's own window must show the unclaim made from the character window.
            Assert.True(DevicesTests.Press("Use", () => RoachWindow.Instance.IsOpen));
            Assert.True(Game.StepUntil(() => !roach.ClientClaimed, 10));
        }
    }

    // The options window's Sound page: the Master volume slider moved to 50 and applied sets the mixer's Master level
    // (-23.43 dB), kept over a restart.
    [Fact]
    public void OptionsSoundPageMasterVolumeSetsTheMixerAndIsKept()
    {
        Game.Start();
        MainMenuEvents.Instance.OpenOptions();
        OptionsMenu menu = OptionsMenu.Instance;
        menu.GraphicsToggle.isOn = false;
        menu.SoundToggle.isOn = true;
        Game.Step(2);
        Slider master = menu.SoundContainer.transform.Find("MasterVolume").GetComponent<Slider>();
        // 100 is the default master volume.
        Assert.Equal(100f, master.value);
        master.value = 50f;
        menu.Apply();
        float level;
        Assert.True(OptionsManager.Instance.Mixer.GetFloat("Master", out level));
        // The mixer level is in dB, compared to 2 decimals; a slider value of 50 gives -23.43.
        Assert.Equal(-23.43f, level, 2);

        // Without Apply being called again, the level must come from the saved option at start.
        Game.Start();
        Assert.True(OptionsManager.Instance.Mixer.GetFloat("Master", out level));
        Assert.Equal(-23.43f, level, 2);
    }

    // The options window's Graphics page: the Anisotropic Filtering toggle turned off and the quality dropdown set to
    // "Beautiful" (the open dropdown closes on the option's click) are applied to the quality settings on Apply, and the next start shows and applies them again.
    [Fact]
    public void OptionsGraphicsToggleAndQualityDropdownAreAppliedAndKept()
    {
        Game.Start();
        MainMenuEvents.Instance.OpenOptions();
        Game.Step(2);
        Toggle anisotropic = OptionsMenu.Instance.GraphicsContainer.transform.Find("AnisotropicFiltering").GetComponent<Toggle>();
        DropdownMenu quality = OptionsMenu.Instance.GraphicsContainer.GetComponentInChildren<DropdownMenu>();
        Assert.True(anisotropic.isOn);
        // The quality option at index 2 is the default.
        Assert.Equal(2, quality.CurrentOption);
        anisotropic.isOn = false;
        quality.OnPointerClick(null);
        Assert.True(quality.MenuContainer.activeSelf);
        // While the dropdown is open, its closed button is hidden.
        Assert.False(quality.ClosedButton.activeSelf);
        // The fifth option, index 4, is "Beautiful" and matches quality level 4.
        quality.MenuContainer.transform.GetChild(4).GetComponent<Button>().onClick.Invoke();
        Assert.False(quality.MenuContainer.activeSelf);
        Assert.True(quality.ClosedButton.activeSelf);
        Game.Step();
        OptionsMenu.Instance.Apply();
        Assert.Equal(AnisotropicFiltering.Disable, QualitySettings.anisotropicFiltering);
        Assert.Equal(4, QualitySettings.GetQualityLevel());

        Game.Start();
        MainMenuEvents.Instance.OpenOptions();
        Game.Step(2);
        Assert.False(OptionsMenu.Instance.GraphicsContainer.transform.Find("AnisotropicFiltering").GetComponent<Toggle>().isOn);
        Assert.Equal("Beautiful", OptionsMenu.Instance.GraphicsContainer.GetComponentInChildren<DropdownMenu>().CurrentOptionText.text);
        // A fresh start both shows the saved option and applies it.
        Assert.Equal(4, QualitySettings.GetQualityLevel());
    }

    private static void Press(string action)
    {
        // Held for 2 steps and then released, with one more step so the release is handled.
        Rewired.ReInput.SetButton(action, true);
        Game.Step(2);
        Rewired.ReInput.SetButton(action, false);
        Game.Step();
    }

    private static ItemSlot Slot0()
    {
        // Found by object name, so the first hotbar slot must keep the name "HotbarSlot0".
        return GameObject.Find("HotbarSlot0").GetComponent<ItemSlot>();
    }

    private static BaseAlert Alert(string hash)
    {
        // Null when no shown alert has this hash.
        return Array.Find(UnityEngine.Object.FindObjectsOfType<BaseAlert>(), a => a.AlertHash == hash);
    }
}

// The main menu's parts fed by the master server stand-in. The changelog: every version block shown (the last too),
// the menu badge until the window is opened, and an empty changelog shows nothing without failing.
public class UIChangelogTests : IClassFixture<MasterServerProcess>
{
    /// <summary>
    /// A per-process folder the master server fixture serves files from.
    /// </summary>
    private static readonly string Served = Path.Combine(Path.GetTempPath(), "masterserver-" + Environment.ProcessId, "changelog.txt");

    [Fact]
    public void ChangelogShowsEveryVersionAndBadgeUntilOpened()
    {
        // Cleared so the badge shows regardless of earlier runs; cleared again at the end.
        PlayerPrefs.DeleteKey("hw_changelogLastChecked");
        // Lines starting with "$VERSION" open a block. The next "$" line is its patch note, and
        // the plain lines are change notes. The last block has no header after it and must still
        // be shown.
        File.WriteAllText(Served, "$VERSION 0.2 (2017-02-01)\n$Big patch\nNew things\n$VERSION 0.1 (2017-01-01)\nFirst line\nSecond line\n");
        Game.Start();
        UI.ChangeLogWindow window = UI.ChangeLogWindow.Instance;
        Assert.True(Game.StepUntil(() => !window.LoadingSprite.activeSelf, 20));
        ChangelogPatchEntry[] entries = window.Container.GetComponentsInChildren<ChangelogPatchEntry>(true);
        Assert.Equal(new[] { "VERSION 0.2 (2017-02-01)", "VERSION 0.1 (2017-01-01)" }, Array.ConvertAll(entries, e => e.HeaderText.text));
        Assert.Equal("Big patch", entries[0].PatchnoteText.text);
        // Both plain lines of the last block become change notes.
        Assert.Equal(2, entries[1].Log.ChangeNotes.Count);
        CanvasRenderer badge = UnityEngine.Object.FindObjectOfType<ChangelogMenuButton>().GetComponent<CanvasRenderer>();
        Game.Step();
        // The badge is visible until the window has been opened.
        Assert.Equal(1f, badge.GetAlpha());
        MainMenuEvents.Instance.OpenChangeLog();
        Game.Step();
        Assert.True(window.IsOpen);
        Assert.Equal(0f, badge.GetAlpha());

        // An empty changelog must load to no entries and log no exception.
        File.WriteAllText(Served, string.Empty);
        Game.Start();
        Assert.True(Game.StepUntil(() => !UI.ChangeLogWindow.Instance.LoadingSprite.activeSelf, 20));
        Assert.Empty(UI.ChangeLogWindow.Instance.Container.GetComponentsInChildren<ChangelogPatchEntry>(true));
        Assert.False(Game.Logged("Exception"));
        PlayerPrefs.DeleteKey("hw_changelogLastChecked");
    }

    // The menu's server browser: the refresh (the Steam list is empty here) completes and the servers the master
    // server lists with weights are shown, official ones first; the Name header sorts them ascending, then descending;
    // an entry's tooltip shows its wipe times (none known: "-") and address.
    [Fact]
    public void ServerBrowserListsServersOfficialFirstAndSortsByName()
    {
        string folder = Path.GetDirectoryName(Served);
        // Tab-separated address, weight and name, with CRLF line ends.
        File.WriteAllText(Path.Combine(folder, "serverweights.csv"), "127.0.0.1:30001\t5\tZulu\r\n127.0.0.1:30002\t3\tAlpha\r\n127.0.0.1:30003\t1\tMike\r\n");
        // Only Mike's address is official.
        File.WriteAllText(Path.Combine(folder, "officialservers.txt"), "127.0.0.1:30003\r\n");
        Game.Start();
        MainMenuEvents.Instance.OpenServerBrowser();
        ServerBrowserWindow window = ServerBrowserWindow.Instance;
        Assert.True(Game.StepUntil(() => ServerNames(window).Length == 3 && ServerManager.Instance.IsOfficial("127.0.0.1:30003"), 20));
        Game.Step(2);
        SortServerListButton byName = window.GetComponentInChildren<SortServerListButton>();
        byName.OnPointerClick(null);
        Game.Step(2);
        // Official Mike comes first, then the others ascending: Alpha, Zulu.
        Assert.Equal(new[] { "Mike", "Alpha", "Zulu" }, ServerNames(window));
        byName.OnPointerClick(null);
        Game.Step(2);
        // Descending keeps Mike first: Zulu, then Alpha. The header then ends in "▼".
        Assert.Equal(new[] { "Mike", "Zulu", "Alpha" }, ServerNames(window));
        Assert.EndsWith("▼", byName.GetComponentInChildren<Text>().text);
        MenuTooltipWipe wipe = window.EntryContainer.GetComponentInChildren<MenuTooltipWipe>();
        wipe.OnPointerEnter(null);
        Assert.True(MenuTooltipManager.Instance.Container.gameObject.activeSelf);
        // The first entry is Mike, whose wipe time is unknown and shown as "-", followed by its
        // address.
        Assert.EndsWith("-\n127.0.0.1:30003", MenuTooltipManager.Instance.Text.text);
        wipe.OnPointerExit(null);
        Assert.False(MenuTooltipManager.Instance.Container.gameObject.activeSelf);
    }

    // A hosted server advertises itself through its Steam listing (name, map, players as the server sets them): a
    // fresh client's browser lists it, and a click on its entry's button (the prefab's onClick, ServerListEntry.Connect) joins it.
    [Fact]
    public void ServerBrowserListsAHostedServerWhoseEntryJoinsIt()
    {
        int port = Game.NextPort();
        using (PlayerProcess server = Game.Player("-batchmode", "-nographics", "-exec", "host " + port + ";servername A13 Listed;maxplayers 10"))
        {
            Assert.True(server.WaitFor("Game state Ready -> Hosting", 60));
            // Set only for the other player's process, then cleared, as in the stats tests.
            Environment.SetEnvironmentVariable("STEAM_ID", "76561197960265731");
            PlayerProcess other = Game.Player("-batchmode", "-exec", "connect 127.0.0.1:" + port);
            Environment.SetEnvironmentVariable("STEAM_ID", null);
            using (other)
            {
                Assert.True(server.WaitFor("Spawned", 60));
                GameManager game = Game.Start();
                MainMenuEvents.Instance.OpenServerBrowser();
                ServerListEntry entry = null;
                Assert.True(Game.StepUntil(() => (entry = Array.Find(ServerBrowserWindow.Instance.EntryContainer.GetComponentsInChildren<ServerListEntry>(), e => e.ServerName.text == "A13 Listed")) != null, 20));
                // One player (the other process) out of the 10 set by maxplayers.
                Assert.Equal("1/10", entry.Players.text);
                Assert.Equal("DiemensLand", entry.Map.text);
                entry.GetComponent<Button>().OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null) { button = UnityEngine.EventSystems.PointerEventData.InputButton.Left });
                Assert.True(Game.StepUntil(() => game.GameState == EGameState.ClientReady, 60));
                // Two spawns on the server: the other player's and this client's after the click.
                lock (server.Output) Assert.Equal(2, server.Output.FindAll(l => l.Contains("Spawned")).Count);
            }
        }
    }

    private static string[] ServerNames(ServerBrowserWindow window)
    {
        return Array.ConvertAll(window.EntryContainer.GetComponentsInChildren<ServerListEntry>(), e => e.ServerName.text);
    }
}
