/*
 * Main menu controller. It holds button handlers for resume, disconnect, hosting, connecting,
 * quitting and opening side panels. Button visibility follows the game manager's state change
 * event, which Start subscribes to after setting the initial button layout. Only one right-hand
 * panel is open at a time: it is tracked in _focusedRightPanel and closed before another opens.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuEvents : Singleton<MainMenuEvents>
{
    private UIFocusManager _focusManager;

    public Button ResumeButton;
    public Button DisconnectButton;
    public Button JoinButton;
    public Button LocalPlayButton;
    public Button OptionsButton;
    public Button QuitButton;
    public Button ChangeLogButton;

    public GameObject Background;
    public GameObject FadeBackImage;

    public OptionsMenu OptionsMenu;
    public global::UI.ChangeLogWindow ChangeLogWindow;

    /// <summary>
    /// The panel most recently opened through ChangePanel. It is closed before another panel opens
    /// or a local connection starts.
    /// </summary>
    private ISimpleWindow _focusedRightPanel;

    private void Start()
    {
        _focusManager = FindObjectOfType<UIFocusManager>();
        ChangeLogWindow = Singleton<global::UI.ChangeLogWindow>.Instance;
        Singleton<GameManager>.Instance.OnGameStateChange += StateChanged;

        ResumeButton.gameObject.SetActive(false);
        DisconnectButton.gameObject.SetActive(false);
        FadeBackImage.gameObject.SetActive(false);
        JoinButton.gameObject.SetActive(true);
        ChangeLogButton.gameObject.SetActive(true);
        LocalPlayButton.gameObject.SetActive(false);
    }

    public void StateChanged(EGameState oldState, EGameState newState)
    {
        UpdateFromState(newState);
    }

    public void UpdateFromState(EGameState state)
    {
        // ClientReady shows resume and disconnect and swaps the background for the fade image.
        // Hosting shows only disconnect. Every other state restores the background, hides resume
        // and disconnect, and toggles the menu through the focus manager.
        switch (state)
        {
            case EGameState.ClientReady:
                ResumeButton.gameObject.SetActive(true);
                DisconnectButton.gameObject.SetActive(true);
                Background.SetActive(false);
                FadeBackImage.SetActive(true);
                LocalPlayButton.gameObject.SetActive(false);

                OptionsButton.gameObject.SetActive(true);
                QuitButton.gameObject.SetActive(true);
                break;
            case EGameState.Hosting:
                ResumeButton.gameObject.SetActive(false);
                DisconnectButton.gameObject.SetActive(true);
                LocalPlayButton.gameObject.SetActive(false);

                OptionsButton.gameObject.SetActive(true);
                QuitButton.gameObject.SetActive(true);
                break;
            default:
                FadeBackImage.SetActive(false);
                Background.SetActive(true);
                _focusManager.ToggleMainMenu();

                ResumeButton.gameObject.SetActive(false);
                DisconnectButton.gameObject.SetActive(false);

                OptionsButton.gameObject.SetActive(true);
                QuitButton.gameObject.SetActive(true);
                break;
        }

        // A host that is not a headless build also opens the console.
        if (state == EGameState.Hosting && !Singleton<GameManager>.Instance.HeadlessBuild)
        {
            ConsoleUIManager.Instance.Open();
        }
    }

    private void Update()
    {
    }

    public void Resume()
    {
        // Toggles the menu through the focus manager cached in Start, then closes all menu windows
        // through the singleton.
        _focusManager.ToggleMainMenu();
        Singleton<UIFocusManager>.Instance.CloseAllMenuWindows();
    }

    public void Disconnect()
    {
        Singleton<GameManager>.Instance.Disconnect();
    }

    public void HostLocal()
    {
        // Hosts on port 12871, the same port ConnectLocal uses with the loopback address.
        Singleton<GameManager>.Instance.Host(12871, null, "DiemensLand");
    }

    public void ConnectLocal()
    {
        if (_focusedRightPanel != null)
            _focusedRightPanel.Close();
        Singleton<GameManager>.Instance.Connect("127.0.0.1", 12871);
    }

    public void CancelConnect()
    {
        Singleton<GameManager>.Instance.CancelConnect();
    }

    public void OpenOptions()
    {
        ChangePanel(OptionsMenu);
    }

    public void OpenNews()
    {
        ChangePanel(Singleton<WebkitManager>.Instance);
    }

    public void OpenChangeLog()
    {
        ChangePanel(ChangeLogWindow);
    }

    public void OpenServerBrowser()
    {
        ChangePanel(Singleton<ServerBrowserWindow>.Instance);
    }

    public void Quit()
    {
        Application.Quit();
    }

    /// <summary>
    /// Closes the previous panel before opening the new one, so reopening the same panel closes it
    /// and then opens it again.
    /// </summary>
    private void ChangePanel(ISimpleWindow window)
    {
        if (_focusedRightPanel != null)
            _focusedRightPanel.Close();

        window.Open();
        _focusedRightPanel = window;
    }
}
