/*
 * Decides whether the UI holds focus and drives the cursor from that. UIFocused is true while the
 * main menu is open, input is locked, a browser window is open or the inventory window is open.
 * Update unlocks the cursor while it is true and locks it otherwise.
 */
using UnityEngine;

public class UIFocusManager : Singleton<UIFocusManager>
{
    public GameObject MainMenu;

    public bool InputLocked;
    public bool MainMenuOpen = true;

    public bool BrowserWindowOpen { get; set; }

    public bool UIFocused
    {
        get
        {
            return MainMenuOpen || InputLocked || BrowserWindowOpen ||
                   (Singleton<InventoryWindow>.HasInstance() && Singleton<InventoryWindow>.Instance.IsOpen);
        }
    }

    public void LockInput(bool locked)
    {
        InputLocked = locked;
    }

    public void ToggleMainMenu()
    {
        // The menu can close only in ClientReady; in any other state a toggle leaves it open.
        MainMenuOpen = !MainMenuOpen || Singleton<GameManager>.Instance.GameState != EGameState.ClientReady;
        MainMenu.SetActive(MainMenuOpen);
    }

    public void CloseAllMenuWindows()
    {
        CloseWindow<OptionsMenu>();
        CloseWindow<global::UI.ChangeLogWindow>();
        CloseWindow<ServerBrowserWindow>();
        CloseWindow<WebkitManager>();
    }

    private static void CloseWindow<T>() where T : SimpleWindow<T>
    {
        if (Singleton<T>.HasInstance() && Singleton<T>.Instance.IsOpen)
        {
            Singleton<T>.Instance.Close();
        }
    }

    private void Update()
    {
        Cursor.lockState = UIFocused ? CursorLockMode.None : CursorLockMode.Locked;
    }
}
