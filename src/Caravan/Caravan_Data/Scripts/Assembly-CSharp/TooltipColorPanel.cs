/*
 * Tooltip panel that tints an image with the colour supplied by an ITooltipColorProvider item.
 */
using UnityEngine;
using UnityEngine.UI;

public class TooltipColorPanel : TooltipPanelBase
{
    public Image ColorImage;

    public override EToolTipPanel GetPanelType()
    {
        return EToolTipPanel.Color;
    }

    public override void SetItem(ItemInstance instance)
    {
        // An item without the interface is logged and leaves the current colour unchanged.
        var item = instance.Item as ITooltipColorProvider;
        if (item == null)
        {
            Debug.LogError("Attempting to use Explosive tooltip with non ExplosiveItem", this);
            return;
        }

        ColorImage.color = item.GetColor();
    }
}
