/*
 * Moves riders off a vehicle into separately spawned CrashVehicle objects when they crash or bail.
 * Awake hooks each seat's enter and exit events. Entering resets crash state and restarts the
 * crash watchers, starts the immunity window if the vehicle was empty, and maps passenger to seat.
 * Leaving removes the mapping and, once the controller reports empty, stops the watchers. DoCrash
 * queues a network exit from this vehicle and an enter into the new one, carrying the vehicle's
 * velocity. A full crash calls the motor's Crash.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class VehicleCrashManager : HurtMonoBehavior
{
    /// <summary>
    /// Local offset where crash vehicles spawn; IsSafeSpawn raycasts toward a point 0.73 above it.
    /// </summary>
    public Vector3 CrashVehicleSpawnPoint = new Vector3(0, .518f, -.205f);

    public IVehicleMotor _motor;
    public IVehicleController _controller;

    public float CrashImmunityTimer = 1.5f;
    /// <summary>
    /// Starts at float.MaxValue, so before anyone enters, Time.time minus it is hugely negative and
    /// IsImmune returns true.
    /// </summary>
    private float _entryTime = float.MaxValue;

    private VehiclePassenger[] _passengers;
    /// <summary>
    /// Maps each seated passenger object to its seat. _crashStatusLookup marks, per seat, whether
    /// its rider has already crashed or bailed, and is reset on entry.
    /// </summary>
    private Dictionary<GameObject, VehiclePassenger> _seatLookup;
    // lookups from passenger -> corresponding VehiclePassenger each vehicle might have different amounts of passengers
    private Dictionary<VehiclePassenger, bool> _crashStatusLookup = new Dictionary<VehiclePassenger, bool>();
    // status lookup of if each vehicle passenger has crashed from the vehicle
    private VehicleMotorBase _motorBase;

    /// <summary>
    /// Set by FinalizeFullCrash and cleared when someone enters; while it is set, CrashAll does
    /// nothing.
    /// </summary>
    private bool _fullCrash;
    private List<IVehicleCrash> _crashComponents;

    private AttachedBodyCrash _attachedBody;
    private bool _isEmpty = true;

    void Awake()
    {
        _motor = GetComponent<IVehicleMotor>();
        _motorBase = GetComponent<VehicleMotorBase>();
        _controller = GetComponent<IVehicleController>();

        _passengers = GetComponentsInChildren<VehiclePassenger>();
        _crashComponents = new List<IVehicleCrash>(GetComponents<IVehicleCrash>());

        for (int i = 0; i < _passengers.Length; i++)
        {
            VehiclePassenger thisPassenger = _passengers[i];
            // thisPassenger is a per-iteration copy, so each lambda reports its own seat.
            thisPassenger.PostOnEnter += () => { OnVehicleEnter(thisPassenger); };
            thisPassenger.PostOnExit += () => { OnVehicleExit(thisPassenger); };
            _crashStatusLookup.Add(thisPassenger, false);
        }

        _seatLookup = new Dictionary<GameObject, VehiclePassenger>(_passengers.Length);
        _attachedBody = GetComponent<AttachedBodyCrash>();
    }

    void OnVehicleEnter(VehiclePassenger seat)
    {
        StopCrash();

        // Immunity counts from the first rider entering an empty vehicle; later riders do not
        // restart it.
        if (_isEmpty)
        {
            _entryTime = Time.time;
        }
        _isEmpty = false;

        // Dictionary.Add throws if this passenger object is already mapped to a seat.
        _seatLookup.Add(seat.Passenger, seat);
        _crashStatusLookup[seat] = false;
    }

    void OnVehicleExit(VehiclePassenger seat)
    {
        // Removed by LastPassenger, the object that held the seat.
        _seatLookup.Remove(seat.LastPassenger);
        if (_controller.IsEmpty())
        {
            for (int i = 0; i < _crashComponents.Count; i++)
            {
                _crashComponents[i].StopWatching();
            }
            _isEmpty = true;
        }
    }
    #region Single Crash
    /// <summary>
    /// Called on every entry: clears the full-crash flag, ends the motor's crash state and restarts
    /// every crash watcher.
    /// </summary>
    private void StopCrash()
    {
        _fullCrash = false;
        _motorBase.StopCrash();
        for (int i = 0; i < _crashComponents.Count; i++)
        {
            _crashComponents[i].StartWatching();
        }
    }

    [ContextMenu("force crash all")]
    public void CrashAll()
    {
        if (_fullCrash || IsImmune())
        {
            return;
        }

        // If any occupied seat fails the spawn check, the other seats still crash, but
        // FinalizeFullCrash is skipped.
        bool successfulCrash = true;
        for (int i = 0; i < _passengers.Length; i++)
        {
            VehiclePassenger p = _passengers[i];

            if (p.Passenger != null)
            {
                if (!IsSafeSpawn())
                {
                    Debug.LogWarning("trying to spawn crash vehicle in illegal position, denying");
                    successfulCrash = false;
                }
                else
                {
                    // no additional force
                    DoCrash(p.Passenger, Vector3.zero);
                }
            }
        }

        if (successfulCrash)
        {
            FinalizeFullCrash();
        }
    }

    [ContextMenu("test single crash")]
    public void TestSingleCrash()
    {
        var aBody = this.GetComponent<AttachedBodyCrash>();
        if (aBody != null)
        {
            aBody.StopWatching();
        }
        
        var passType = this.GetComponent<VehiclePassenger>();
        if (passType != null)
        {
            SingleCrash(passType.Passenger, false);
        }
    }
    // force vehicle crashes for everyone who is seated
    public void CrashAll(Vector3 additionalVelocity)
    {
        // Unlike the parameterless overload, this one skips the spawn check and always finalizes
        // the full crash.
        if (_fullCrash || IsImmune())
        {
            return;
        }

        for (int i = 0; i < _passengers.Length; i++)
        {
            VehiclePassenger p = _passengers[i];

            if (p.Passenger != null)
            {
                DoCrash(p.Passenger, additionalVelocity);
            }
        }

        FinalizeFullCrash();
    }

    void DoCrash(GameObject passenger, Vector3 additionalVelocity)
    {
        // Velocity is read before the spawn. Exit and enter events share the same future tick, and
        // the passenger must be in _seatLookup or the indexer throws.
        Vector3 velocity = _motor.GetVelocity();
        GameObject objectInstance = SpawnCrashVehicle();

        var netBehave = RefTrackedBehavior<NetworkEntityManagerBase>.GetByTransform(passenger.transform);

        // send event to exit vehicle
        _seatLookup[passenger].BeginExit();
        netBehave.AddEvent(new NetworkEventExitVehicle()
        {
            ExecutionTime = netBehave.EntityTime + Singleton<GameManager>.Instance.NetEventFutureTickOffset,
            Vehicle = networkView,
            Velocity = velocity + additionalVelocity,
            ExitPosition = objectInstance.transform.position
        }, true, -1);

        // set new state for host
        objectInstance.GetComponent<VehiclePassenger>().SetPassenger(passenger);
        objectInstance.GetComponent<Rigidbody>().velocity = velocity + additionalVelocity;

        // send event to enter host (happens immediately)
        netBehave.AddEvent(new NetworkEventEnterVehicle()
        {
            ExecutionTime = netBehave.EntityTime + Singleton<GameManager>.Instance.NetEventFutureTickOffset,
            Vehicle = objectInstance.uLinkNetworkView()
        }, true, 25);
    }

    

    /// <summary>
    /// Makes the passenger 'jump out' of the vehicle into a crash vehicle
    /// </summary>
    /// <param name="passenger"></param>
    public void SingleCrash(GameObject passenger, bool bypassImmunity = false)
    {
        SingleCrash(passenger, Vector3.zero, bypassImmunity);
    }

    public void SingleCrash(GameObject passenger, Vector3 relativeVelocity, bool bypassImmunity = false)
    {
        // Returns silently for a null or unseated passenger. Unless bypassImmunity is set, it also
        // returns for an immune vehicle, a seat that already crashed, or a blocked spawn point.
        if (passenger == null)
        {
            return;
        }

        VehiclePassenger vehiclePassenger;
        if (!_seatLookup.TryGetValue(passenger, out vehiclePassenger))
        {
            return;
        }

        if (!bypassImmunity)
        {
            if (IsImmune() || _crashStatusLookup[_seatLookup[passenger]])
            {
                return;
            }
        }
        if (!bypassImmunity && !IsSafeSpawn())
        {
            Debug.LogWarning("trying to spawn crash vehicle in illegal position, denying");
            return;
        }

        // Marked before DoCrash, so repeat calls for this seat are ignored until the rider enters
        // again.
        _crashStatusLookup[_seatLookup[passenger]] = true;

        DoCrash(passenger, relativeVelocity);
    }

    public void BailCrash(GameObject passenger)
    {
        // A bail skips the immunity and spawn checks and spawns at the passenger's own pose; the
        // passenger must be in _seatLookup or the indexer throws.
        if (_crashStatusLookup[_seatLookup[passenger]])
        {
            return;
        }
        _crashStatusLookup[_seatLookup[passenger]] = true;

        // the crash vehicle does not have the current velocity, so store it here
        Vector3 velocity = _motor.GetVelocity();

        var netBehave = RefTrackedBehavior<NetworkEntityManagerBase>.GetByTransform(passenger.transform);

        GameObject objectInstance = Singleton<HNetworkManager>.Instance.NetInstantiate(uLink.NetworkPlayer.server, "CrashVehicle", passenger.transform.position, passenger.transform.rotation, GameManager.GetSceneTime());
        var passengerComponent = objectInstance.GetComponent<VehiclePassenger>();
        passengerComponent.SetPassenger(passenger);

        var rb = objectInstance.GetComponent<Rigidbody>();
        rb.velocity = velocity;

        // send event to enter host, we won't send an exit event - since our SetPassenger() call above
        // will do that work when calling SetPassenger()
        netBehave.AddEvent(new NetworkEventEnterVehicle()
        {
            ExecutionTime = netBehave.EntityTime + Singleton<GameManager>.Instance.NetEventFutureTickOffset,
            Vehicle = objectInstance.uLinkNetworkView()
        }, true, 25);

        // A bail becomes a full crash only when it leaves the vehicle empty.
        if (_controller.IsEmpty())
        {
            FinalizeFullCrash();
        }
    }

    private void FinalizeFullCrash()
    {
        _fullCrash = true;
        _motorBase.Crash();
    }

    public bool IsImmune()
    {
        // Example: with a 1.5 s timer and entry at 10, the vehicle is immune up to and including
        // 11.5.
        return CrashImmunityTimer >= Time.time - _entryTime;
    }

    private bool IsSafeSpawn()
    {
        if (_attachedBody != null)
        {
            // skip this check if we are attached
            return true;
        }

        // The ray runs from one unit above the origin along the vehicle's up axis to the raised
        // spawn point. With the default offset, that is local (0,1,0) to (0,1.248,-0.205). Any hit
        // on the mask counts as blocked.
        Vector3 offsetPosition = transform.position + transform.rotation * CrashVehicleSpawnPoint + transform.rotation * Vector3.up * 0.73f;
        Vector3 origin = transform.position + transform.rotation * Vector3.up;
        LayerMask mask = LayerMaskManager.TerrainConstructionsMachines;
        RaycastHit hit = new RaycastHit();
        bool unsafeSpawn = Physics.Raycast(origin, offsetPosition - origin, out hit, (offsetPosition - origin).magnitude, mask, QueryTriggerInteraction.Ignore);

        return !unsafeSpawn;
    }

    private GameObject SpawnCrashVehicle()
    {
        // When attached, the crash vehicle takes the attached body's pose instead of the spawn
        // offset.
        Vector3 spawnPosition = _attachedBody != null ? _attachedBody.AttachedBody.position : 
                                                        transform.TransformPoint(CrashVehicleSpawnPoint);
        Quaternion spawnOrientation = _attachedBody != null ? _attachedBody.AttachedBody.rotation :
                                                              transform.rotation;

        return Singleton<HNetworkManager>.Instance.NetInstantiate(uLink.NetworkPlayer.server, "CrashVehicle", spawnPosition, spawnOrientation, GameManager.GetSceneTime());
    }
    #endregion Single Crash
}
