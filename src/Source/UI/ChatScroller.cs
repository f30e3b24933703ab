/*
 * Keeps this panel laid over the chat window every frame and forwards its scroll buttons to
 * ChatManagerClient.
 */
using UnityEngine;

public class ChatScroller : MonoBehaviour
{
    RectTransform _chatTransform;
    RectTransform _rectTransform;
    public UnityEngine.UI.Toggle CloseToggle;

    public void Awake()
    {
        _rectTransform = GetComponent<RectTransform>();
        _chatTransform = Singleton<ChatWindow>.Instance.GetComponent<RectTransform>();
    }

    private void Update()
    {
        _rectTransform.position = _chatTransform.position;
        _rectTransform.sizeDelta = new Vector2(_chatTransform.rect.width, _chatTransform.rect.height);
        CloseToggle.isOn = !Singleton<ChatWindow>.Instance.IsOpen;
    }

    public void ScrollUp()
    {
        Singleton<ChatManagerClient>.Instance.ScrollUp();
    }

    public void ScrollDown()
    {
        Singleton<ChatManagerClient>.Instance.ScrollDown();
    }

    public void ScrollToBottom()
    {
        Singleton<ChatManagerClient>.Instance.ScrollToBottom();
    }

    /// <summary>
    /// The toggle is on when the window is closed; since Update writes that state into it, a value
    /// that already matches returns without opening or closing.
    /// </summary>
    public void ToggleOpen(bool value)
    {
        bool current = !Singleton<ChatWindow>.Instance.IsOpen;
        if (current == value)
            return;

        if (!value)
            Singleton<ChatWindow>.Instance.Open();
        else
            Singleton<ChatWindow>.Instance.Close();
    }
}
