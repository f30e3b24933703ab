/*
 * Data source for a fluid stat bar: name and icon, value and velocities, danger and value bounds,
 * colour, and whether to show.
 */
using UnityEngine;

public interface IFluidEffectStatBar
{
	string GetDisplayName();

	bool IsInVisibleRange();

	float GetValue();

	float GetVelocity();

	/// <summary>
	/// Same max-then-min argument order as IEntityFluidEffect.GetTimeToRange.
	/// </summary>
	float GetTimeToRange(float maxValue, float minValue);

	float GetMaxDanger();

	float GetMinDanger();

	float GetMaxValue();

	float GetMinValue();

	string GetIcon();

	float GetRealVelocity();

	Color GetColor();

	bool DoesDisplayStatBar();
}
