/*
 * Character sub-window for releasing the player's vehicle claim. Opening it asks
 * VehicleOwnershipManagerClient to refresh. When a sync arrives, OnSyncReceived sets the label to
 * the unclaim text or the no-claims text, depending on HasClaim.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterOptionsWindow : CharacterSubWindow<CharacterOptionsWindow>
{
    public Text VehicleUnclaimText;

    public override string WindowName
    {
        get
        {
            return "CharacterOptions";
        }
    }

    protected override void Initialise()
    {
        // Subscribes once here, in Initialise, rather than on every open.
        Singleton<VehicleOwnershipManagerClient>.Instance.OnSyncReceived += this.OnSyncReceived;
    }

    protected override void OnOpen()
    {
        base.OnOpen();
        var player = Singleton<GameManager>.Instance.FocusedPlayer;

        if (player == null)
        {
            Debug.LogError("Attempted to open CharacterSlotsWindow but player was null!");
            // With no focused player, the method returns before setting the label and refreshing;
            // Glow has already been lit by base.OnOpen.
            return;
        }

        this.VehicleUnclaimText.text = LocalizationUtilities.TryTranslation("UI/Vehicles/Unclaim");

        this.Invalidate();
    }

    public void UnclaimVehicle()
    {

        // The alert is shown when there is no claim, but Unclaim and the refresh still run either
        // way.
        if (!Singleton<VehicleOwnershipManagerClient>.Instance.HasClaim())
        {
            Singleton<AlertManager>.Instance.GenericTextClient("Alerts/No Current Claims");
        }

        Singleton<VehicleOwnershipManagerClient>.Instance.Unclaim();

        // This only requests a refresh; the label changes later, when OnSyncReceived runs.
        this.Invalidate();
    }

    private void Invalidate()
    {
        Singleton<VehicleOwnershipManagerClient>.Instance.Invalidate();
    }

    private void OnSyncReceived()
    {
        this.VehicleUnclaimText.text =
            Singleton<VehicleOwnershipManagerClient>.Instance.HasClaim() ? LocalizationUtilities.TryTranslation("UI/Vehicles/Unclaim") : LocalizationUtilities.TryTranslation("Alerts/No Current Claims");
    }
}
