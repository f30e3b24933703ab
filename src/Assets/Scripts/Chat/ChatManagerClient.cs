/*
 * Keeps the client's chat history, turns chat RPCs from the server into lines, and exposes an
 * eight-line scrolled view of them. Each incoming line goes through AppendLine, which stores it,
 * moves the scroll position and fires OnChange; listeners then call GetChatString to rebuild the
 * text from _scrollIndex. Outgoing text goes to the server as a SendText RPC. Start must run
 * before any line arrives, since it creates the history list and builder and hooks game-state and
 * options changes, so chat is cleared outside ClientReady and chat sounds follow the options.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.Events;

public class ChatManagerClient : Singleton<ChatManagerClient>, UnityEngine.EventSystems.IEventSystemHandler {

	#region Fields

	/// <summary>
	/// Number of lines shown at once; the scroll clamps keep _scrollIndex at most Count minus this,
	/// and never below zero.
	/// </summary>
	public const int ChatHistorySize = 8;
	private List<string> _chatHistory;
	private StringBuilder _chatTextBuilder;
	public UnityEvent OnChange;
	private bool _chatSoundsEnabled;
	/// <summary>
	/// Index of the first history line shown in the view.
	/// </summary>
	private int _scrollIndex;

	#endregion

	#region Initialization and Save/Load

	void Start ()
	{
		_chatHistory = new List<string>();
		_chatTextBuilder = new StringBuilder();

		Singleton<GameManager>.Instance.OnGameStateChange += OnGameStateChange;
        Singleton<OptionsManager>.Instance.OnInvalidated.AddListener(OnOptionsInvalidated); 
	}

    private void OnOptionsInvalidated(OptionsConfiguration config)
    {
        _chatSoundsEnabled = config.Sound.EnableChatSounds;
    }

    /// <summary>
    /// Any change to a state other than ClientReady empties the history, so a new session starts
    /// with blank chat.
    /// </summary>
    void OnGameStateChange(EGameState oldState, EGameState newState)
    {
        if (newState != EGameState.ClientReady)
        {
            ClearChat();
        }
    }

    #endregion

    #region Messages to Server

    public void SendChatClient(string text)
	{
		RPC("SendText", uLink.RPCMode.Server, text);
	}

	#endregion

	#region Appending Chat Text

	public void AppendLine(string text)
	{
		_chatHistory.Add(text);
		ScrollDown();

		OnChange.Invoke();
	}

	#endregion

	#region Messages from Server

	[uLink.RPC]
	public void RelayChat(string text)
	{
		// An instance running as the server returns here, so only clients add the line and play
		// the click.
		if (uLink.Network.isServer) return;
		AppendLine(text);
		PlayClick();
	}

	public void ClearChat()
	{
		_chatTextBuilder.Length = 0;
		_chatHistory.Clear();
		OnChange.Invoke();
	}

	[uLink.RPC]
	public void RelayDeathChat(string playerName, string descriptionKey, string hitbox, string sourceKey)
    {
	    if (uLink.Network.isServer) return;

        string deathPattern = LocalizationUtilities.TryTranslation("Alerts/On Death Chat");
        string entitySource = LocalizationUtilities.TryTranslation(sourceKey);
        string result;

        // With no description key, the translated source key fills the pattern's second slot;
        // otherwise the translated description does, and the player name fills the first.
        if (string.IsNullOrEmpty(descriptionKey))
            result = entitySource;
        else
        result = LocalizationUtilities.TryTranslation(descriptionKey);

        AppendLine(string.Format(deathPattern, playerName, result));
        PlayClick();
    }

    [uLink.RPC]
    public void RelayConnectionChat(string playerName)
    {
        if (uLink.Network.isServer) return;

        string pattern = LocalizationUtilities.TryTranslation("Chat/On Player Connected");
        AppendLine(string.Format(pattern, playerName));
        PlayClick();
    }

    [uLink.RPC]
    public void RelayDisconnectionChat(string playerName)
    {
        if (uLink.Network.isServer) return;

        string pattern = LocalizationUtilities.TryTranslation("Chat/On Player Disconnected");
        AppendLine(string.Format(pattern, playerName));
        PlayClick();
    }

    #endregion

    #region Client Sounds

    public void PlayClick()
    {
        if (!_chatSoundsEnabled) return;
        Singleton<UIReferenceTracker>.Instance.Click();
    }

    #endregion

    #region Chat Scrolling

    /// <summary>
    /// Builds at most ChatHistorySize lines starting at _scrollIndex and skips indices outside the
    /// history, so the result is empty for an empty history and otherwise begins with a newline.
    /// </summary>
    public string GetChatString()
    {
        _chatTextBuilder.Length = 0; // quick turboclear
        for (int i = 0; i < ChatHistorySize; i++)
        {
            int index = _scrollIndex + i;
            if (index < 0 || index >= _chatHistory.Count) continue;

            string msg = _chatHistory[index];

            // Append a newline before every line
            _chatTextBuilder.AppendLine();
            _chatTextBuilder.Append(msg);
        }

        return _chatTextBuilder.ToString();
    }

    /// <summary>
    /// Moves one line toward the newest, capped so the last page stays full; e.g. with 5 lines the
    /// cap is -3, which Math.Max lifts to 0.
    /// </summary>
    public void ScrollDown()
    {
        _scrollIndex++;
        if (_scrollIndex > _chatHistory.Count - ChatHistorySize)
            _scrollIndex = _chatHistory.Count - ChatHistorySize;

        _scrollIndex = Math.Max(0, _scrollIndex);
        OnChange.Invoke();
    }

    public void ScrollUp()
    {
        _scrollIndex--;
        if (_scrollIndex < 0) _scrollIndex = 0;
        OnChange.Invoke();
    }

    public void ScrollToBottom()
    {
        _scrollIndex = _chatHistory.Count;
        if (_scrollIndex > _chatHistory.Count - ChatHistorySize)
            _scrollIndex = _chatHistory.Count - ChatHistorySize;

        _scrollIndex = Math.Max(0, _scrollIndex);
        OnChange.Invoke();
    }

    #endregion
}
