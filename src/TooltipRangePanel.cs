/*
 * Writes the item's range into a tooltip in upper case through a localized format string.
 */
using UnityEngine;
using UnityEngine.UI;

public class TooltipRangePanel : TooltipPanelBase
{
	public Text RangeText;

	public override EToolTipPanel GetPanelType()
	{
		return EToolTipPanel.Range;
	}

	public override void SetItem( ItemInstance instance )
	{
		ITooltipRangeProvider rangeProvider = instance.Item as ITooltipRangeProvider;

		// Items that do not provide a range are logged as errors, with this panel as context, and
		// leave the text unchanged.
		if( rangeProvider == null )
		{
			Debug.LogError( "Attempting to use Explosive tooltip with non ExplosiveItem", this );
			return;
		}

		string format = LocalizationUtilities.TryTranslation( "Tooltips/Generic Weapon Range" );

		RangeText.text = string.Format( format, rangeProvider.GetRange() ).ToUpper();
	}
}
