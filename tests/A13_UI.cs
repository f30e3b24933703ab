using System;
using System.IO;
using UI;
using UnityEngine;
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

    private static ItemSlot Slot0()
    {
        return GameObject.Find("HotbarSlot0").GetComponent<ItemSlot>();
    }

    private static BaseAlert Alert(string hash)
    {
        return Array.Find(UnityEngine.Object.FindObjectsOfType<BaseAlert>(), a => a.AlertHash == hash);
    }
}
