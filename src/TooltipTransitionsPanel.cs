/*
 * Lists an item's resource transitions in a tooltip, one line for each transition that has a
 * description.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TooltipTransitionsPanel : TooltipPanelBase
{
	public Text TransitionsText;

	public override EToolTipPanel GetPanelType()
	{
		return EToolTipPanel.TransitionsPanel;
	}

	public override void SetItem( ItemInstance instance )
	{
		List<EntityStatResourceTransition> transitions = instance.Item.ResourceTransitions;

		string result = string.Empty;

		for( int i = 0; i < transitions.Count; i++ )
		{
			if( !string.IsNullOrEmpty( transitions[i].Description ) )
			{
				// Each line gets a (T) prefix and a trailing newline, so descriptions A and B give
				// "(T) A\n(T) B\n"; an empty list or all-blank descriptions give an empty text.
				result = result + "(T) " + transitions[i].Description + "\n";
			}
		}

		TransitionsText.text = result;
	}
}
