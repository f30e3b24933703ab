/*
 * Singleton item tooltip built from child panels, which Start registers by panel type. ShowToolTip
 * enables and fills the panels listed in the item's layout, then deactivates the tooltip and
 * reactivates it after ShowDelay seconds. UpdatePosition keeps the box beside a screen point and
 * within the vertical margins.
 */
using System.Collections.Generic;
using Assets.Scripts.Core;
using UnityEngine;
using UnityEngine.UI;

public class ItemTooltip : Singleton<ItemTooltip>
{
    private RectTransform _transform;
    public int CenterOffset = 32;
    private Canvas _canvas;
    public int TopMargin = 50;
    public int BottomMargin = 50;

    public float ShowDelay = 1f;

    private TooltipPanelBase[] _allPanels;
    private Dictionary<EToolTipPanel, TooltipPanelBase> _panelLookup;

    public void Start()
    {
        _transform = GetComponent<RectTransform>();
        _canvas = GetComponentInChildren<Image>().canvas;
        _allPanels = GetComponentsInChildren<TooltipPanelBase>();
        // Add throws on a duplicate key, so each child panel must report a distinct panel type.
        _panelLookup = new Dictionary<EToolTipPanel, TooltipPanelBase>(_allPanels.Length, new EToolTipPanelComparer());
        for (int i = 0; i < _allPanels.Length; i++)
        {
            _panelLookup.Add(_allPanels[i].GetPanelType(), _allPanels[i]);
        }

        HideToolTip();
    }

    public void ShowForReal()
    {
        gameObject.SetActive(true);
    }

    public void ShowToolTip(ItemInstance instance)
    {
        if (instance == null || instance.Item == null)
            return;

        List<EToolTipPanel> layout = instance.Item.GetToolTipLayout();

        for (int i = 0; i < layout.Count; i++)
        {
            TooltipPanelBase panel = null;
            _panelLookup.TryGetValue(layout[i], out panel);
            // A layout entry with no registered panel logs an error and returns. Panels enabled up
            // to that point stay active, and no show is scheduled.
            if(panel == null)
            {
                Debug.LogError("Tried to get panel " + layout[i] + " but it doesn't exist.");
                return;
            }
            panel.gameObject.SetActive(true);
            panel.SetItem(instance);
        }


        DelayShow();
    }

    private void DelayShow()
    {
        gameObject.SetActive(false);
        CancelInvoke();
        Invoke("ShowForReal", ShowDelay);
    }

    public void ShowToolTip(IItem item, int stackSize)
    {
        List<EToolTipPanel> layout = item.GetToolTipLayout();

        var fuckedUpInstance = new ItemInstance(item, stackSize);
        for (int i = 0; i < layout.Count; i++)
        {
            // Unlike the other overload, this indexer throws when a layout entry has no panel. The
            // item is wrapped in a new instance carrying the given stack size.
            TooltipPanelBase panel = _panelLookup[layout[i]];
            panel.gameObject.SetActive(true);
            panel.SetItem(fuckedUpInstance);
        }

        DelayShow();
    }

    public void HideToolTip()
    {
        // Null until Start has run, so calls made before then do nothing.
        if (_allPanels == null)
            return;

        for (int i = 0; i < _allPanels.Length; i++)
        {
            _allPanels[i].Hide();
        }

        if (gameObject)
            gameObject.SetActive(false);
        CancelInvoke();
    }

    public void UpdatePosition(Vector2 position)
    {
        var screenSize = _canvas.pixelRect.size;

        var ourSize = _transform.sizeDelta;

        // A point left of the screen centre puts the box on its right; otherwise it goes on the
        // left.
        bool reverse = screenSize.x/2 > position.x;

        // Example: height 200, point y 100, CenterOffset 32 and margins of 50 give 168, which is
        // then clamped to between 150 and screenHeight - 150.
        float yPosition = Mathf.Clamp(ourSize.y / 2 - CenterOffset + position.y,
            ourSize.y / 2 + BottomMargin, screenSize.y - (ourSize.y / 2) - TopMargin);

        float xPosition = position.x + (ourSize.x / 2 + CenterOffset) * (reverse ? 1 : -1);

        _transform.position = new Vector2(
            xPosition,
            yPosition);
    }
}
