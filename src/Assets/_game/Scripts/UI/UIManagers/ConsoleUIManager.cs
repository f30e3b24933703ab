/*
 * Runs an in-game console window. Each frame while it is open, it copies new log lines from the
 * console manager's history buffer into a bounded text buffer and displays them. It also sends
 * typed commands to the console manager. Opening locks other input through the focus manager and
 * gives the input field keyboard focus; closing drops focus and unlocks input. Releasing the
 * "Debug" action toggles the window. Initialise must run before Update, because it creates the
 * builder and caches the wrapper's RectTransform.
 */
using System;
using System.Text;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ConsoleUIManager : SimpleWindow<ConsoleUIManager>
{
    public InputField InputField;
    public InputFieldSubmitEvent SubmitEvent;
    public Text TextOutput;
    public GameObject Wrapper;
    /// <summary>
    /// Holds the displayed text and is trimmed in FetchNewLines so it stays around 4000 characters.
    /// </summary>
    private StringBuilder _consoleBuilder;
    /// <summary>
    /// Time stamp of the last log line copied from the history buffer; it is compared with HeadTime
    /// to find new lines.
    /// </summary>
    private int _currentLogLine;
    /// <summary>
    /// Height in pixels applied to the wrapper each frame; Update caps it at the screen height
    /// minus 10.
    /// </summary>
    public float ConsoleHeight = 200;
    private RectTransform _wrapperTransform;

    public override string WindowName
    {
        get { return "ConsoleWindow"; }
    }

    protected override void Initialise()
    {
        // A saved height overrides the field default, falling back to 200 when no key is stored.
        ConsoleHeight = PlayerPrefs.GetFloat("ConsoleHeight", 200);
        _consoleBuilder = new StringBuilder(30000);

        SubmitEvent.OnEnterSubmit.AddListener(SubmitCommand);

        Wrapper.SetActive(true);
        _wrapperTransform = Wrapper.GetComponent<RectTransform>();
        Singleton<GameManager>.Instance.CurrentPlayerInput.AddInputEventDelegate(OnDebugInputEvent, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, "Debug");
    }

    public void FetchNewLines()
    {
        HistoryBufferSeq<LogLine> logLines = Singleton<ConsoleManager>.Instance.LogLines;
        // When the cursor already equals the head time there is nothing new to copy.
        if (_currentLogLine == logLines.HeadTime) return;
        int minTime = logLines.GetMinTime();
        // If the cursor is at or behind the oldest retained entry, it jumps past it. The loop
        // increments before reading, so with min time 50 the cursor becomes 51 and the first time
        // read is 52.
        if (_currentLogLine <= minTime)
        {
            _currentLogLine = minTime + 1;
        }

        while (_currentLogLine < logLines.HeadTime)
        {
            _currentLogLine++;
            LogLine line = logLines.GetTime(_currentLogLine);
            // A line that is exactly "." is appended without a newline, so consecutive dot lines
            // join onto one line.
            if (line.Text == ".")
            {
                _consoleBuilder.Append(line.Text);
            }
            else
            {
                _consoleBuilder.AppendLine(line.Text);
            }
        }

        // Past 5000 characters the front is cut so that the last 4000 remain; a length of 5200
        // removes 1200. The cut can split a rich-text color tag.
        if (_consoleBuilder.Length > 5000)
        {
            _consoleBuilder.Remove(0, _consoleBuilder.Length - 4000);
        }

        string sOut = _consoleBuilder.ToString();
        // If trimming left a closing color tag before any opening one, an opening white tag is
        // prefixed so the rich text has a matching pair.
        int closeIndex = sOut.IndexOf("</color>", StringComparison.InvariantCulture);
        int openIndex = sOut.IndexOf("<color", StringComparison.InvariantCulture);
        if (closeIndex != -1)
        {
            if (openIndex == -1 || openIndex > closeIndex)
            {
                sOut = "<color=white>" + sOut;
            }
        }
        TextOutput.text = sOut;
    }

    private void OnDebugInputEvent(InputActionEventData inputActionEventData)
    {
        if (IsOpen)
        {
            Close();
        }
        else
        {
            Open();
        }
    }

    private void SubmitCommand()
    {
        if (!IsOpen) return;

        string commandInput = InputField.text;
        // Semicolons separate several commands in one entry. Each piece, including empty pieces
        // such as the one after a trailing ";", goes to ExecuteCommand in order.
        string[] automatedCommands = commandInput.Split(';');
        foreach (string command in automatedCommands)
        {
            Singleton<ConsoleManager>.Instance.ExecuteCommand(command);
        }
        InputField.text = string.Empty;

        // Refocuses the field after 0.1 s. Invoke looks the method up by name, so TakeFocus must
        // keep that exact name.
        Invoke("TakeFocus", 0.1f);
    }

    private void TakeFocus()
    {
        Singleton<EventSystemManager>.Instance.SetActive(true);
        EventSystem.current.SetSelectedGameObject(InputField.gameObject);
        InputField.ActivateInputField();
    }

    private void LoseFocus()
    {
        EventSystem.current.SetSelectedGameObject(null);
        InputField.DeactivateInputField();
    }

    private void Update()
    {
        if (!IsOpen) return;
        if (!Singleton<GameManager>.HasInstance()) return;
        FetchNewLines();

        // The height is applied before it is clamped below, so a new cap shows from the next
        // frame.
        _wrapperTransform.sizeDelta = new Vector2(_wrapperTransform.sizeDelta.x, ConsoleHeight);

        if (ConsoleHeight > Screen.height - 10)
        {
            ConsoleHeight = Screen.height - 10;
        }
    }

    protected override void OnClose()
    {
        LoseFocus();
        Singleton<UIFocusManager>.Instance.LockInput(false);
    }

    protected override void OnOpen()
    {
        // Locks other input first, then takes focus now and again after 0.1 s through the
        // name-based Invoke.
        Singleton<UIFocusManager>.Instance.LockInput(true);
        TakeFocus();
        Invoke("TakeFocus", 0.1f);
    }
}
