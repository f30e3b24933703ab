/*
 * On the server, while watching, checks each physics step whether the attached body's up axis
 * tilts more than MaxTiltAngle degrees from world up. The first time it does, watching stops and
 * CrashAll is called once on the VehicleCrashManager.
 */
using UnityEngine;

public class AttachedBodyCrash : MonoBehaviour, IVehicleCrash
{
    public Transform AttachedBody;
    public float MaxTiltAngle = 80f;

    private VehicleCrashManager _crashManager;
    private bool _watching;

    private void Awake()
    {
        _crashManager = GetComponent<VehicleCrashManager>();
    }

    public void StartWatching()
    {
        _watching = true;
    }

    public void StopWatching()
    {
        _watching = false;
    }

    private void FixedUpdate()
    {
        if (!_watching || AttachedBody == null || _crashManager == null || !uLink.Network.isServer)
        {
            return;
        }

        if (Vector3.Angle(AttachedBody.up, Vector3.up) > MaxTiltAngle)
        {
            // Clearing the flag first means CrashAll fires once until StartWatching is called
            // again.
            _watching = false;
            _crashManager.CrashAll(Vector3.zero);
        }
    }
}
