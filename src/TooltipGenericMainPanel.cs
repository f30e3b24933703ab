/*
 * Fills the main tooltip panel with the rarity-coloured category line, the stack count and the
 * item class in upper case.
 */
using Assets.Scripts.Core;
using UnityEngine;
using UnityEngine.UI;

public class TooltipGenericMainPanel : TooltipPanelBase
{
	public Text DescriptiveCategoryText;
	public Color[] RarityForegroundColors;
	public Text ClassText;
	public Text StackSize;

	public override EToolTipPanel GetPanelType()
	{
		return EToolTipPanel.GenericMain;
	}

	public override void SetItem( ItemInstance instance )
	{
		// The rarity enum's integer value indexes RarityForegroundColors, so the array needs an
		// entry for every rarity.
		DescriptiveCategoryText.color = RarityForegroundColors[(int)instance.Item.GetItemRarity()];
		DescriptiveCategoryText.text = GetRarityWithDescriptiveCategory(instance);

		StackSize.text = GetStackSize(instance);
		// Items that do not stack get an empty count, which hides this Text.
		StackSize.enabled = !string.IsNullOrEmpty(StackSize.text);

		ClassText.text = GetItemClass(instance).ToUpper();
	}
}
