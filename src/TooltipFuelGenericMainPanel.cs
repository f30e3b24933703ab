/*
 * Fills a tooltip panel with a fuel item's burn temperature, burn speed and unit through a
 * localized format string, passed as {0}, {1} and {2}. Non-fuel items leave the text untouched.
 */
using UnityEngine;
using UnityEngine.UI;

public class TooltipFuelGenericMainPanel : TooltipPanelBase
{
	public Text FuelStats;

	public override EToolTipPanel GetPanelType()
	{
		return EToolTipPanel.FuelMain;
	}

	public override void SetItem( ItemInstance instance )
	{
		IFuelItem fuelItem = instance.Item as IFuelItem;

		if( fuelItem == null )
		{
			return;
		}

		string format = LocalizationUtilities.TryTranslation( "Tooltips/Fuel Item Details" );

		float temperature = fuelItem.GetBurnTemperature();
		float burnSpeed = fuelItem.GetBurnSpeed();
		string unit = fuelItem.GetMeasurementUnit();

		FuelStats.text = string.Format( format, temperature, burnSpeed, unit );
	}
}
