/*
 * Supplies a Color for tooltips.
 */
using UnityEngine;

public interface ITooltipColorProvider
{
	Color GetColor();
}
