/*
 * Shows the item's translated description in a tooltip panel, looked up from the item's
 * description tag.
 */
using UnityEngine;
using UnityEngine.UI;

public class TooltipDescriptionPanel : TooltipPanelBase
{
	public Text DescriptionText;

	public override EToolTipPanel GetPanelType()
	{
		return EToolTipPanel.DescriptionPanel;
	}

	public override void SetItem( ItemInstance instance )
	{
		DescriptionText.text = LocalizationUtilities.TryTranslation(instance.Item.GetDescriptionTag());
	}
}
