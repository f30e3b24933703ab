/*
 * Runs a powered fridge that burns coolant items from slot 0 and drives an external-temperature
 * effect through a distance-falloff effector zone. Clients request power changes through
 * RPCSetPowered. The server checks authority and fuel, then applies the effect and broadcasts its
 * state. On the server, Update counts down the time until the next coolant unit is consumed and
 * powers off once the slot is empty. Think broadcasts when the internal temperature drifts. Every
 * broadcast goes through InvalidateServer as one buffered RPC that UpdateStateClient unpacks for
 * the UI.
 */
using Assets.Scripts.Core;
using uLink;
using UnityEngine;

public class FridgeMachine : BaseMachine<FridgeMachine>, IEffectZoneBuilder, IFuelInventoryMachine
{
    private DistanceFalloffEffectorZone _effectorZone;
    private IEntityFluidEffect _internalTempFluidEffect;
    private float _lastTemperature;
    /// <summary>
    /// This holds the seconds left before the next coolant unit is consumed; a positive value also
    /// counts as fuel in HasFuel.
    /// </summary>
    private float _nextCoolantConsumption;
    private bool _powered;
    private float _temperature;

    public float RefrigerationTemperature;
    public float TemperatureMultiplier = 1f;
    private readonly EntityEffectFluid _externalTemperatureEffect;
    [SerializeField] private float _coolantPerSecond = 0.2f;


    public FridgeMachine()
    {
        // The effect starts at an amount of 0; SetPoweredServer and coolant consumption change it
        // later.
        _externalTemperatureEffect = new EntityEffectFluid(
            EEntityFluidEffectType.ExternalTemperature, 
            EEntityEffectFluidModifierType.Continuous, 
            0, 
            0, 
            descriptionLookAtOnly: false,
            descriptionHideValue: true);
    }

    #region IFuelInventoryMachine Members

    public bool HasFuel
    {
        get
        {
            // Time still remaining on an already consumed unit counts as fuel even when the slot
            // is empty.
            if (_nextCoolantConsumption > 0f)
            {
                return true;
            }
            ItemInstance slot = Storage.GetSlot(0);
            if (slot != null && slot.StackSize > 0)
            {
                return true;
            }
            return false;
        }
    }
    #endregion

    #region IEffectZoneBuilder Members

    public IEntityEffect GetEffect()
    {
        return _externalTemperatureEffect;
    }

    #endregion

    #region IPoweredMachine Members

    public override bool GetPowered()
    {
        return _powered;
    }

    public override VoidEventHandler Invalidated { get; set; }

    public override void SetPoweredClient(bool powered)
    {
        this.RPC("RPCSetPowered", uLink.RPCMode.Server, powered);
    }

    #endregion
    
    #region IBuildInterface Members

    public string WindowTitleKey
    {
        get { return "Machines/Fridge"; }
    }

    public void BuildInterface(GenericFuelMachineWindow window)
    {
        if (uLink.Network.isServer)
        {
            Debug.LogError("This should never be called from the server.");
            return;
        }
        window.Clear();
        // Note that 1 divided by _coolantPerSecond is the seconds per unit, for example 0.2 per
        // second gives a bar range of 0 to 5 seconds.
        window.AddCoolantSlot(0);

        window.AddBar(new MachineBar("Machines/Machine Actions/Temperature", () => _temperature, () => new Vector2(-100, 100))
                          .AddBackgroundColor(new ColorFloatPair(new Color32(0x42, 0x25, 0x25, 0xff), 10))
                          .AddBackgroundColor(new ColorFloatPair(new Color32(0x25, 0x32, 0x42, 0xff), -10))
                          .AddForegroundColor(new ColorFloatPair(new Color32(0x6b, 0x23, 0x1b, 0xff), 10))
                          .AddForegroundColor(new ColorFloatPair(new Color32(0x3d, 0x52, 0x6b, 0xff), -10))
                          );
        // The speed is refreshed from the current slot first, so the bar range matches the coolant
        // actually loaded.
        CalculateCoolantSpeed();
        window.AddBar(new MachineBar("Machines/Machine Actions/Next Coolant",
                                     () => _nextCoolantConsumption,
                                     () => new Vector2(0, 1f/_coolantPerSecond))
                          .AddForegroundColor(new ColorFloatPair(new Color32(0x76, 0x90, 0x1b, 0xff), 0))
                          .AddBackgroundColor(new ColorFloatPair(new Color32(0x65, 0x65, 0x65, 0xff), 0)));
    }

    #endregion

    #region HBehaivour Members

    public override void Awake()
    {
        base.Awake();
        _effectorZone = GetComponent<DistanceFalloffEffectorZone>();
    }

    protected override void NetworkStart()
    {
        if (uLink.Network.isServer)
        {
            // Only the server caches the internal temperature effect, because Think returns before
            // using it on clients.
            _internalTempFluidEffect = Stats.GetFluidEffect(EEntityFluidEffectType.InternalTemperature);
        }
        _powered = false;
        _nextCoolantConsumption = 0;
        base.NetworkStart();
    }

