/*
 * Interaction window for a CampfireMachine. It binds the fuel and storage slots to the target
 * storage and shows burn progress, temperature and a light or extinguish button. OnTargetSet
 * subscribes to the campfire's Invalidated delegate and caches the campfire. Update and each
 * Invalidated callback redraw through UpdateBars. OnInteractionEnded nulls the delegate and drops
 * the reference, so nothing redraws from a stale target.
 */
using Assets.Scripts.Core;
using UnityEngine;
using UnityEngine.UI;

public class CampfireWindow : InteractionWindowBase<CampfireWindow>
{
    private CampfireMachine _campfire;

    public Slider BurnBar;
    public ItemSlot FuelSlot;
    public Text LightButtonText;
    public Text OutputLabel;
    public ItemSlot[] StorageSlots;
    public Slider TemperatureBar;
    public Text TemperatureText;
    public Text TitleText;
    public Button ToggleButton;


    public void Update()
    {
        if (this._campfire != null)
            this.UpdateBars();
    }

    private void UpdateBars()
    {
        // NextFuelConsumption is divided by the seconds per unit of fuel, which is
        // 1/FuelPerSecond. Example: FuelPerSecond 0.5 gives 2 seconds per unit, so a
        // NextFuelConsumption of 1 sets the bar to 0.5.
        var num = this._campfire.NextFuelConsumption / (1f / this._campfire.FuelPerSecond);
        this.BurnBar.value = num;
        this.TemperatureBar.value = this._campfire.Temperature;
        // "F" formats as fixed-point, using the current culture's default number of decimals.
        this.TemperatureText.text = this._campfire.Temperature.ToString("F");

        if (!this._campfire.GetPowered())
        {
            this.LightButtonText.text = LocalizationUtilities.TryTranslation("Machines/Light").ToUpper();
        }
        else
        {
            this.LightButtonText.text = LocalizationUtilities.TryTranslation("Machines/Extinguish").ToUpper();
        }

        // The toggle is hidden only while the campfire is lit and cannot be extinguished, so an
        // unlit campfire can always be lit.
        if (!this._campfire.Extinguishable && this._campfire.GetPowered())
        {
            this.ToggleButton.gameObject.SetActive(false);
        }
        else
        {
            this.ToggleButton.gameObject.SetActive(true);
        }
    }

    protected override void OnInteractionEnded()
    {
        if (this._campfire != null)
        {
            // Assigning null removes every handler on the delegate, not only this window's.
            this._campfire.Invalidated = null;
        }

        this._campfire = null;
    }

    public override void OnTargetSet(GameObject target)
    {
        var campfire = target.GetComponent<CampfireMachine>();
        campfire.Invalidated += this.Invalidated;
        this._campfire = campfire;
        this.FuelSlot.SetStorage(this.TargetStorage);
        // Storage is invalidated before and again after the storage slots are bound.
        this.TargetStorage.Invalidate(false);
        this.Invalidated();
        this.TitleText.text = LocalizationUtilities.TryTranslation(campfire.WindowTitleKey).ToUpper();

        for (int i = 0; i < this.StorageSlots.Length; i++)
        {
            this.StorageSlots[i].SetStorage(this.TargetStorage);
            this.StorageSlots[i].Refresh();
        }
        
        this.TargetStorage.Invalidate(false);
        this._campfire.Initialize();
    }

    private void Invalidated()
    {
        this.UpdateBars();
    }

    public void TogglePower()
    {
        // Requests the opposite power state, then redraws at once from the campfire's current
        // values.
        this._campfire.SetPoweredClient(!this._campfire.GetPowered());
        this.Invalidated();
    }

    public override string WindowName
    {
        get
        {
            return "CampfireWindow";
        }
    }
}
