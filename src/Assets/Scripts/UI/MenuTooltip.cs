/*
 * Base class for hover tooltips that share one MenuTooltipManager. On pointer enter, the subclass
 * fills in SetData and the manager opens; pointer exit or disabling closes it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public abstract class MenuTooltip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    protected MenuTooltipManager Manager;
    private bool _isOpen;

    protected abstract void SetData();

    private void Awake()
    {
        Manager = Singleton<MenuTooltipManager>.Instance;
    }

	public void OnPointerEnter(PointerEventData eventData)
    {
        _isOpen = true;
	    SetData();
        Manager.Open();
	}

    public void OnPointerExit(PointerEventData eventData)
    {
        if (_isOpen)
            Manager.Close();
    }

    private void OnDisable()
    {
        if (_isOpen)
            Manager.Close();
    }
}
