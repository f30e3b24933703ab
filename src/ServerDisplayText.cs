/*
 * Shows the connection text for the current server once the game state becomes ClientReady, and
 * clears it on any other state. Clicking copies the server address to the clipboard. Awake
 * subscribes to GameManager state changes, and OnDestroy unsubscribes only if the manager still
 * exists.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ServerDisplayText : MonoBehaviour, IEventSystemHandler, IPointerClickHandler
{
    public Text DisplayText;
    private LocalizedComplexString _connectionString;

    private void Awake()
    {
        Singleton<GameManager>.Instance.OnGameStateChange += OnGameStateChange;
        DisplayText.text = string.Empty;
        _connectionString = new LocalizedComplexString(string.Empty);
    }

    private void OnGameStateChange(EGameState oldState, EGameState newState)
    {
        if (newState == EGameState.ClientReady)
        {
            RecalculateString();
        }
        else
        {
            DisplayText.text = string.Empty;
        }
    }

    private void Update()
    {
        // Rebuilds the text on any frame where the cached localized string reports itself invalid.
        if (!_connectionString.Valid)
        {
            RecalculateString();
        }
    }

    private void RecalculateString()
    {
        var currentServer = Singleton<GameManager>.Instance.GetCurrentServer();

        // With no current server nothing is rebuilt, so both the cached string and the displayed
        // text keep their previous values.
        if (string.IsNullOrEmpty(currentServer))
        {
            return;
        }

        var connectionFormat = LocalizationUtilities.TryTranslation("UI/Server Browser/Connection String Format");

        // The localized format receives a single argument: the game name and the server joined by
        // a space.
        var connectionString = string.Format(connectionFormat, Singleton<GameManager>.Instance.GameName + " " + currentServer);

        _connectionString = new LocalizedComplexString(connectionString);
        DisplayText.text = _connectionString.String;
    }

    private void OnDestroy()
    {
        if (Singleton<GameManager>.HasInstance())
        {
            Singleton<GameManager>.Instance.OnGameStateChange -= OnGameStateChange;
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // TextEditor serves only as a clipboard helper: selecting all of its text and calling Copy
        // puts the server address on the system clipboard.
        var textFieldHelper = new TextEditor {text = Singleton<GameManager>.Instance.GetCurrentServer()};
        textFieldHelper.SelectAll();
        textFieldHelper.Copy();
    }
}
