/*
 * Shows the client chat text and input field, fading the panel out some time after the last
 * change. ChatManagerClient's OnChange drives TextChanged, which rewrites the text and restarts
 * the fade, and the TextChat button submits the input to ChatManagerClient. StartChatting and
 * StopChatting move focus and lock or release other input through UIFocusManager, and Update ends
 * chatting when the input loses selection.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class ChatWindow : SimpleWindow<ChatWindow>, IEventSystemHandler
{
    public UnityEngine.UI.InputField ChatInput;
    public UnityEngine.UI.Text TextOutput;

    //the amount of time the window stays open after the last chat message
    public float FadeStartTimeout = 10;
    //the amount of time it takes for the window to fade away
    public float FadeTime = 1;
    /// <summary>
    /// Seconds left before the panel is hidden; during the last FadeTime seconds the alpha fades.
    /// </summary>
    private float _fadeTimer;

    //CanvasGroup for the whole chat panel
    private CanvasGroup _chatWindowGroup;
    //CanvasGroup just for the input field
    private CanvasGroup _chatInputGroup;

    //Time since the chat is opened
    private float _openTimer;

    public bool IsChatting = false;

    public override string WindowName
    {
        get { return "ChatWindow"; }
    }

    protected override void Initialise()
    {
        _chatWindowGroup = GetComponent<CanvasGroup>();
        _chatWindowGroup.alpha = 0f;
        _chatInputGroup = ChatInput.GetComponent<CanvasGroup>();
        _chatInputGroup.alpha = 0f;
        _fadeTimer = 0f;

        Singleton<ChatManagerClient>.Instance.OnChange.AddListener(TextChanged);
        // Both listeners added here are removed in OnDestroy.
        Singleton<GameManager>.Instance.CurrentPlayerInput.AddInputEventDelegate(OnSubmitPressed, Rewired.UpdateLoopType.Update, Rewired.InputActionEventType.ButtonJustPressed, "TextChat");
    }

    private void OnSubmitPressed(Rewired.InputActionEventData inputActionEventData)
    {
        SubmitCommand();
    }

    private void TextChanged()
    {
        TextOutput.text = Singleton<ChatManagerClient>.Instance.GetChatString();
        _fadeTimer = FadeStartTimeout;
    }

    private void LostFocus()
    {
        StopChatting();
    }

    private void SubmitCommand()
    {
        // Submits only in ClientReady, with the window open, and at least 0.2 seconds after
        // StartChatting reset _openTimer.
        if (Singleton<GameManager>.Instance.GameState != EGameState.ClientReady || !IsOpen || _openTimer < 0.2f)
            return;

        string TextString = ChatInput.text;
        Singleton<ChatManagerClient>.Instance.SendChatClient(TextString);
        ChatInput.text = string.Empty;
        StopChatting();
    }

    private void TakeFocus()
    {
        IsChatting = true;
        Singleton<EventSystemManager>.Instance.SetActive(true);
        EventSystem.current.SetSelectedGameObject(ChatInput.gameObject);
        ChatInput.ActivateInputField();
    }

    private void LoseFocus()
    {
        IsChatting = false;
        EventSystem.current.SetSelectedGameObject(null);
        ChatInput.DeactivateInputField();
    }

    public void StopChatting()
    {
        if (!IsChatting)
            return;

        LoseFocus();
        _chatInputGroup.alpha = 0f;
        Singleton<UIFocusManager>.Instance.LockInput(false);
    }

    public void StartChatting()
    {
        if (!IsOpen)
        {
            Open();
        }
        _chatInputGroup.alpha = 1f;
        _chatWindowGroup.alpha = 1f;
        TakeFocus();
        _openTimer = 0;
        Singleton<UIFocusManager>.Instance.LockInput(true);
    }

    public void Update()
    {
        // Ends chatting when there is no event system or the open window's input is no longer
        // selected; StopChatting does nothing when not chatting.
        if (EventSystem.current == null || (IsOpen && EventSystem.current.currentSelectedGameObject != ChatInput.gameObject))
            LostFocus();

        bool uiFocused = Singleton<UIFocusManager>.Instance.UIFocused;
        _openTimer += Time.deltaTime;

        // With FadeStartTimeout 10 and FadeTime 1, the panel stays opaque for 9 seconds, is half
        // transparent at 0.5 left and hidden at 0; while UI is focused it stays opaque and the
        // timer is held at FadeTime or more, so it fades from there once focus ends.
        if (_fadeTimer >= 0 || Singleton<UIFocusManager>.Instance.UIFocused)
        {
            _fadeTimer -= Time.deltaTime;
            float alpha = uiFocused ? 1 : (_fadeTimer > FadeTime ? 1f : _fadeTimer <= 0 ? 0f : Mathf.InverseLerp(0, FadeTime, _fadeTimer));
            _chatWindowGroup.alpha = alpha;
            if (Singleton<UIFocusManager>.Instance.UIFocused)
                _fadeTimer = Mathf.Max(_fadeTimer, FadeTime);
        }
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        if (Singleton<ChatManagerClient>.HasInstance())
            Singleton<ChatManagerClient>.Instance.OnChange.RemoveListener(TextChanged);
        if (!Singleton<GameManager>.HasInstance()) //Component destroyed before new instance was created
            return;

        // Any exception from removing the input delegate is ignored.
        try
        {
            Singleton<GameManager>.Instance.CurrentPlayerInput.RemoveInputEventDelegate(OnSubmitPressed, Rewired.UpdateLoopType.Update, Rewired.InputActionEventType.ButtonJustPressed, "TextChat");
        }
        catch (Exception)
        {
        }
    }
}
