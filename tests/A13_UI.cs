using System;
using System.IO;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The client's front end: the menu scene GameManager creates on a client (Resources/UIFocusManager), the
// connection prompt, the console window, languages from Translations/*.csv chosen by the saved options.
public class A13_UI : IDisposable
{
    private static readonly string Translations = Path.Combine(Application.dataPath, "..", "Translations");

    public void Dispose()
    {
        if (Directory.Exists(Translations)) Directory.Delete(Translations, true);
        PlayerPrefs.DeleteKey("HWConfig_Language");
        PlayerPrefs.Save();
    }

    [Fact]
    public void PromptShowsConnectingInSavedLanguageThenKickReason()
    {
        Directory.CreateDirectory(Translations);
        File.WriteAllText(Path.Combine(Translations, "a13.csv"), "Key,English,Deutsch\nUI/Connecting,Connecting,Verbinde\n");
        PlayerPrefs.SetString("HWConfig_Language", "Deutsch");
        PlayerPrefs.Save();
        int port = Game.NextPort();
        using (PlayerProcess server = Game.Player("-batchmode", "-nographics", "-exec", "host " + port))
        {
            Assert.True(server.WaitFor("Game state Ready -> Hosting", 60));
            GameManager client = Game.Start();
            Game.Run("connect 127.0.0.1:" + port);
            Assert.Equal(PromptPanel.PromptState.Connecting, PromptPanel.Instance.State);
            Assert.Equal("VERBINDE", PromptPanel.Instance.MessageText.text);
            Assert.True(PromptPanel.Instance.LoadScreenContainer.activeSelf);
            Game.StepUntil(() => client.GameState == EGameState.ClientReady, 30);
            server.Send("kick 7656 Too Loud");
            Assert.True(Game.StepUntil(() => PromptPanel.Instance.State == PromptPanel.PromptState.Kicked, 30));
            Assert.Contains("TOO LOUD", PromptPanel.Instance.MessageText.text);
            Assert.False(PromptPanel.Instance.LoadScreenContainer.activeSelf);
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
        ConsoleUIManager.Instance.InputField.text = "servername A13 Console;maxplayers 7";
        Rewired.ReInput.SetButton("TextChat", true);
        Game.Step(2);
        Rewired.ReInput.SetButton("TextChat", false);
        Assert.Equal(7, game.ServerConfig.MaxPlayers);
        Assert.Equal(string.Empty, ConsoleUIManager.Instance.InputField.text);
        Game.Step(2);
        Assert.Contains("> maxplayers 7", ConsoleUIManager.Instance.TextOutput.text);
    }

    // J297 + J303 + J305 + J306 + J310: a client joined to a Player server: the stat bars show the player's full
    // health, a given item lands in hotbar slot 0 with an "item received" toast, the server's spawn-protection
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
            Assert.Equal(1f, health.GoodSlider.value, 2);
            Game.Run("g " + (int)EItemCode.Stone + " 3");
            Assert.True(Game.StepUntil(() => Slot0().Item != null, 20));
            Assert.Equal((int)EItemCode.Stone, Slot0().Item.Item.ItemId);
            Assert.Equal(3, Slot0().Item.StackSize);
            Assert.True(Game.StepUntil(() => Alert("ITEM_" + (int)EItemCode.Stone) != null, 10));
            Assert.Equal(3, Alert("ITEM_" + (int)EItemCode.Stone).ItemCount);
            Assert.True(Game.StepUntil(() => Alert("Alerts/Spawn Protection Removed") is GenericAlertPanel, 30));
            Rewired.ReInput.SetButton("Inventory", true);
            Game.Step(2);
            Rewired.ReInput.SetButton("Inventory", false);
            Assert.True(InventoryWindow.Instance.IsOpen);
            Assert.Equal(client.FocusedPlayer.GetComponent<PlayerInventory>().Capacity - InventoryWindow.Instance.StartAtSlot, InventoryWindow.Instance.ItemSlots.Count);
        }
    }

    // J44: the Chat key opens typing (input locked), TextChat sends the typed line, the server relays it into the chat panel.
    // J75 (client) + J299 + J300: `kill` shows the respawn countdown, the health ring empties; the crosshair is found by name.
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
            Assert.False(UIFocusManager.Instance.InputLocked);
            Assert.Equal(string.Empty, ChatWindow.Instance.ChatInput.text);
            Assert.True(Game.StepUntil(() => ChatWindow.Instance.TextOutput.text.Contains("hello from the chat window"), 20));

            Assert.NotNull(GameObject.Find("Crosshair").GetComponent<Crosshair>());
            Image ring = UnityEngine.Object.FindObjectOfType<HealthCrosshair>().GetComponent<Image>();
            Assert.True(Game.StepUntil(() => ring.fillAmount > 0.9f, 10));
            Game.Run("kill");
            Assert.True(Game.StepUntil(() => RespawnTimer.Instance.GetComponent<CanvasGroup>().alpha == 1f, 20));
            Assert.True(Game.StepUntil(() => RespawnTimer.Instance.Timer.text != string.Empty && ring.fillAmount < 0.1f, 10));
            Assert.InRange(int.Parse(RespawnTimer.Instance.Timer.text), 1, 60);
        }
    }

    private static void Press(string action)
    {
        Rewired.ReInput.SetButton(action, true);
        Game.Step(2);
        Rewired.ReInput.SetButton(action, false);
        Game.Step();
    }

    private static ItemSlot Slot0()
    {
        return GameObject.Find("HotbarSlot0").GetComponent<ItemSlot>();
    }

    private static BaseAlert Alert(string hash)
    {
        return Array.Find(UnityEngine.Object.FindObjectsOfType<BaseAlert>(), a => a.AlertHash == hash);
    }
}

