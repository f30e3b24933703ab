/*
 * Drives a networked four-wheeled vehicle on the server. Each physics step turns the passenger's
 * input into the vehicle controller's Input channel, sends a compact wheel and engine state to
 * other clients, and burns fuel while the engine runs. Power needs an engine and a gearbox (set
 * through SetHasEngine and SetHasGearbox) plus a fuel item in the vehicle's storage, and power and
 * light changes are pushed to clients through InvalidateServer. Damage events from EntityStats
 * wear down the attachment mapped to the hit hitbox, and death schedules Blow, which drops the
 * storage and hands destruction to VehicleStatManager. Collisions push and damage other entities
 * and damage the vehicle itself.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Core;
using UnityEngine;

public class VehicleMotorEdy : VehiclePassenger
{
    private Transform _transform;
    private Rigidbody _rigidBody;

    public float MotorForce;
    public VPWheelCollider WheelColFR;
    public VPWheelCollider WheelColFL;
    public VPWheelCollider WheelColBR;
    public VPWheelCollider WheelColBL;
    public GameObject SleepingBed;
    public Transform WheelMeshFR;
    public Transform WheelMeshFL;
    public Transform WheelMeshBR;
    public Transform WheelMeshBL;
    public Vector3 ExitPositionRaycastPoint = new Vector3(0, 0.6f, 0);
    public float BreakPower;

    public Vector3 CenterOfMass;

    public WheelCache WheelCacheFL = new WheelCache();
    public WheelCache WheelCacheFR = new WheelCache();
    public WheelCache WheelCacheBL = new WheelCache();
    public WheelCache WheelCacheBR = new WheelCache();

    private VPVehicleBase _vehicleController;

    public float WheelRadius = 0.5f;
    public float SuspensionDistnace = 0.6f;

    public float MaxVelocityTorque = 25.0f;

    /// <summary>
    /// Conversion factors between revolutions per minute and radians per second (2π/60 and 60/2π);
    /// WToRpm turns wheel angular velocity into rpm in SendStateUpdate.
    /// </summary>
    public static float RpmToW = 0.10471976f;
    public static float WToRpm = 9.549296f;

    public bool Powered;

    /// <summary>
    /// Seconds of running left before another fuel unit is needed. At -1 nothing is banked, so the
    /// first ConsumeFuel call has to find an item.
    /// </summary>
    public float NextFuelConsumption = -1.0f;
    /// <summary>
    /// Added to NextFuelConsumption per fuel unit; at the full drain rate of 6000 rpm one unit
    /// lasts this many seconds.
    /// </summary>
    public float SecondsPerFuel = 25.0f;

    private IStorable _storage;
    private int _engineRpm;
    private EntityStats _stats;
    private bool _destroying;

    /// <summary>
    /// Time.time of the last collision self-damage, used to space those hits at least two seconds
    /// apart.
    /// </summary>
    public float _lastDamage;

    /// <summary>
    /// Seconds left of a FreezeMovement; FixedUpdate counts it down and makes the rigidbody
    /// non-kinematic again once it reaches zero.
    /// </summary>
    private float _timeTillUnfreeze;

    private bool _sleepMode;

    public int[] PaintSourceSlots;
    public int[] PaintTargetSlots;
    public HitboxToItemSlotMapping[] HitboxSlotMappings;
    private bool _hasEngine;
    private bool _hasGearbox;
    /// <summary>
    /// Built in Awake from HitboxSlotMappings; maps a hit hitbox to the storage slot whose part
    /// takes wear.
    /// </summary>
    private Dictionary<EHitboxItem, int> _hitboxLookup;
    private bool _lightsOn;
    /// <summary>
    /// Previous step's Reload state, so the lights toggle once per press rather than every step
    /// while it is held.
    /// </summary>
    private bool _lastReloadInput;
    private VehicleStatManager _statManager;

    public override void Awake()
    {
        _transform = transform;
        _rigidBody = GetComponent<Rigidbody>();
        _vehicleController = GetComponent<VPVehicleBase>();
        _storage = gameObject.GetComponentByInterface<IStorable>();
        _stats = GetComponent<EntityStats>();

        // Stat events drive destruction, part wear and health RPCs. Storage changes retry
        // ConsumeFuel, so adding fuel can restart the engine.
        _stats.OnEventPublished += StatsOnOnEventPublished;
        _storage.Invalidated += StorageOnInvalidated;

        _statManager = GetComponent<VehicleStatManager>();

        // ToDictionary throws if two mappings share a hitbox, so each hitbox may appear only once
        // in HitboxSlotMappings.
        _hitboxLookup = HitboxSlotMappings.ToDictionary(x => x.Hitbox, x => x.SlotNumber);
        base.Awake();
    }

    public override void OnNetInstantiate()
    {
        base.OnNetInstantiate();

        _sleepMode = false;
        SetSleepMode(true);

        WheelColBL.gameObject.SetActive(false);
        WheelColBR.gameObject.SetActive(false);
        WheelColFL.gameObject.SetActive(false);
        WheelColFR.gameObject.SetActive(false);

        // Resets running state so a newly instantiated vehicle starts unpowered, with no fuel time
        // banked, lights off and not being destroyed.
        Powered = false;
        NextFuelConsumption = -1;
        _engineRpm = 0;
        _destroying = false;
        _lastDamage = 0;
        _timeTillUnfreeze = 0;
        _hasEngine = false;
        _lightsOn = false;
        _lastReloadInput = false;
    }

    private void StorageOnInvalidated(IStorable storable, System.EventArgs eventArgs)
    {
        // Acts only while the vehicle is occupied but unpowered: a storage change such as a fuel
        // item being added may let ConsumeFuel power it again.
        if (!Powered && Passenger != null)
        {
            ConsumeFuel();
        }
    }

    private void StatsOnOnEventPublished(EntityEventData eventData, EntityEffectSourceData sourceData)
    {
        // _destroying stops a second Die event from repeating the effect and scheduling another
        // Blow, which runs two seconds later.
        if (eventData.EventType == EEntityEventType.Die && !_destroying)
        {
            EffectManagerServer.CarImpactServer(_transform.position, Quaternion.identity, 3);
            _destroying = true;
            Invoke("Blow", 2);

            if (Passenger != null)
            {
                var pPassenger = Passenger.GetComponent<NetworkEntityManagerBase>();

                Debug.Log("Added NetworkEventExitVehicle from VehicleMotorEdy");
                // The passenger's exit is scheduled NetEventFutureTickOffset ticks ahead of its
                // current entity time rather than applied at once.
                pPassenger.AddEvent(new NetworkEventExitVehicle
                {
                    ExecutionTime = pPassenger.EntityTime + Singleton<GameManager>.Instance.NetEventFutureTickOffset,
                    Vehicle = _transform.gameObject.GetComponent<uLink.NetworkView>()
                }, true);
            }
        }

        if (eventData.EventType == EEntityEventType.Damaged && !_destroying)
        {
            // Hits with no hitbox, or on a hitbox with no mapped slot, cause no part wear.
            if (sourceData.Hitbox == EHitboxItem.None)
            {
                return;
            }

            int slot;
            if (!_hitboxLookup.TryGetValue(sourceData.Hitbox, out slot))
            {
                return;
            }

            var item = _storage.GetSlot(slot);
            if (item != null)
            {
                if (item.Item is IVehicleAttachmentItem)
                {
                    // Damage arrives as a negative Value, so it is negated. AuxData counts wear
                    // and rises by at least one per hit: a multiplier of 0.5 and 20 damage adds
                    // 10. At AuxData 250 that would pass 254, so the part is removed from its slot
                    // and the storage invalidated instead, keeping AuxData within a byte.
                    var totalDamage = -sourceData.Value;
                    var attachmentItem = (IVehicleAttachmentItem)item.Item;
                    var repeats = Mathf.Max((int)(attachmentItem.GetDamageMultiplier() * totalDamage), 1);
                    if (item.AuxData + repeats > 254)
                    {
                        _storage.Items[slot] = null;
                        _storage.Invalidate();
                    }
                    else
                    {
                        item.AuxData = (byte)(item.AuxData + repeats);
                    }
                }
            }
        }

        if (eventData.EventType == EEntityEventType.Unhealthy)
        {
            // Clearing every buffered RPC leaves only the newest health RPC for clients that join
            // later. InvalidateServer then re-buffers the power and lights state that was cleared
            // along with it.
            RemoveAllRPCs();
            RPC("Unhealthy", uLink.RPCMode.OthersBuffered);
            InvalidateServer();
        }

        if (eventData.EventType == EEntityEventType.Repaired)
        {
            // Counts as healthy only once health exceeds 2000; smaller repairs send nothing.
            bool isHealthy = _stats.GetFluidEffect(EEntityFluidEffectType.Health).GetValue() > 2000.0f;
            if (isHealthy)
            {
                RemoveAllRPCs();
                RPC("Healthy", uLink.RPCMode.OthersBuffered);
                InvalidateServer();
            }
        }
    }

    public void Blow()
    {
        // Runs via Invoke two seconds after death. Storage contents are dropped before the vehicle
        // is handed to VehicleStatManager for destruction.
        _destroying = true;
        _storage.DropAll();
        _statManager.DoDelayedDestroy();
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();

        if (_timeTillUnfreeze > 0.0f)
        {
            _timeTillUnfreeze -= Time.fixedDeltaTime;
            if (_timeTillUnfreeze <= 0.0f)
            {
                _rigidBody.isKinematic = false;
            }
        }

        if (Powered && Passenger != null && _engineRpm > 2000)
        {
            // Fuel drains only while the vehicle is occupied, powered and above 2000 rpm, at a
            // rate of rpm over 6000. At 3000 rpm the timer falls by 0.5 per second, so a 25-second
            // unit lasts 50 seconds.
            NextFuelConsumption -= Time.deltaTime * Mathf.InverseLerp(0, 6000.0f, _engineRpm);
        }

        // Once the banked time runs out, ConsumeFuel looks for another unit or switches power off.
        if (Powered && NextFuelConsumption < 0)
        {
            ConsumeFuel();
        }

        if (!_sleepMode)
        {
            // Holding forward and backward together counts as forward only.
            CurrentInput.Backward = CurrentInput.Backward && (!CurrentInput.Forward);

            // Steering is -1 for left only, 1 for right only, and 0 for neither or both; it is
            // written to input index 0 scaled to ±10000.
            var strafe = CurrentInput.StrafeLeft && !CurrentInput.StrafeRight
                            ? -1
                            : (!CurrentInput.StrafeLeft && CurrentInput.StrafeRight)
                                ? 1
                                : 0;

            int[] motorInput = _vehicleController.data.Get(Channel.Input);
            int[] wheelData = _vehicleController.data.Get(Channel.Vehicle);
            float actualinput = (wheelData[0] / 1000.0f);

            motorInput[0] = (int)(strafe * 10000f);

            motorInput[3] = CurrentInput.Sprint ? 10000 : 0;
            motorInput[2] = 0;
            // When the vehicle channel's first value over 1000 is above 0.5 while backward is
            // held, or below -0.5 while forward is held, index 2 is set to 10000.
            if (actualinput > 0.5f && CurrentInput.Backward)
            {
                motorInput[2] = 10000;
                motorInput[1] = 0;
            }
            else if (actualinput < -0.5f && CurrentInput.Forward)
            {
                motorInput[2] = 10000;
                motorInput[1] = 0;
            }

            // Index 1 gets 10000 only when index 2 stayed 0 and forward or backward is held, so
            // this line decides index 1 whatever the branches above set.
            motorInput[1] = (motorInput[2] == 0 && (CurrentInput.Forward || CurrentInput.Backward)) ? 10000 : 0;
            // Index 6 becomes 2 for backward and 4 for forward, and keeps its previous value when
            // neither is held.
            motorInput[6] = CurrentInput.Backward ? 2 : (CurrentInput.Forward ? 4 : motorInput[6]);
            // Index 8 is 1 while Reload is held; otherwise it is 0 when occupied and powered, and
            // -1 when not.
            motorInput[8] = CurrentInput.Reload ? 1 : (Passenger != null && Powered ? 0 : -1);
            // The lights toggle on the rising edge of Reload, and the new state is broadcast.
            if (CurrentInput.Reload && !_lastReloadInput)
            {
                _lightsOn = !_lightsOn;
                InvalidateServer();
            }

            _lastReloadInput = CurrentInput.Reload;

            SendStateUpdate();
        }
    }

    private void ConsumeFuel()
    {
        // Without both an engine and a gearbox the vehicle is unpowered, whatever fuel it has.
        if (!_hasEngine || !_hasGearbox)
        {
            Powered = false;
            InvalidateServer();
            return;
        }

        // Time still banked from earlier fuel is used first, so the vehicle powers up without
        // looking for an item.
        if (!Powered && NextFuelConsumption > 0)
        {
            Powered = true;
            InvalidateServer();
            return;
        }

        Powered = true;

        // Finding the item with id 147 adds SecondsPerFuel to the timer, so any overshoot below
        // zero carries over, then invalidates storage.
        var fuelGenerator = _storage.FindItem(147, 1);
        if (fuelGenerator != null && fuelGenerator.StackSize > 0)
        {
            NextFuelConsumption += SecondsPerFuel;
            Powered = true;
            InvalidateServer();
            _storage.Invalidate();
        }
        else if (Powered)
        {
            this.Powered = false;
            InvalidateServer();
        }
    }

    public override bool EnterVehicle(CharacterMotorSimple passenger)
    {
        var result = base.EnterVehicle(passenger);

        if (!result)
        {
            return false;
        }

        // Entering wakes the vehicle and tries to power it straight away.
        SetSleepMode(false);
        ConsumeFuel();

        return true;
    }

    public override void ExitVehicle(CharacterMotorSimple passenger, Vector3 velocity, Vector3 exitPosition)
    {
        base.ExitVehicle(passenger, velocity, exitPosition);

        CurrentInput.Sprint = true;
        Powered = false;
        SetSleepMode(true);
    }

    public void SetSleepMode(bool mode)
    {
        // A call with the current mode does nothing.
        if (mode == _sleepMode)
        {
            return;
        }

        mode = false;

        SleepingBed.SetActive(mode);
        _sleepMode = mode;

        if (!mode)
        {
            // The controller's input channel is reset to no steering and no throttle, index 3 at
            // 10000, index 6 at 1 and index 8 at -1.
            int[] motorInput = _vehicleController.data.Get(Channel.Input);
            motorInput[0] = 0;
            motorInput[3] = 10000;
            motorInput[1] = 0;
            motorInput[6] = 1;
            motorInput[8] = -1;
        }
    }

    void SendStateUpdate()
    {
        int[] wheelState = _vehicleController.data.Get(Channel.Vehicle);

        // Caches engine rpm from the vehicle channel, so FixedUpdate's fuel drain uses the value
        // read in the previous step.
        _engineRpm = wheelState[1];

        float wheelSlip = Mathf.Max(_vehicleController.wheelState[0].combinedTireSlip, _vehicleController.wheelState[1].combinedTireSlip);

        // Vehicle channel index 5 over 1000 above 0.1 sets the handbraking flag. The higher
        // combined tire slip of wheelState 0 and 1 above 2.0 sets the slipping flag.
        int isHandBraking = wheelState[5] / 1000.0f > 0.1f ? 1 : 0;
        int slipping = wheelSlip > 2.0f ? 1 : 0;

        int input = CurrentInput.StrafeLeft && !CurrentInput.StrafeRight
                        ? 0
                        : (!CurrentInput.StrafeLeft && CurrentInput.StrafeRight)
                            ? 2
                            : 1;

        // The first byte packs steering (0 left, 1 none, 2 right) in the low bits, with 0x10 for
        // handbraking and 0x20 for slipping. For example, right steer while slipping gives 2 +
        // 0x20 = 34. Updates are sent unreliably each step, so a lost one is simply followed by
        // the next.
        UnreliableRPC("S",
            uLink.RPCMode.Others,
            (byte)(input + (isHandBraking * 0x10) + (slipping * 0x20)),
            QuantizeRPM(this.WheelColBL.angularVelocity * WToRpm, 200),
            QuantizeRPM(this.WheelColFL.angularVelocity * WToRpm, 200),
            QuantizeRPM((_engineRpm / 1000.0f), 6500));
    }

    /// <summary>
    /// Clamps rpm to ±maxRpm, maps it linearly onto 0..250 and adds 1 for negative input. With
    /// maxRpm 200, an rpm of 100 gives 187.5, truncated to 187; 200 gives 250; and -200 gives 0 + 1
    /// = 1.
    /// </summary>
    private byte QuantizeRPM(float rpm, float maxRpm = 200)
    {
        return (byte)(((Mathf.Clamp(rpm, -maxRpm, maxRpm) + maxRpm) / (maxRpm * 2.0f)) * 250 + (rpm < 0.0f ? 1 : 0));
    }

    public void OnCollisionEnter(Collision collisionInfo)
    {
        // Both lookups search from the hit collider upward, so a hit on any child collider counts
        // for the whole entity.
        var dynamic = collisionInfo.collider.transform.GetComponentByInterfaceInAncestors<IVelocityProvider>();
        var stats = collisionInfo.collider.transform.GetComponentInAncestors<EntityStats>();

        var rv = collisionInfo.relativeVelocity;
        var sqrMagnitude = rv.sqrMagnitude;

        if (dynamic != null)
        {
            if (stats != null)
            {
                // Entities alive for under 20 seconds are neither pushed nor damaged. The vehicle
                // also takes no self-damage and shows no impact effect from that collision.
                var hasSpawnProtection = stats.GetFluidEffect(EEntityFluidEffectType.TimeAlive);
                if (hasSpawnProtection != null && hasSpawnProtection.GetValue() < 20.0f)
                {
                    return;
                }
            }

            // The other body is pushed opposite the relative velocity at twice its magnitude.
            dynamic.ApplyForce(-rv * 2.0f);
        }

        // Above 10 of relative speed (100 squared), the other entity takes damage from the speed
        // over 5. At 12 that is 7, applied as -63 with -35 reported as the source value.
        if (sqrMagnitude > 100.0f && stats != null)
        {
            var totalDamage = rv.magnitude - 5.0f;
            var fluidEffect = stats.GetFluidEffect(EEntityFluidEffectType.Damage);
            if (fluidEffect != null)
            {
                stats.GetFluidEffect(EEntityFluidEffectType.Damage)
                     .AddValue(-totalDamage * 9.0f,
                               new EntityEffectSourceData
                               {
                                   EntitySource = gameObject,
                                   HasLocation = true, Location = collisionInfo.contacts[0].point,
                                   Normal = collisionInfo.contacts[0].normal, Value = -totalDamage * 5.0f,
                                   Velocity = -rv * 100.0f,
                                   SourceDescriptionKey = "EntityStats/Sources/a Vehicle Impact"
                               });
            }
        }

        // Past about 14.1 of relative speed (200 squared), the vehicle itself loses 100, at most
        // once every two seconds.
        if (sqrMagnitude > 200.0f && Time.time - _lastDamage > 2.0f)
        {
            _stats.GetFluidEffect(EEntityFluidEffectType.Damage).AddValue(-100.0f);
            _lastDamage = Time.time;
        }

        if (sqrMagnitude > 30.0f)
        {
            // Impact effect strength grows with squared speed and reaches 1 at 300.
            EffectManagerServer.CarImpactServer(collisionInfo.contacts[0].point, Quaternion.identity, Mathf.InverseLerp(0, 300, sqrMagnitude));
        }
    }

    public void InvalidateServer()
    {
        // Removing the previous buffered copy keeps a single UpdateStateClient in the buffer,
        // carrying the latest power and lights state.
        RemoveRPCsByName("UpdateStateClient");
        RPC("UpdateStateClient", uLink.RPCMode.OthersBuffered, Powered, _lightsOn);
    }

    /// <summary>
    /// Makes the rigidbody kinematic for forTime seconds; FixedUpdate unfreezes it.
    /// </summary>
    public bool FreezeMovement(float forTime)
    {
        _timeTillUnfreeze = forTime;
        _rigidBody.isKinematic = true;
        return true;
    }

    [RPC]
    public void ApplyPaint()
    {
        // Each source slot pairs with the target slot at the same index, so PaintTargetSlots needs
        // at least as many entries as PaintSourceSlots. Any item already in the target is
        // discarded before the source item moves in.
        for (int i = 0; i < PaintSourceSlots.Length; i++)
        {
            //Move the paint sourcecan to the target if there is a paintsource
            if (_storage.Items[PaintSourceSlots[i]] != null)
            {
                //Clear out any cans that may be on the target
                _storage.Items[PaintTargetSlots[i]] = null;
                _storage.MoveItem(_storage, PaintTargetSlots[i], PaintSourceSlots[i]);
            }
        }
    }

    /// <summary>
    /// Losing the engine, like losing the gearbox in SetHasGearbox, cuts power at once. Regaining
    /// it powers nothing until ConsumeFuel runs again.
    /// </summary>
    public void SetHasEngine(bool p)
    {
        _hasEngine = p;
        if (!p)
        {
            Powered = false;
        }
    }

    public void SetHasGearbox(bool p)
    {
        _hasGearbox = p;
        if (!p)
        {
            Powered = false;
        }
    }
}

public class WheelCache
{
    public Vector3 BasePosition;
    public Vector3 LastPosition;
    public bool LastGrounded;
    public float LastRotation;
}
