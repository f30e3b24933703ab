/*
 * Splits a bar into low, medium and high jam-chance bands by sampling the configured jam-chance
 * curve in steps of 0.01 on Awake, which also runs in the editor.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class JamChanceDisplay : MonoBehaviour
{
	public RaidDrillConfiguration Configuration;
	public LayoutElement Low;
	public LayoutElement Medium;
	public LayoutElement High;

	private void Awake()
	{
		var lowValue = 0f;
		for (; lowValue < 1f; lowValue+=0.01f)
		{
			var value = Configuration.JamChance.Evaluate(lowValue);
			if (value < 0.66f)
			{
				Low.flexibleWidth = lowValue;
				break;
			}
		}

		// The second scan resumes where the first stopped: a curve that drops below 0.66 at 0.4
		// and below 0.33 at 0.7 gives widths of 0.4, 0.3 and 0.3.
		var medValue = lowValue;
		for (; lowValue < 1f; lowValue+=0.01f)
		{
			var value = Configuration.JamChance.Evaluate(lowValue);
			if (value < 0.33f)
			{
				Medium.flexibleWidth = lowValue-medValue;
				break;
			}
		}

		High.flexibleWidth = (1f - (Low.flexibleWidth + Medium.flexibleWidth));
	}
}
