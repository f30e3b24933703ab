/*
 * Singleton floating icon that follows the pointer during an item drag. StartDrag shows it and
 * UpdateDrag moves it. EndDrag, OnDisable and Update hide it, and Update does so whenever there is
 * no source slot or the UI is not focused.
 */
using UnityEngine;
using UnityEngine.UI;

public class DragInventoryItem : Singleton<DragInventoryItem>
{
    private CanvasGroup _canvasGroup;
    public ItemSlot SourceItemSlot;
    public Image ItemImage;

    private UILerp _itemLerp;
    private Text _countText;
    private RectTransform _transform;

    public override void Awake()
    {
        base.Awake();
        _canvasGroup = GetComponent<CanvasGroup>();
        _canvasGroup.alpha = 0;
        _transform = GetComponent<RectTransform>();
        _countText = GetComponentInChildren<Text>();
        _itemLerp = GetComponent<UILerp>();
        _transform.position = new Vector3(Screen.height, Screen.width);
    }

    public void StartDrag(ItemSlot slot, Sprite sprite, int count)
    {
        _canvasGroup.alpha = 1;
        SourceItemSlot = slot;
        // Snapping the size to zero first makes the icon grow to 66x66 through the lerp on every
        // drag.
        _itemLerp.SetTargetSizeDeltaInstant(Vector2.zero);
        _itemLerp.SetTargetSizeDelta(new Vector2(66, 66));
        ItemImage.sprite = sprite;
        ItemImage.color = Color.white;
        // A count of 0 or 1 shows no number.
        _countText.text = count <= 1 ? string.Empty : count.ToString();
    }

    public void UpdateDrag(Vector3 position)
    {
        _transform.position = position;
    }

    public void EndDrag()
    {
        _canvasGroup.alpha = 0;
    }

    private void OnDisable()
    {
        _canvasGroup.alpha = 0;
    }

    private void Update()
    {
        if (SourceItemSlot == null || !Singleton<UIFocusManager>.Instance.UIFocused)
        {
            _canvasGroup.alpha = 0;
        }
    }
}
