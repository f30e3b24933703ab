/*
 * Shows a colour and label for an item's wear, picking one entry from matching arrays by reading
 * AuxData as a fraction of 255.
 */
using UnityEngine;
using UnityEngine.UI;

public class TooltipDurabilityPanel : TooltipPanelBase
{
	public Color[] DamagedAmountColors;
	public string[] DamagedAmountStrings;
	public Text DamagedAmountText;

	public override EToolTipPanel GetPanelType()
	{
		return EToolTipPanel.VehicleAttachment;
	}

	public override void SetItem( ItemInstance instance )
	{
		float percentage = instance.AuxData / 255f;

		int index = DamagedAmountColors.Length;

		// With 4 colours, AuxData 128 gives (int)(4*0.502) = 2, and 255 gives 4, clamped to the
		// last index 3. DamagedAmountStrings needs at least as many entries as the colours.
		index = Mathf.Clamp((int)(index * percentage), 0, DamagedAmountColors.Length - 1);

		DamagedAmountText.color = DamagedAmountColors[index];
		DamagedAmountText.text = DamagedAmountStrings[index];
	}
}