    protected override float Think(float tickSizes)
    {
        if (uLink.Network.isClient) return 0f;

        var retval = 0.01f;
        _temperature = _internalTempFluidEffect.GetValue();
        // The temperature is rebroadcast only when it moves by more than the 0.55 tolerance, which
        // limits network traffic; the return value is raised by 1 in that case.
        if (!Mathfx.Approx(_lastTemperature, _temperature, 0.55f))
        {
            _lastTemperature = _temperature;
            InvalidateServer();
            retval += 1;
        }
        return retval;
    }

    public void Update()
    {
        if (_powered)
        {
            // The timer also runs on clients so the next-coolant bar counts down between server
            // updates.
            _nextCoolantConsumption -= Time.deltaTime;
        }

        if (uLink.Network.isClient || !_powered || _nextCoolantConsumption > 0f)
        {
            return;
        }
        
        ItemInstance slot = Storage.GetSlot(0);
        if (slot != null && slot.StackSize > 0)
        {
            // Slot 0 is expected to hold an ICoolantItem, and the direct cast throws otherwise.
            var coolant = (ICoolantItem)slot.Item;
            _coolantPerSecond = coolant.GetCoolantSpeed();
            _externalTemperatureEffect.SetAmount(coolant.GetCoolantTemperature());
            // Adding to the timer instead of assigning keeps any overshoot; for example, a timer
            // at -0.02 with a speed of 0.2 becomes 4.98.
            _nextCoolantConsumption += 1 / _coolantPerSecond;
            slot.ReduceStackSize(1);
            Storage.Invalidate(false);
        }
        else
        {
            // When no coolant is left, the machine powers itself off, and that call resets the
            // effect amount to 0.
            SetPoweredServer(false);
        }
        InvalidateServer();

    }
    #endregion

    #region Networking

    [uLink.RPC]
    private void RPCSetPowered(bool value, uLink.NetworkMessageInfo info)
    {
        if (!HasAuthority(info.sender))
        {
            Debug.Log("Client trying to do something its not allowed. 18");
            return;
        }
        // Powering off is always allowed, while powering on requires fuel and otherwise notifies
        // only the requesting player.
        if (value && !HasFuel)
        {
            Singleton<AlertManager>.Instance.GenericTextNotificationServer(
                "Alerts/Insufficient Fuel", info.sender);
            return;
        }
        SetPoweredServer(value);
    }

    public override void SetPoweredServer(bool powered)
    {
        _powered = powered;
        // The amount is set to RefrigerationTemperature when powered, and the first coolant
        // consumed in Update then replaces it with that coolant's temperature.
        _externalTemperatureEffect.SetAmount(powered ? RefrigerationTemperature : 0f);
        _externalTemperatureEffect.Apply(Stats, EntityEffectSourceData.StatRelated, EHitboxItem.None, 1f);
        InvalidateServer();
    }

    public override void InvalidateServer()
    {
        _effectorZone.SetPowered(_powered);
        // Earlier buffered state is removed before the new state is sent, so joining clients
        // receive only the newest snapshot.
        RemoveRPCsByName("UpdateStateClient");
        BitStreamPooled stream = Singleton<HNetworkManager>.Instance.BitStreamPool.GetStream();
        // The field order is powered, timer, then temperature, and UpdateStateClient must read
        // them in the same order.
        stream.Stream.WriteBoolean(_powered);
        stream.Stream.WriteSingle(_nextCoolantConsumption);
        stream.Stream.WriteSingle(_temperature);
        
        RPCS("UpdateStateClient", uLink.RPCMode.OthersBuffered, true, stream);
    }

    [uLink.RPC]
    private void UpdateStateClient(uLink.BitStream stream, uLink.NetworkMessageInfo info)
    {
        _powered = stream.ReadBoolean();
        _nextCoolantConsumption = stream.ReadSingle();
        _temperature = stream.ReadSingle();
        
        // The coolant speed is not part of the message, so each client derives it from its own
        // copy of slot 0.
        ItemInstance slot = Storage.GetSlot(0);
        if (slot != null && slot.StackSize > 0)
        {
            var coolant = (ICoolantItem)slot.Item;
            _coolantPerSecond = coolant.GetCoolantSpeed();
        }

        if (uLink.Network.isClient && Invalidated!=null)
        {
            Invalidated();
        }
    }
    #endregion

    private void CalculateCoolantSpeed()
    {
        ItemInstance slot = Storage.GetSlot(0);
        if (slot != null && slot.StackSize > 0)
        {
            var coolant = (ICoolantItem)slot.Item;
            // If the slot is empty, the previous speed is kept.
            _coolantPerSecond = coolant.GetCoolantSpeed();
        }
    }
}
