/*
 * Raises OnEnterSubmit whenever the Rewired action named by ActionName is just pressed on the
 * current player input. The delegate is registered in Start and removed on destroy with the same
 * arguments.
 */
using System;
using Rewired;
using UnityEngine;
using UnityEngine.Events;

public class InputFieldSubmitEvent : MonoBehaviour
{
    public UnityEvent OnEnterSubmit = new UnityEvent();
    public string ActionName = "TextChat";

    // Use this for initialization
    void Start ()
    {
        GameManager.Instance.CurrentPlayerInput.AddInputEventDelegate(OnSubmitEvent, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, ActionName);
    }

    private void OnSubmitEvent(InputActionEventData inputActionEventData)
    {
        if (OnEnterSubmit == null)
        {
            return;
        }
        OnEnterSubmit.Invoke();
    }

    /// <summary>
    /// Removal must use the same loop type, event type and action name as the registration in
    /// Start, or the delegate stays attached.
    /// </summary>
    private void OnDestroy()
    {
        try
        {
            if (GameManager.HasInstance() && GameManager.Instance.CurrentPlayerInput != null)
            {
                GameManager.Instance.CurrentPlayerInput.RemoveInputEventDelegate(OnSubmitEvent, UpdateLoopType.Update,
                    InputActionEventType.ButtonJustPressed, ActionName);
            }
        }
        catch (Exception)
        {
            // ignored - GameManager has destroyed the instance because we are ending the game
        }
    }
}
