/*
 * Shows the item's shot power in a tooltip as a metres-per-second value.
 */
using UnityEngine;
using UnityEngine.UI;

public class TooltipShotpowerPanel : TooltipPanelBase
{
	public Text ShotpowerText;

	public override EToolTipPanel GetPanelType()
	{
		return EToolTipPanel.Shotpower;
	}

	public override void SetItem( ItemInstance instance )
	{
		// The cast throws InvalidCastException for items that do not provide shot power, so this
		// panel suits only those items.
		ITooltipShotpowerProvider boat = (ITooltipShotpowerProvider)instance.Item;

		string format = LocalizationUtilities.TryTranslation( "Tooltips/Metres per Second" );

		ShotpowerText.text = string.Format( format, boat.GetShotPower() );
	}
}
