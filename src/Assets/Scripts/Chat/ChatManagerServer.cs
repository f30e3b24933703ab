/*
 * Runs the server side of chat: it takes SendText RPCs from clients, applies a per-player spam
 * budget, cleans the text and relays it to the other peers as RelayChat, and also sends death,
 * connection and colored notices. Start creates the budget tables and starts a coroutine that
 * loads banned words from the master server plus an optional local file. CleanupGeneral is static
 * and is applied to outgoing names and messages. Update refills each tracked budget every frame,
 * and Mute and Unmute write the same budget directly, so a negative budget works as a mute.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ChatManagerServer : Singleton<ChatManagerServer>, UnityEngine.EventSystems.IEventSystemHandler
{
    public string NameColor = "<color=#6495be>";
    public const int MessageLengthLimit = 100;
    /// <summary>
    /// Points per player: each message costs some, Update refills them, and a value below zero
    /// blocks sending.
    /// </summary>
    private Dictionary<PlayerIdentity, float> _playerChatBudgets;
    private List<PlayerIdentity> _budgetedIdentities;
    /// <summary>
    /// Static so the static CleanupGeneral can read it.
    /// </summary>
    private static List<string> _bannedWords;

    void Start()
    {
        _playerChatBudgets = new Dictionary<PlayerIdentity, float>();
        _budgetedIdentities = new List<PlayerIdentity>();
        _bannedWords = new List<string>();
        StartCoroutine(GetBannedWords());
    }

    /// <summary>
    /// On failure the list stays as Start left it and the local file is not read; on success the
    /// fetched lines replace the list and lines from bannedwords.txt in the working directory are
    /// appended, with any file error ignored.
    /// </summary>
    IEnumerator GetBannedWords()
    {
        var req = new MasterServerInterface.ReqGetBannedWords();
        yield return StartCoroutine(MasterServerInterface.GetBannedWords(req));

        if (!req.Success)
        {
            Debug.LogError("Failed to fetch global banned words list!");
            yield break;
        }

        // Splits on both Windows and Unix line endings and drops blank lines, so no empty word
        // reaches the masking loop.
        string[] brokenList = req.BannedWords.Split(new string[]{"\r\n", "\n"}, StringSplitOptions.RemoveEmptyEntries);
        _bannedWords = new List<string>(brokenList);

        try
        {
            string wordsPath = "bannedwords.txt";
            if (File.Exists(wordsPath))
            {
                string[] words = File.ReadAllText(wordsPath).Split(new string[]{"\r\n", "\n"}, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < words.Length; i++)
                {
                    _bannedWords.Add(words[i]);
                }
            }
        }
        catch (Exception)
        {
        }
    }

    public void SendChatClient(string text)
    {
        RPC("SendText", uLink.RPCMode.Server, text);
    }

    /// <summary>
    /// RPCMode.Others sends the line to every peer except this server.
    /// </summary>
    public void AppendChatboxServerAll(string text)
    {
        ConsoleManager.SendLog("[Chat] " + text);
        RPC("RelayChat", uLink.RPCMode.Others, text);
    }

    public void AppendNoticeAll(string text, Color color)
    {
        AppendChatboxServerAll(string.Format("<color=#{0}>{1}</color>", ColorUtility.ToHtmlStringRGB(color), text));
    }

    public void AppendNoticeAll(string text)
    {
        AppendChatboxServerAll(text + "</color>");
    }

    public void AppendChatboxServerSingle(string text, uLink.NetworkPlayer player, Color c)
    {
        RPC("RelayChat", player, string.Format("<color=#{0}>{1}</color>", ColorUtility.ToHtmlStringRGB(c), text));
    }

    #region Messages from Client

    /// <summary>
    /// The budget check runs on the raw text before trimming or cleanup, and admins skip it.
    /// </summary>
    [uLink.RPC]
    public void SendText(string text, uLink.NetworkMessageInfo info)
    {
        PlayerIdentity identity = Singleton<GameManager>.Instance.GetIdentity(info.sender);
        var session = Singleton<GameManager>.Instance.GetSession(info.sender);

        if (session == null)
        {
            Debug.LogError("Session was null!");
            return;
        }

        if (!session.IsAdmin)
        {
            if (! _playerChatBudgets.ContainsKey(identity))
            {
                _playerChatBudgets[identity] = Singleton<GameManager>.Instance.ServerConfig.ChatSpamBudget;
                _budgetedIdentities.Add(identity);
            }

            // Each message costs its length but at least 30, e.g. 30 for a 5-character message and
            // 60 for a 60-character one; once the budget is at or below -600, no further cost is
            // added.
            if (_playerChatBudgets[identity] > -600)
            {
                _playerChatBudgets[identity] -= Mathf.Max(text.Length, 30);
            }

            // A negative budget rejects the message and tells only the sender the rounded deficit;
            // since Update refills one point per second below zero, this is about the seconds
            // left.
            if (_playerChatBudgets[identity] < 0)
            {
                var mutedText = LocalizationUtilities.TryTranslation("UI/Chat/Muted Formate");
                AppendChatboxServerSingle(string.Format(mutedText, (Mathf.Round(Mathf.Abs(_playerChatBudgets[identity])))), info.sender, Color.yellow);
                return;
            }
        }

        text = text.Trim();
                  
        text = CleanupGeneral(text);

        // Cleanup can empty the text, e.g. a message made only of tags, and such messages are
        // dropped; the length cap applies after cleanup.
        if (string.IsNullOrEmpty(text)) return;
        if (text.Length > MessageLengthLimit)
            text = text.Substring(0, MessageLengthLimit);

        // The sender's name is cleaned too, so tags or banned words in it are not relayed.
        AppendChatboxServerAll(NameColor + CleanupGeneral(identity.Name) + "</color>  " + text);
        try
        {
            string logString = string.Format("({2}) SteamID: {0} Name: {1} : {3}", identity.SteamId, identity.Name, DateTime.Now, text);
            LogToFile(logString);
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Opens ./chatlog.txt in append mode for each line and closes it again; any IO error is
    /// swallowed.
    /// </summary>
    public static void LogToFile(string s)
    {
        try
        {
            using (StreamWriter sw = File.AppendText("./chatlog.txt"))
            {
                sw.WriteLine(s);
            }
        }
        catch (Exception)
        {
        }
    }

    #endregion

    public void AppendDeathNoticeAll(string playerName, EntityEffectSourceData source)
    {
        if (!Singleton<GameManager>.Instance.ServerConfig.ChatDeathMessagesEnabled) return;
        // A null description key is sent as empty, which RelayDeathChat on the client treats as
        // the cue to use the source key.
        RPC("RelayDeathChat", uLink.RPCMode.Others, CleanupGeneral(playerName), source.SourceDescriptionKey ?? string.Empty, source.Hitbox.ToString(), Singleton<GameManager>.Instance.GetDescriptionKey(source.EntitySource));
    }

    public void AppendConnectionNoticeAll(string playerName)
    {
        if (!Singleton<GameManager>.Instance.ServerConfig.ChatConnectionMessagesEnabled) return;
        RPC("RelayConnectionChat", uLink.RPCMode.Others, CleanupGeneral(playerName));
    }

    public void AppendDisconnectionNoticeAll(string playerName)
    {
        if (playerName == null) return;
        if (!Singleton<GameManager>.Instance.ServerConfig.ChatConnectionMessagesEnabled) return;
        RPC("RelayDisconnectionChat", uLink.RPCMode.Others, CleanupGeneral(playerName));
    }

    /// <summary>
    /// Null or empty input comes back unchanged. Otherwise it strips tags, trims, masks each banned
    /// word case-insensitively with as many '♥' as it has characters, then drops characters that
    /// are not letters, digits, whitespace, punctuation or symbols, such as control characters and
    /// lone UTF-16 surrogates; walking backwards keeps removals from shifting indices still to
    /// check.
    /// </summary>
    public static string CleanupGeneral(string s)
    {
        if (string.IsNullOrEmpty(s))
            return s;

        //Strip all unusual tags
        int prev = -1;
        int safetyIndex = 0;
        // Repeats until a pass removes nothing, because removing one tag can join its neighbours
        // into a new one: "<<b>b>" becomes "<b>" and then empty.
        while (s.Length != prev)
        {
            prev = s.Length;
            s = System.Text.RegularExpressions.Regex.Replace(s, @"\<\/?(i|b|size|material|quad|color)[^\>]*\>", string.Empty,
                System.Text.RegularExpressions.RegexOptions.IgnoreCase);

            // Break if we've been here more than 10 times
            safetyIndex++;
            // Past ten passes the whole text is replaced by a fixed string and the loop stops,
            // which bounds the work on deeply nested input.
            if (safetyIndex > 10)
            {
                s = "Douchebag";
                break;
            }
        }

        s = s.Trim();

        // Replace banned words with censored
        if (_bannedWords != null)
        {
            for (int i = 0; i < _bannedWords.Count; i++)
            {
                s = StringExtensions.ReplaceCaseInsensitive(s, _bannedWords[i], string.Empty.PadRight(_bannedWords[i].Length, '♥'));
            }
        }

        // Strip weird characters
        for (int i = s.Length - 1; i >= 0; i--)
            if (!char.IsLetterOrDigit(s[i]) &&
                !char.IsWhiteSpace(s[i]) &&
                !char.IsPunctuation(s[i]) &&
                !char.IsSymbol(s[i]))
                s = s.Remove(i, 1);

        return s;
    }

    /// <summary>
    /// Refills at ten points per second while positive and one per second at zero or below, capped
    /// at ChatSpamBudget; e.g. from -30 it takes about 30 seconds to reach zero, then fills ten
    /// times faster.
    /// </summary>
    void Update()
    {
        if (_budgetedIdentities == null) _budgetedIdentities = new List<PlayerIdentity>();
        for (int i = 0; i < _budgetedIdentities.Count; i++)
        {
            PlayerIdentity identity = _budgetedIdentities[i];
            if (!_playerChatBudgets.ContainsKey(identity))
            {
                Debug.LogError("Something went wrong!");
                continue;
            }

            if (_playerChatBudgets[identity] > 0) //If we are within the chat budget, slowly increment back
            {
                _playerChatBudgets[identity] += Time.deltaTime * 10f;
            }
            else //Otherwise, regenerate more slowly in extremis
            {
                _playerChatBudgets[identity] += Time.deltaTime;
            }
            _playerChatBudgets[identity] = Mathf.Min(_playerChatBudgets[identity], Singleton<GameManager>.Instance.ServerConfig.ChatSpamBudget);

        }
    }

    public void Mute(ulong steamID, float seconds)
    {
        var identity = Singleton<GameManager>.Instance.GetIdentity(steamID);
        if (identity == null)
        {
            Debug.LogError("No player found with ID "+steamID);
            return;
        }
        // A budget of minus seconds with the one-per-second refill keeps the player muted for
        // about that long; registering the identity lets Update refill it.
        _playerChatBudgets[identity] = -seconds;
        if(!_budgetedIdentities.Contains(identity))
            _budgetedIdentities.Add(identity);
        Debug.Log(string.Format("Muted player {0} for {1} seconds",steamID,seconds));
    }

    public void Unmute(ulong steamID)
    {
        var identity = Singleton<GameManager>.Instance.GetIdentity(steamID);
        if (identity == null)
        {
            Debug.LogError("No player found with ID "+steamID);
            return;
        }
        // Restores the full budget, so the next message is accepted at once.
        _playerChatBudgets[identity] = Singleton<GameManager>.Instance.ServerConfig.ChatSpamBudget;
        if(!_budgetedIdentities.Contains(identity))
            _budgetedIdentities.Add(identity);
        Debug.Log(string.Format("Unmuted player {0}",steamID));
    }
}
