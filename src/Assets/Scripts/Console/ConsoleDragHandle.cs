using UnityEngine;

/// <summary>
/// Drag handle that resizes the console from the top of the screen.
/// </summary>
public class ConsoleDragHandle : MonoBehaviour, UnityEngine.EventSystems.IDragHandler, UnityEngine.EventSystems.IPointerEnterHandler, UnityEngine.EventSystems.IPointerExitHandler
{
    public Vector3 MousePos;

    public void OnDrag(UnityEngine.EventSystems.PointerEventData data)
    {
        // Stay on screen
        if(data.position.y<Screen.height*0.75f) // dragging above three quarters of the screen height does nothing
        {
            if (data.position.y > 8) // dragging within 8 pixels of the bottom does nothing
            {
                // Pointer y counts from the bottom, so the console reaches from the top edge down
                // to the pointer. The height therefore stays between a quarter of the screen and
                // the screen height minus 8.
                Singleton<ConsoleUIManager>.Instance.ConsoleHeight = Screen.height - data.position.y;

                // Saved so the height survives restarts.
                ConfigurationManager.SetFloat("ConsoleHeight", Singleton<ConsoleUIManager>.Instance.ConsoleHeight);
            }
        }
    }

    public void OnPointerEnter(UnityEngine.EventSystems.PointerEventData data)
    {
    }

    public void OnPointerExit(UnityEngine.EventSystems.PointerEventData data)
    {
    }
}
