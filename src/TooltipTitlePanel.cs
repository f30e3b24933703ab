/*
 * Shows the item's translated name in upper case, coloured by its rarity.
 */
using Assets.Scripts.Core;
using UnityEngine;
using UnityEngine.UI;

public class TooltipTitlePanel : TooltipPanelBase
{
	public Text TitleText;
	public Color[] RarityForegroundColors;
	public Color[] RarityShadowColors;
	public Color[] RarityBackgroundColors;
	
	public override EToolTipPanel GetPanelType()
	{
		return EToolTipPanel.Title;
	}

	public override void SetItem(ItemInstance instance)
	{
		TitleText.text = LocalizationUtilities.TryTranslation(instance.Item.GetNameKey()).ToUpper();
		// The rarity's integer value indexes RarityForegroundColors, which therefore needs an
		// entry for every rarity.
		TitleText.color = RarityForegroundColors[(int)instance.Item.GetItemRarity()];
	}
}
