/*
 * Shows the item's own effects string in the tooltip as it is, with no translation or formatting
 * here.
 */
using UnityEngine;
using UnityEngine.UI;

public class TooltipModifiersMainPanel : TooltipPanelBase
{
	public Text ModifiersText;

	public override EToolTipPanel GetPanelType()
	{
		return EToolTipPanel.Modifiers;
	}

	public override void SetItem( ItemInstance instance )
	{
		ModifiersText.text = instance.Item.GetEffectsString();
	}
}
