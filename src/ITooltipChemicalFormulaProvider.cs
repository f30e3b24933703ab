/// <summary>
/// Tooltip data: chemical name, molecular formula and measurement unit.
/// </summary>
public interface ITooltipChemicalFormulaProvider
{
	string GetChemicalName();

	string GetMolecularFormula();

	string GetMeasurementUnit();
}
