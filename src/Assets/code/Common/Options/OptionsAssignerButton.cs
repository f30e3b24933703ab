/*
 * Splits pointer clicks by mouse button into three UnityEvents; OptionsControlAssigner wires the
 * left button to start a capture and the right button to clear a binding. Other buttons invoke
 * nothing.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class OptionsAssignerButton : MonoBehaviour, IPointerClickHandler
{
    public UnityEvent OnLeftClick;
    public UnityEvent OnRightClick;
    public UnityEvent OnMiddleClick;


    public void OnPointerClick(PointerEventData eventData)
    {
        if(eventData.button == PointerEventData.InputButton.Left)
        {
            OnLeftClick.Invoke();
        } else if (eventData.button == PointerEventData.InputButton.Right)
        {
            OnRightClick.Invoke();
        } else if (eventData.button == PointerEventData.InputButton.Middle)
        {
            OnMiddleClick.Invoke();
        }
    }
}