// J288: the main menu's changelog, fetched from the master server stand-in: every version block shown (the last too),
// the menu badge until the window is opened, and an empty changelog shows nothing without failing.
public class A13_UIChangelog : IClassFixture<MasterServerProcess>
{
    private static readonly string Served = Path.Combine(Path.GetTempPath(), "masterserver-" + Environment.ProcessId, "changelog.txt");

    [Fact]
    public void ChangelogShowsEveryVersionAndBadgeUntilOpened()
    {
        PlayerPrefs.DeleteKey("hw_changelogLastChecked");
        File.WriteAllText(Served, "$VERSION 0.2 (2017-02-01)\n$Big patch\nNew things\n$VERSION 0.1 (2017-01-01)\nFirst line\nSecond line\n");
        Game.Start();
        UI.ChangeLogWindow window = UI.ChangeLogWindow.Instance;
        Assert.True(Game.StepUntil(() => !window.LoadingSprite.activeSelf, 20));
        ChangelogPatchEntry[] entries = window.Container.GetComponentsInChildren<ChangelogPatchEntry>(true);
        Assert.Equal(new[] { "VERSION 0.2 (2017-02-01)", "VERSION 0.1 (2017-01-01)" }, Array.ConvertAll(entries, e => e.HeaderText.text));
        Assert.Equal("Big patch", entries[0].PatchnoteText.text);
        Assert.Equal(2, entries[1].Log.ChangeNotes.Count);
        CanvasRenderer badge = UnityEngine.Object.FindObjectOfType<ChangelogMenuButton>().GetComponent<CanvasRenderer>();
        Game.Step();
        Assert.Equal(1f, badge.GetAlpha());
        MainMenuEvents.Instance.OpenChangeLog();
        Game.Step();
        Assert.True(window.IsOpen);
        Assert.Equal(0f, badge.GetAlpha());

        File.WriteAllText(Served, string.Empty);
        Game.Start();
        Assert.True(Game.StepUntil(() => !UI.ChangeLogWindow.Instance.LoadingSprite.activeSelf, 20));
        Assert.Empty(UI.ChangeLogWindow.Instance.Container.GetComponentsInChildren<ChangelogPatchEntry>(true));
        Assert.False(Game.Logged("Exception"));
        PlayerPrefs.DeleteKey("hw_changelogLastChecked");
    }
}
