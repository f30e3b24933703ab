/*
 * Shows the resource cost of the selected construction piece in a display slot. It deactivates the
 * parent object when the stack size is 0 or when Hide is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConstructionBrowserMaterialDisplay : MonoBehaviour
{
    private DisplaySlot _displaySlot;
    private GameObject _parent;

    public void Awake()
    {
        _parent = transform.parent.gameObject;
    }

    public void SetData(EItemCode item, int stackSize)
    {
        if (_displaySlot == null)
        {
            // Found on the first SetData and cached for later calls.
            _displaySlot = GetComponentInChildren<DisplaySlot>();
        }
        _displaySlot.SetItem(Singleton<GlobalItemManager>.Instance.GetItem((int)item), stackSize);

        _parent.SetActive(stackSize == 0 ? false : true);
    }

    public void Hide()
    {
        _parent.SetActive(false);
    }
}
