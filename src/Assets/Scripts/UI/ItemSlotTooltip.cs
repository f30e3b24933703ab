/*
 * Shows a delayed hover tooltip for an item slot. Pointer enter schedules ShowTooltip after
 * DisplayTime seconds, and pointer exit cancels it and hides the shared display singleton cached
 * in Start.
 */
using Assets.Scripts.Core;
using UnityEngine;
using UnityEngine.EventSystems;

public class ItemSlotTooltip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public float DisplayTime = 1.0f;
    public bool DisplayWhenNotEmpty;
    public string Tooltip;

    private RectTransform _rectTransform;
    private ItemSlotTooltipDisplay _itemSlotTooltipDisplay;
    private ItemSlot _itemSlot;

    private void Start()
    {
        _itemSlotTooltipDisplay = Singleton<ItemSlotTooltipDisplay>.Instance;
        _rectTransform = GetComponent<RectTransform>();
        _itemSlot = GetComponent<ItemSlot>();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Unless DisplayWhenNotEmpty is set, a slot that holds an item gets no tooltip.
        if (!DisplayWhenNotEmpty && _itemSlot.Item != null)
            return;

        // Cancelling first stops repeated enters from stacking several pending shows.
        CancelInvoke();
        Invoke("ShowTooltip", DisplayTime);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        CancelInvoke();
        _itemSlotTooltipDisplay.Hide();
    }

    private void ShowTooltip()
    {
        _itemSlotTooltipDisplay.SetData(_rectTransform, Tooltip);
        _itemSlotTooltipDisplay.Show();
    }
}
