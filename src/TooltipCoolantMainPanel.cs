/*
 * Fills a tooltip panel with a coolant item's temperature, speed and unit through a localized
 * format string.
 */
using UnityEngine;
using UnityEngine.UI;

public class TooltipCoolantMainPanel : TooltipPanelBase
{
	public Text CoolantStats;

	public override EToolTipPanel GetPanelType()
	{
		return EToolTipPanel.Coolant;
	}

	public override void SetItem(ItemInstance instance)
	{
		ICoolantItem coolantItem = instance.Item as ICoolantItem;

		// Items that are not coolant leave the text as it was from the previous item.
		if( coolantItem == null )
		{
			return;
		}

		string format = LocalizationUtilities.TryTranslation( "Tooltips/Coolant Item Details" );

		float temperature = coolantItem.GetCoolantTemperature();
		float coolantSpeed = coolantItem.GetCoolantSpeed();
		string unit = coolantItem.GetMeasurementUnit();

		// The format receives temperature as {0}, speed as {1} and unit as {2}; the translation
		// decides their order and wording.
		CoolantStats.text = string.Format( format, temperature, coolantSpeed, unit );
	}
}
