/*
 * Interaction window for a raid drill. OnTargetSet binds storage slot 0 as fuel and slot 1 as
 * coolant and seeds the target-RPM slider. Each Update pushes the drill's power, consumption
 * progress, temperature, RPM, damage output and jam state into the display. Target RPM changes
 * from the player reach the drill through the slider's settled-value event, and drill changes come
 * back through Invalidated without raising that event again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RaidDrillWindow : InteractionWindowBase<RaidDrillWindow>
{

	public override string WindowName
	{
		get { return "RaidDrillWindow"; }
	}
	
	public ItemSlot FuelSlot;
	public ItemSlot CoolantSlot;

	public ComplexDisplaySlider TemperatureSlider;
	public ComplexDisplaySlider DamageOutputSlider;
	public ComplexDisplaySlider RPMSlider;
	public ComplexInputSlider   TargetRPMSlider;

	public Text OnOffButtonText;

	public Text DamageOutoutDisplay;
	public Text CoolantOutoutDisplay;
	public Text JamChanceDisplay;

	public CanvasGroup JamButtonGroup;
    private RaidDrillMachineClient _raidDrill;
	private LocalizedTerm _onVerb;
	private LocalizedTerm _offVerb;

	protected override void Initialise()
	{
		_onVerb = new LocalizedTerm("Machines/Machine Actions/Turn On");
		_offVerb = new LocalizedTerm("Machines/Machine Actions/Turn Off");
	}

	protected override void OnInteractionEnded()
	{
		if (_raidDrill != null)
		{
			_raidDrill.Invalidated = null;
		}

		_raidDrill = null;
		// Removing listeners stops the next target from also receiving RPM changes meant for this
		// one.
		TargetRPMSlider.OnValueChanged.RemoveAllListeners();
	}

	public override void OnTargetSet(GameObject target)
	{
		_raidDrill = target.GetComponent<RaidDrillMachineClient>();
		_raidDrill.Invalidated += Invalidated;

		FuelSlot.SetStorage(TargetStorage);
		FuelSlot.SetSlotNumber(0);

		CoolantSlot.SetStorage(TargetStorage);
		CoolantSlot.SetSlotNumber(1);

		TargetStorage.Invalidate(false);

		// Set before the listener is added and without raising the event, so opening the window
		// does not send the current RPM back to the drill.
		TargetRPMSlider.SetValuePure(_raidDrill.TargetRpm);
		TargetRPMSlider.OnValueChanged.AddListener(OnValueChanged);
	}

	private void OnValueChanged(float value)
	{
		_raidDrill.SetTargetRPM(value);
	}

	public void Update()
	{
		if (_raidDrill == null)
		{
			Close();
			return;
		}

		if (!_onVerb.Valid)
		{
			_onVerb.Recalculate();
		}

		if (!_offVerb.Valid)
		{
			_offVerb.Recalculate();
		}

		OnOffButtonText.text = _raidDrill.GetPowered() ? _offVerb.String.ToUpper() : _onVerb.String.ToUpper();
		
		// The bar spans one unit's burn time: at 0.5 fuel per second it runs from 0 to 2 seconds.
		FuelSlot.SetProgressMinMax(0, 1f/_raidDrill.FuelPerSecond);
		FuelSlot.SetProgressValue(_raidDrill.NextFuelConsumption);

		CoolantSlot.SetProgressMinMax(0,  1f/_raidDrill.CoolantPerSecond);
		CoolantSlot.SetProgressValue(_raidDrill.NextCoolantConsumption);


		TemperatureSlider.SetMinmax(new Vector2(0, _raidDrill.Configuration.RPMHeatMultiplier));
		TemperatureSlider.SetValue(_raidDrill.Temperature);
		

		RPMSlider.SetMinmax(new Vector2(0, _raidDrill.Configuration.RPMRange.y));
		RPMSlider.SetValue(_raidDrill.RPM);

		// The target RPM cannot be changed while the drill is jammed.
		TargetRPMSlider.SetInteractable(!_raidDrill.Jammed);
		TargetRPMSlider.SetMinMax(_raidDrill.Configuration.RPMRange);

		DamageOutputSlider.SetMinmax(new Vector2(0, 100));
		DamageOutputSlider.SetFormatString("{0}%");
		// An efficiency of 0.75 shows as 75% on a 0 to 100 bar.
		DamageOutputSlider.SetValue((_raidDrill.DamageEfficiency * 100));

		UpdateJamChance();


		// The unjam button is dimmed to half opacity unless the drill is jammed.
		JamButtonGroup.alpha = _raidDrill.Jammed ? 1f : 0.5f;
	}

	private void UpdateJamChance()
	{
		var result = _raidDrill.JamChance;
		// The jam-chance value's name forms the last part of the translation key.
		var resultText = LocalizationUtilities.TryTranslation("Machines/Machine Actions/" + result.ToString());
		JamChanceDisplay.text = string.Format("{0}: {1}", LocalizationUtilities.TryTranslation("Machines/Machine Actions/Chance of Jamming").ToUpper(), resultText.ToUpper());
	}

	private void Invalidated()
	{
		TargetRPMSlider.SetValuePure(_raidDrill.TargetRpm);
	}

	public void TogglePowered()
	{
		_raidDrill.SetPoweredClient(!_raidDrill.GetPowered());
	}

	public void Unjam()
	{
		_raidDrill.AttemptUnjam();
	}
}
