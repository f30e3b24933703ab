/*
 * Base for interaction windows bound to a vehicle. Setting the target looks up its
 * VehicleClientSimple and calls Invalidate on it. While the window is open, each frame shows the
 * claim string or closes the window once the vehicle reference is gone. The button handlers
 * forward claim and paint requests to the vehicle.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class VehicleWindow<T> : InteractionWindowBase<T> where T : VehicleWindow<T>
{
    public Text ClaimText;

    private VehicleClientSimple _vehicle;

    public override void OnTargetSet(GameObject target)
    {
        _vehicle = target.GetComponent<VehicleClientSimple>();
        if (_vehicle != null)
        {
            _vehicle.Invalidate();
        }
    }

    protected override void OnInteractionEnded()
    {
        _vehicle = null;
    }

    public void Update()
    {
        if (!IsOpen)
        {
            return;
        }

        if (_vehicle == null)
        {
            // The reference is also null when the target had no VehicleClientSimple, so such a
            // window closes on its first open frame.
            Close();
            return;
        }

        if (ClaimText != null)
        {
            ClaimText.text = _vehicle.ClientClaimed ? _vehicle.ClientClaimString : string.Empty;
        }
    }

    public void ToggleClaim()
    {
        if (_vehicle != null)
        {
            _vehicle.TryClaim();
        }
    }

    public void ApplyPaint()
    {
        if (_vehicle != null)
        {
            _vehicle.ApplyPaint();
        }
    }
}
