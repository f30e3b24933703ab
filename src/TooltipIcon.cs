/*
 * Shows the item's icon in the tooltip, loading the sprite by the item's icon name through
 * SpriteResourceLoader.
 */
using Assets.Scripts.Core;
using UnityEngine;
using UnityEngine.UI;

public class TooltipIcon : TooltipPanelBase
{
	public Image ItemIcon;

	public override EToolTipPanel GetPanelType()
	{
		return EToolTipPanel.Icon;
	}

	public override void SetItem( ItemInstance instance )
	{
		ItemIcon.sprite = SpriteResourceLoader.GetSprite(instance.Item.GetIconName(), false);
	}
}
