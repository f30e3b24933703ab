/*
 * Server-side controller for a drivable vehicle: it turns the driver seat's input into motor
 * commands each physics tick, burns fuel from the vehicle's storage while powered, and broadcasts
 * powered and light state to other peers as a buffered RPC while streaming engine and wheel state
 * unbuffered. Damage events on mapped hitboxes wear down the attachment in the matching storage
 * slot and destroy it once worn out, spilling container contents. Awake wires components and seat
 * events, OnNetInstantiate resets per-instance state, and entering or leaving the driver seat
 * wakes or sleeps the vehicle. Collisions push other bodies, damage other entities and trigger
 * impact effects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Core;
using UnityEngine;

public class VehicleControllerBase : HurtMonoBehavior, IVehicleController {
    /// <summary>
    /// Driver seat; its CurrentInput drives the motor and its enter and exit events are hooked in
    /// Awake, so it must be assigned before Awake runs.
    /// </summary>
    public VehiclePassenger ThisSeat;
    VehiclePassenger[] _passengers;
    
    public Collider[] BottomOutBumpers;
    /// <summary>
    /// Material of the first bumper, captured in Awake; it is assigned to every bumper when a
    /// driver enters and replaced with null on exit and on instantiate.
    /// </summary>
    PhysicMaterial _bottomOutMaterial;
    /// <summary>
    /// Built from BottomOutBumpers so HandleCollision can test contact colliders quickly.
    /// </summary>
    HashSet<Collider> _bottomOutColliders;

    /// <summary>
    /// Read pairwise with PaintTargetSlots in ApplyPaint, so the target array must be at least as
    /// long.
    /// </summary>
    public int[] PaintSourceSlots;
    public int[] PaintTargetSlots;

    /// <summary>
    /// Turned into _hitboxLookup in Awake; ToDictionary throws if two mappings share a hitbox.
    /// </summary>
    public HitboxToItemSlotMapping[] HitboxSlotMappings;

    [NonSerialized]
    public bool Powered;
    [NonSerialized]
    public bool SleepMode;
    /// <summary>
    /// Seconds of fuel budget added to NextFuelConsumption for each fuel item found.
    /// </summary>
    [NonSerialized] public float SecondsPerFuel = 25f;
    /// <summary>
    /// Fuel countdown; -1 makes the next powered tick call ConsumeFuel. It only drains above 2000
    /// rpm, scaled by rpm/6000: at 3000 rpm it drains 0.5 per second, so 25 seconds of budget lasts
    /// 50 seconds.
    /// </summary>
    [NonSerialized] public float NextFuelConsumption = -1;

    protected Rigidbody _rigidbody;

    /// <summary>
    /// Seconds spent above 3 m/s (squared speed above 9); collision damage needs at least one
    /// second.
    /// </summary>
    float _timeSinceStationary;

    protected IVehicleMotor _motor;
    protected IStorable _storage;

    /// <summary>
    /// Set in SendStateUpdate as EngineRPMPercent times 5000 and read by the next tick's fuel
    /// drain.
    /// </summary>
    int _engineRpm;

    /// <summary>
    /// Cap on the push given to other bodies while the vehicle is empty or unpowered.
    /// </summary>
    static float MaxCollisionImpulse = 15;

    /// <summary>
    /// Multiplying rpm by 2π/60 gives radians per second, so 60 rpm becomes about 6.283.
    /// </summary>
    public static float RpmToW = 2f*Mathf.PI / 60f; // radians per sec
    public static float WToRpm = 1 / RpmToW;

    /// <summary>
    /// Static scratch list shared by every vehicle, cleared before each container spill.
    /// </summary>
    static List<ItemInstance> _dropList = new List<ItemInstance>(100);

    protected EntityStats _stats;
    private bool _destroying;
    private float _lastDamage;
    /// <summary>
    /// When this countdown reaches zero in FixedUpdate the rigidbody stops being kinematic.
    /// </summary>
    private float _timeTillUnfreeze;
    private bool _hasEngine;
    private bool _hasGearbox;

    private Dictionary<EHitboxItem, int> _hitboxLookup;

    bool IVehicleController.IsSleeping() {
        return SleepMode;
    }

    void IVehicleController.EnsureEmpty() {
        for (var i = 0; i < _passengers.Length; i++) {
            _passengers[i].EnsureEmpty();
        }
    }

    /// <summary>
    /// Losing the engine forces the vehicle off and rebroadcasts state; gaining one does not power
    /// it, that only happens in ConsumeFuel.
    /// </summary>
    void IVehicleController.SetHasEngine(bool p) {
        _hasEngine = p;
        if (!p) {
            Powered = false;
            InvalidateServer();
        }
    }

    void IVehicleController.SetHasGearbox(bool p) {
        _hasGearbox = p;
        if (!p) {
            Powered = false;
            InvalidateServer();
        }
    }

    void IVehicleController.SetSecondsPerFuel(float value) {
        SecondsPerFuel = value;
    }

    protected virtual void Awake() {
        _rigidbody = GetComponent<Rigidbody>();
        _motor = GetComponent<IVehicleMotor>();
        _storage = GetComponent<IStorable>();
        _stats = GetComponent<EntityStats>();
        if (_stats != null) {
            _stats.OnEventPublished += StatsOnEventPublished;
        }
        if (_storage != null) {
            _storage.Invalidated += StorageOnInvalidated;
        }
        // Maps each hitbox to the storage slot holding the part it covers.
        _hitboxLookup = HitboxSlotMappings.ToDictionary(x => x.Hitbox, x => x.SlotNumber);

        _passengers = GetComponentsInChildren<VehiclePassenger>();

        _bottomOutColliders = new HashSet<Collider>(BottomOutBumpers);
        if (BottomOutBumpers.Length > 0) {
            _bottomOutMaterial = BottomOutBumpers[0].sharedMaterial;
        }

        // The field is static, so every Awake replaces the one instance all vehicles use for
        // passenger explosion damage.
        _dmgEffect = new EntityEffectFluid(EEntityFluidEffectType.Damage, EEntityEffectFluidModifierType.AddValueWithMods, 0, 0, false, true, true, float.MinValue, float.MaxValue);
        ThisSeat.OnEnter += EnterVehicle;
        ThisSeat.PostOnExit += ExitVehicle;
    }

    /// <summary>
    /// Sleeping first sets handbrake and zero throttle on the motor; bumpers lose their material
    /// until a driver enters.
    /// </summary>
    public virtual void OnNetInstantiate() {
        SetSleepMode(true);
        Powered = false;
        NextFuelConsumption = -1;
        _engineRpm = 0;
        _destroying = false;
        _lastDamage = 0;
        _timeTillUnfreeze = 0;
        _hasEngine = false;
        _lightsOn = false;
        _lastReloadInput = false;
        _timeSinceStationary = 0;
        for (int i = 0; i < BottomOutBumpers.Length; i++) {
            BottomOutBumpers[i].sharedMaterial = null;
        }
    }

    /// <summary>
    /// Retries fuel whenever storage changes while a driver sits in an unpowered vehicle, so adding
    /// fuel starts it.
    /// </summary>
    void StorageOnInvalidated(IStorable storable, EventArgs eventArgs) {
        if (!Powered && ThisSeat.Passenger != null) {
            ConsumeFuel();
        }
    }

    void StatsOnEventPublished(EntityEventData eventData, EntityEffectSourceData sourceData) {
        if (eventData.EventType == EEntityEventType.Damaged && !_destroying && sourceData.Hitbox != EHitboxItem.None) {
            int slotId;
            if (!_hitboxLookup.TryGetValue(sourceData.Hitbox, out slotId)) {
                return;
            }

            ItemInstance item = _storage.GetSlot(slotId);
            
            IVehicleAttachmentItem partItem = item != null && item.Item is IVehicleAttachmentItem ? (IVehicleAttachmentItem)item.Item : null;

            bool isAttachment = partItem != null;
            if (isAttachment) {
                IEntityFluidEffect effect = _stats.GetFluidEffect(EEntityFluidEffectType.Health);
                effect?.SetValue(effect.GetValue() - sourceData.Value);
            }

            float damageAmount = -sourceData.Value;
            
            if (isAttachment) {
                var partDmgMult = partItem.GetDamageMultiplier();
                // At least one point of wear per hit: a multiplier of 0.5 and damage 30 give 15,
                // while 0.01 and 30 give 0.3, truncated to 0 and raised to 1.
                int attachDmg = Mathf.Max((int)(partDmgMult * damageAmount), 1);

                // AuxData is a byte wear counter, and checking before adding stops it from
                // wrapping past 255; wear 250 plus 5 reaches 255, above 254, so the part is
                // destroyed.
                if (item.AuxData + attachDmg > 254) {
                    if (item.Item is VehicleAttachmentSimpleItem) { // it's a container, drop the contents
                        var cont = (VehicleAttachmentSimpleItem)item.Item;
                        EntityEffectFluid capEff = cont.GetFluidEffect(EEntityFluidEffectType.StorageCapacity);
                        if (capEff != null) { // spill the items
                            var capacity = (int)capEff.GetValue();
                            _dropList.Clear();
                            // The container's slots are taken from the end of storage: with
                            // Capacity 20 and capacity 4, slots 19, 18, 17 and 16 are emptied.
                            for (var i = _storage.Capacity - 1; i > _storage.Capacity - 1 - capacity; i--) {
                                ItemInstance removedItem = _storage.GetSlot(i);
                                if (removedItem != null) {
                                    _dropList.Add(removedItem);
                                    _storage.Items[i] = null;
                                }
                            }
                            if (_dropList.Count > 0) {
                                IStorable dropCache = _storage.CreateDropCache();
                                // The drop cache is sized to exactly the number of spilled items.
                                dropCache.Capacity = _dropList.Count;
                                for (var i = 0; i < _dropList.Count; i++) {
                                    dropCache.GiveItemServer(_dropList[i], 0, int.MaxValue, false);
                                }
                            }
                        }
                    }
                    // destroy the item
                    _storage.Items[slotId] = null;
                    _storage.Invalidate(false);

                    EffectManagerServer.ExplodeServer(sourceData.Location, transform.up);
                } else {
                    item.AuxData += (byte)attachDmg;
                }
            }
        }
        if (eventData.EventType == EEntityEventType.Unhealthy) {
            // Clearing all buffered RPCs also removes the buffered UpdateStateClient, so
            // InvalidateServer re-buffers the current power and light state afterwards.
            RemoveAllRPCs();
            RPC("Unhealthy", uLink.RPCMode.OthersBuffered);
            InvalidateServer();
        }
        if (eventData.EventType == EEntityEventType.Repaired) {
            // The vehicle counts as healthy again only above a quarter of max health: with max
            // 400, health 120 passes and 100 does not.
            var fixedUp = _stats.GetFluidEffect(EEntityFluidEffectType.Health).GetValue() > _stats.GetFluidEffect(EEntityFluidEffectType.Health).GetMaxValue() / 4f;

            if (fixedUp) {
                RemoveAllRPCs();
                RPC("Healthy", uLink.RPCMode.OthersBuffered);
                InvalidateServer();
            }
        }
        if (eventData.EventType == EEntityEventType.Explode) {
            // damage all passengers when the vehicle explodes
            for (var i = 0; i < _passengers.Length; i++) {
                GameObject passenger = _passengers[i].Passenger;
                if (passenger != null) {
                    var passengerStats = RefTrackedBehavior<EntityStats>.GetByTransform(passenger.transform);
                    if (passengerStats != null) {
                        _dmgEffect.OverrideSourceData(sourceData);
                        _dmgEffect.SetAmount(sourceData.Value);
                        _dmgEffect.Apply(passengerStats, EHitboxItem.None, 1);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs the unfreeze timer, fuel drain and light toggle every tick, but feeds the motor and
    /// sends state only while awake.
    /// </summary>
    protected virtual void FixedUpdate() {
        if(_rigidbody.velocity.sqrMagnitude > 9) {
            _timeSinceStationary += Time.fixedDeltaTime;
        }
        else {
            _timeSinceStationary = 0;
        }

        if (_timeTillUnfreeze > 0) {
            _timeTillUnfreeze -= Time.fixedDeltaTime;
            if (_timeTillUnfreeze <= 0) {
                _rigidbody.isKinematic = false;
            }
        }
        if (Powered && _engineRpm > 2000) {
            NextFuelConsumption -= Time.fixedDeltaTime * Mathf.InverseLerp(0, 6000, _engineRpm);
        }
        if (Powered && NextFuelConsumption < 0) {
            ConsumeFuel();
        }

        // Only the tick where Reload becomes pressed toggles the lights.
        if (!_lastReloadInput && ThisSeat.CurrentInput.Reload) {
            _lightsOn = !_lightsOn;
            InvalidateServer();
        }

        if (!SleepMode) {
            // Forward wins when both directions are held.
            ThisSeat.CurrentInput.Backward = ThisSeat.CurrentInput.Backward && !ThisSeat.CurrentInput.Forward;

            _lastReloadInput = ThisSeat.CurrentInput.Reload;

            // Left alone gives -1, right alone gives 1, and both or neither give 0.
            var steerAngle = ThisSeat.CurrentInput.StrafeLeft && !ThisSeat.CurrentInput.StrafeRight ? -1 :
                !ThisSeat.CurrentInput.StrafeLeft && ThisSeat.CurrentInput.StrafeRight ? 1 : 0;

            VehicleInputControl inputControl = _motor.GetInputControl();
            inputControl.SteerAngle = steerAngle;
            inputControl.Handbrake = ThisSeat.CurrentInput.Sprint;
            inputControl.Brake = false;
            _motor.SetPowered(Powered);
            inputControl.Throttle = ThisSeat.CurrentInput.Forward ? 1 :
                ThisSeat.CurrentInput.Backward ? -1 : 0;
            inputControl.Mono = ThisSeat.CurrentInput.Secondary;

            SendStateUpdate(); // many things need to know vehicle engine state
        }
    }

    public virtual bool IsKittedOut() {
        return _hasEngine && _hasGearbox;
    }

    /// <summary>
    /// When the vehicle lacks parts it turns off. When it is off with countdown time left it turns
    /// back on without taking fuel. Otherwise finding fuel adds SecondsPerFuel to the countdown, so
    /// -0.1 becomes 24.9, and finding none turns it off with the handbrake set.
    /// </summary>
    void ConsumeFuel() {
        if (!_hasEngine || !_hasGearbox || !IsKittedOut()) {
            Powered = false;
            InvalidateServer();
            return;
        }
        if (!Powered && NextFuelConsumption > 0) { // indicates turned off from consumption, do not refuel
            Powered = true;
            InvalidateServer();
            return;
        }
        Powered = true;
        ItemInstance fuel = _storage.FindItem(147, 1);
        if (fuel != null && fuel.StackSize > 0) {
            NextFuelConsumption += SecondsPerFuel;
            Powered = true;
            InvalidateServer();
            _storage.Invalidate(false);
        }
        else if (Powered) {
            Powered = false;
            _motor.GetInputControl().Handbrake = true;
            InvalidateServer();
        }
    }

    
    /// <summary>
    /// Wakes the vehicle, tries to power it, and restores the bumper material.
    /// </summary>
    public void EnterVehicle() {
        SetSleepMode(false);
        ConsumeFuel();
        for (var i = 0; i < BottomOutBumpers.Length; i++) {
            BottomOutBumpers[i].sharedMaterial = _bottomOutMaterial;
        }
        InvalidateServer();
    }

    /// <summary>
    /// Any seat change turns the engine off, but the vehicle sleeps and bumpers lose their material
    /// only once every seat is empty.
    /// </summary>
    public virtual void ExitVehicle() {
        _motor.GetInputControl().Handbrake = true;
        Powered = false;
        if (IsEmpty()) {
            SetSleepMode(true);
            for (var i = 0; i < BottomOutBumpers.Length; i++) {
                BottomOutBumpers[i].sharedMaterial = null;
            }
        }
        InvalidateServer();
    }

    /// <summary>
    /// Waking leaves inputs unchanged; FixedUpdate sets them from the seat on the next tick.
    /// </summary>
    public void SetSleepMode(bool sleeping) {
        SleepMode = sleeping;
        if (sleeping) {
            VehicleInputControl inputControl = _motor.GetInputControl();
            inputControl.SteerAngle = 0;
            inputControl.Handbrake = true;
            inputControl.Brake = false;
            _motor.SetPowered(false);
            inputControl.Throttle = 0;
        }
    }

    public VehiclePassenger[] GetPassengers() {
        return _passengers;
    }

    /// <summary>
    /// Sends one flags byte and three quantized rpm bytes to others, unbuffered. Screech is set
    /// when lateral slip, plus longitudinal slip while the handbrake is on, exceeds 4.
    /// </summary>
    void SendStateUpdate() {
        VehicleOutputData outputData = _motor.GetOutputData();

        BitStreamPooled bs = Singleton<HNetworkManager>.Instance.BitStreamPool.GetFrameLease();

        _engineRpm = (int)(outputData.EngineRPMPercent * 5000);

        float dist = Mathf.Abs(_motor.GetLateralSlip());
        if (_motor.GetInputControl().Handbrake) {
            dist += Mathf.Abs(_motor.GetLongnitudinalSlip());
        }

        int engineState =
            outputData.EngineLoad > 0 ? 1 : outputData.EngineLoad < 0 ? 2 : 0;
        int screechState = dist > 4 ? 1 : 0;
        int sprintInt = ThisSeat.CurrentInput.Sprint ? 1 : 0;
        int strafe = ThisSeat.CurrentInput.StrafeLeft && !ThisSeat.CurrentInput.StrafeRight ? 0 :
            !ThisSeat.CurrentInput.StrafeLeft && ThisSeat.CurrentInput.StrafeRight ? 2 : 1;
        // For example, strafing right (2) with positive engine load (4) while sprinting (16) and
        // not screeching gives 22.
        bs.Stream.WriteByte((byte)(strafe + engineState * 4 + sprintInt * 16 + screechState * 32)); // two bits for strafe, two for engine, one for whether sprinting, one for whether screeching
        bs.Stream.WriteByte(QuantizeRPM(_motor.GetRearRPM(), 200));
        bs.Stream.WriteByte(QuantizeRPM(_motor.GetFrontRPM(), 200));
        bs.Stream.WriteByte(QuantizeRPM(_engineRpm, 5000));
        RPCS("S", uLink.RPCMode.Others, false, bs);
    }

    /// <summary>
    /// Maps the clamped range [-max, max] onto 0 to 250 and adds 1 for negative input. With max
    /// 200: rpm 100 gives 300/400*250 = 187.5, truncated to 187; rpm 0 gives 125; rpm -200 gives 1.
    /// </summary>
    private byte QuantizeRPM(float rpm, float maxRpm = 200) {
        return (byte)((((Mathf.Clamp(rpm, -maxRpm, maxRpm) + maxRpm) / (maxRpm * 2) * 250) + (rpm < 0 ? 1 : 0)));
    }
    
    bool _lightsOn;
    bool _lastReloadInput;
    private static EntityEffectFluid _dmgEffect;

    /// <summary>
    /// Removing the previous buffered call first keeps only the latest power and light state for
    /// peers that connect later.
    /// </summary>
    public void InvalidateServer() {
        RemoveRPCsByName("UpdateStateClient");
        RPC("UpdateStateClient", uLink.RPCMode.OthersBuffered, Powered, _lightsOn);
    }
    
    /// <summary>
    /// For each index with an occupied source slot, the target slot is emptied and MoveItem is
    /// called with both slots.
    /// </summary>
    [RPC]
    public void ApplyPaint() {
        for (var i = 0; i < PaintSourceSlots.Length; i++) {
            if (_storage.Items[PaintSourceSlots[i]] != null) {
                _storage.Items[PaintTargetSlots[i]] = null;
                _storage.MoveItem(_storage, PaintTargetSlots[i], PaintSourceSlots[i], true);
            }
        }
    }

    public bool HasDriver() {
        return ThisSeat.Passenger != null;
    }

    public GameObject GetDriver() {
        return ThisSeat.Passenger;
    }

    /// <summary>
    /// Returns true when no seat is occupied, including when there are no seats.
    /// </summary>
    public bool IsEmpty() {
        for (int i = 0; i < _passengers.Length; i++) {
            if (_passengers[i].Passenger != null) {
                return false;
            }
        }
        return true;
    }

    void OnCollisionEnter(Collision collision) {
        HandleCollision(collision);
    }

    void HandleCollision(Collision collision) {
        if (collision.contacts == null || collision.contacts.Length <= 0) {
            return;
        }
        var collideRb = collision.transform.GetComponentByInterfaceInAncestors<IVelocityProvider>();
        var collideStats = collision.transform.GetComponentInAncestors<EntityStats>();

        
        if (collideRb != null) {
            // Pushes the other body with twice the negated relative velocity, flattened: relative
            // velocity (10,3,0) gives (-20,0,0), squared 400, which exceeds 225 and becomes
            // (-15,0,0) when the vehicle is empty or off.
            var bump = collision.relativeVelocity * -2;
            bump.y = 0; // ignore up/down, to prevent getting stuck from flat things
            if (IsEmpty() || !Powered) {
                if (bump.sqrMagnitude > MaxCollisionImpulse * MaxCollisionImpulse) {
                    bump = bump.normalized * MaxCollisionImpulse;
                }
            }
            collideRb.ApplyForce(bump);
        }
        if (_timeSinceStationary < 1f || !Powered) {
            // not inflicting or taking damage
            return;
        }
        // Damage needs a relative speed above 10 and an entity at least 20 units into TimeAlive.
        if (collision.relativeVelocity.sqrMagnitude > 100f && collideStats != null) {
            IEntityFluidEffect gettingHit = collideStats.GetFluidEffect(EEntityFluidEffectType.TimeAlive);
            if (gettingHit != null && gettingHit.GetValue() < 20) {
                // protection period
                return;
            }

            // Impact is speed minus 5: speed 12 gives 7, so the damage effect gets -63 and the
            // source records -35.
            var impact = (collision.relativeVelocity.magnitude - 5f);
            IEntityFluidEffect effect = collideStats.GetFluidEffect(EEntityFluidEffectType.Damage);
            if (effect != null) {
                // Hitting a crash body that holds this seat's previous passenger deals nothing.
                var crashController = collideStats.GetComponent<VehicleControllerCrash>();
                if (crashController != null) {
                    GameObject passenger = crashController.ThisSeat.Passenger;
                    if (passenger != null) {
                        if (passenger == ThisSeat.LastPassenger) {
                            // this player probably just exited, lets avoid conflicts
                            return;
                        }
                    }
                }

                effect.AddValue(
                    -impact * 9f,
                    new EntityEffectSourceData {
                        EntitySource = ThisSeat.Passenger != null ? ThisSeat.Passenger : gameObject,
                        HasLocation = true,
                        Location = collision.contacts[0].point,
                        Normal = collision.contacts[0].normal,
                        Value = -impact * 5f,
                        Velocity = collision.relativeVelocity * -100f,
                        SourceDescriptionKey = "EntityStats/Sources/a Vehicle Impact"
                    }, false, false);
            }
        }
        // A fast hit more than two seconds after the last damage that touches a bottom-out bumper
        // ends handling with no impact effect.
        if (collision.relativeVelocity.sqrMagnitude > 200.0f && Time.time - _lastDamage > 2) {
            for (var i = 0; i < collision.contacts.Length; i++) {
                if (_bottomOutColliders.Contains(collision.contacts[i].thisCollider)) {
                    return;
                }
            }
        }

        if (collision.relativeVelocity.sqrMagnitude > 30.0f) {
            // Effect strength rises with squared speed, so 150 gives 0.5 and 300 or more gives 1.
            EffectManagerServer.CarImpactServer(
                collision.contacts[0].point,
                Quaternion.identity,
                Mathf.InverseLerp(0, 300, collision.relativeVelocity.sqrMagnitude)
            );
        }
    }
}
