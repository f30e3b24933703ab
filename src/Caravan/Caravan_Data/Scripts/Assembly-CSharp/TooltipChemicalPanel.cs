/*
 * Fills a chemical tooltip with the name, molecular formula and measurement unit from an
 * ITooltipChemicalFormulaProvider item, and hides each label and value pair whose text is empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class TooltipChemicalPanel : TooltipPanelBase
{
    public GameObject ChemicalNameLabel;
    public Text ChemicalNameText;

    public GameObject MolecularFormulaLabel;
    public Text MolecularFormulaText;

    public GameObject MeasurementUnitLabel;
    public Text MeasurementUnit;

    public override EToolTipPanel GetPanelType()
    {
        return EToolTipPanel.ChemicalFormula;
    }

    public override void SetItem(ItemInstance instance)
    {
        // Direct cast, so the item must implement the provider interface.
        var item = (ITooltipChemicalFormulaProvider)instance.Item;

        ChemicalNameText.text = item.GetChemicalName();
        MolecularFormulaText.text = item.GetMolecularFormula();
        MeasurementUnit.text = item.GetMeasurementUnit();

        // Visibility is read back from the assigned text, so each label and its value are shown or
        // hidden together.
        MolecularFormulaLabel.SetActive(!string.IsNullOrEmpty(MolecularFormulaText.text));
        MolecularFormulaText.gameObject.SetActive(!string.IsNullOrEmpty(MolecularFormulaText.text));

        MeasurementUnitLabel.SetActive(!string.IsNullOrEmpty(MeasurementUnit.text));
        MeasurementUnit.gameObject.SetActive(!string.IsNullOrEmpty(MeasurementUnit.text));

        ChemicalNameLabel.SetActive(!string.IsNullOrEmpty(ChemicalNameText.text));
        ChemicalNameText.gameObject.SetActive(!string.IsNullOrEmpty(ChemicalNameText.text));
    }
}
