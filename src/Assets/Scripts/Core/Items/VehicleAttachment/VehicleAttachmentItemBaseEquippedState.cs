using UnityEngine;

/// <summary>
/// Vehicle counterpart of ItemBaseEquippedState; it does not derive from it, so the three timers
/// are declared again here.
/// </summary>
public class VehicleAttachmentItemBaseEquippedState
{/// <summary>
    /// The entity manager
    /// </summary>
    public NetworkEntityManagerBase EntityManager;
    /// <summary>
    /// the vehicle
    /// </summary>
    [System.Obsolete("use motor instead")]
    public IVehicleController Controller;
    /// <summary>
    /// the vehicle motor
    /// </summary>
    public IVehicleMotor Motor;
    /// <summary>
    /// the vehicle attachment manager
    /// </summary>
    public VehicleAttachmentManager AttachmentManager;
    /// <summary>
    /// Stats of the vehicle
    /// </summary>
    public EntityStats Stats;

    /// <summary>
    /// Vehicle Client behaviour
    /// </summary>
    public VehicleClientSimple ClientSimple;
    /// <summary>
    /// Time until item is ready to use
    /// </summary>
    public float TimeTillReady;
    /// <summary>
    /// Time until item is equipped from prolonged action
    /// </summary>
    public float TimeTillGet;
    /// <summary>
    /// Time until item is drawn
    /// </summary>
    public float TimeTillDrawn;
}
