/*
 * Tooltip panel for the consumption-effects label; SetItem changes nothing for any item.
 */
using UnityEngine;
using UnityEngine.UI;

public class TooltipConsumableLabelPanel : TooltipPanelBase
{
    public override EToolTipPanel GetPanelType()
    {
        return EToolTipPanel.EffectsOnConsumptionLabel;
    }

    public override void SetItem(ItemInstance instance)
    {

    }
}
