/*
 * Runs a fuel-burning campfire whose heat is exposed as an external-temperature effect for an
 * effector zone. A client's on/off request goes by RPC to the server, which checks permission and
 * fuel, then calls SetPoweredServer to update the heat and push state. While the fire is lit, the
 * server's Update takes one fuel item from slot 0 each time the burn timer runs out, and puts the
 * fire out when none is left. Think watches the internal temperature. Every state change goes
 * through InvalidateServer, which sends a buffered UpdateStateClient RPC; on clients that RPC
 * drives audio, smoke, light and buttons, and on other instances it raises Invalidated.
 */
using System.Linq.Expressions;
using Assets.Scripts.Core;
using UnityEngine;
using uLink;

public class CampfireMachine : BaseMachine<CampfireMachine>, IEffectZoneBuilder, IFuelInventoryMachine
{
    public UnityEngine.Light CampfireLight;
    public OnOffButton OffButton;
    public OnOffButton OnButton;
    public UnityEngine.ParticleSystem SmokeParticleSystem;
    public float Temperature;

    /// <summary>
    /// Continuous external-temperature effect handed out by GetEffect. Its amount is the current
    /// fuel's burn temperature while lit and 0 while out.
    /// </summary>
    private readonly EntityEffectFluid _temperatureEffect;
    private float _currentFuelTemp;
    private DistanceFalloffEffectorZone _effectorZone;
    private IEntityFluidEffect _internalTempFluidEffect;
    private float _lastTemperature;
    private bool _powered;

    public float FireEmissionCount = 20.0f;
    public float FuelPerSecond = 0.2f;
    public UnityEngine.AudioSource FireAudio;
    /// <summary>
    /// Seconds left on the fuel item being burned. It counts down on every peer while lit, and the
    /// server consumes the next item once it drops below zero.
    /// </summary>
    public float NextFuelConsumption;
    public float MinLightTemperature;
    public float MinAutoLightTemperature = 220.0f;
    public float TemperatureMultiplier = 1.0f;
    public bool Extinguishable = true;
    public bool SensitiveToWater = true;
    public bool SensitiveToWind = true;
    public string WindowTitle = "Campfire";

    public CampfireMachine()
    {
        _temperatureEffect = new EntityEffectFluid(
            EEntityFluidEffectType.ExternalTemperature,
            EEntityEffectFluidModifierType.Continuous,
            0.0f,
            0.0f,
            false,
            true,
            true,
            float.MinValue,
            float.MaxValue);
    }

    public bool HasFuel
    {
        get
        {
            // Remaining burn time counts as fuel even when slot 0 is empty.
            if (NextFuelConsumption > 0.0f)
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

    public override VoidEventHandler Invalidated { get; set; }

    public IEntityEffect GetEffect()
    {
        return _temperatureEffect;
    }

    public override void Awake()
    {
        base.Awake();
        _effectorZone = GetComponent<DistanceFalloffEffectorZone>();
    }

    protected override void NetworkStart()
    {
        _powered = false;
        NextFuelConsumption = 0.0f;
        _lastTemperature = 0.0f;
        _currentFuelTemp = 0.0f;

        if (uLink.Network.isClient)
        {
            SmokeParticleSystem.Stop();

            if (CampfireLight)
            {
                CampfireLight.enabled = false;
            }

            if (OnButton && OffButton)
            {
                OnButton.SetPowered(GetPowered());
                OffButton.SetPowered(GetPowered());
            }

            SmokeParticleSystem.EnableEmission(!uLink.Network.isServer);
        }
        else
        {
            // Only non-client instances read the internal temperature, and Think and
            // SetPoweredServer rely on this lookup.
            _internalTempFluidEffect =
                Stats.GetFluidEffect(EEntityFluidEffectType.InternalTemperature);
        }

        base.NetworkStart();
    }

    protected override float Think(float tickSizes)
    {
        if (uLink.Network.isClient)
        {
            return 0.0f;
        }

        float thinkTime = 0.01f;

        Temperature = _internalTempFluidEffect.GetValue();

        // If the temperature has changed enough, then mark an update
        if (!Mathf.Approximately(_lastTemperature, Temperature))
        {
            _lastTemperature = Temperature;
            InvalidateServer();
            thinkTime += 0.1f;
        }

        return thinkTime;
    }

    public void Update()
    {
        // Fuel can be consumed
        if (_powered)
        {
            // This runs on clients too, so their copy of the burn timer keeps counting between
            // server updates.
            NextFuelConsumption -= Time.deltaTime;
        }

        if (uLink.Network.isClient)
        {
            return;
        }

        // Do fuel calc/use
        if (_powered && NextFuelConsumption < 0.0f)
        {
            ItemInstance item = Storage.GetSlot(0);
            if (item != null && item.StackSize > 0)
            {
                // Fuel consumed happens in seconds
                var fuelItem = (IFuelItem) item.Item;
                FuelPerSecond = fuelItem.GetBurnSpeed();

                _currentFuelTemp = fuelItem.GetBurnTemperature() * TemperatureMultiplier;
                _temperatureEffect.SetAmount(_currentFuelTemp);

                // Adding rather than assigning carries any overshoot into the next item. For
                // example, a burn speed of 0.2 per second gives 5 seconds per item.
                NextFuelConsumption += 1.0f/FuelPerSecond;

                item.ReduceStackSize(1);
                Storage.Invalidate(false);
            }
            else
            {
                // Slot 0 is empty, so the fire goes out.
                _powered = false;
            }
            InvalidateServer();
        }
    }

    public override bool GetPowered()
    {
        return _powered;
    }

    public override void SetPoweredClient(bool powered)
    {
        // A non-extinguishable fire drops off-requests here, before any RPC is sent.
        if (!Extinguishable && !powered) // they can only turn it on, not off
            return;

        RPC("RPCSetPowered", uLink.RPCMode.Server, powered);
    }

    public string WindowTitleKey
    {
        get { return WindowTitle; }
    }


    public void BuildInterface(GenericFuelMachineWindow window)
    {
        // Base is sufficient
    }

    [uLink.RPC]
    private void RPCSetPowered(bool value, uLink.NetworkMessageInfo info)
    {
        if (!HasAuthority(info.sender))
        {
            Debug.Log("Client trying to do something its not allowed. 18");
            return;
        }

        // Lighting without fuel is refused with an alert to the sender, while turning off needs no
        // fuel.
        if (value && !HasFuel)
        {
            // Tell the player to get fuel
            Singleton<AlertManager>.Instance.GenericTextNotificationServer("Alerts/Insufficient Fuel", info.sender);
            return;
        }

        SetPoweredServer(value);
    }

	public override void SetPoweredServer(bool powered)
	{
		_powered = powered;

	    // Every toggle resets the internal temperature to 0. When no burn time remains, the next
	    // server Update consumes an item and sets _currentFuelTemp, which stays 0 until the first
	    // item burns.
	    _internalTempFluidEffect.SetValue(0.0f, EntityEffectSourceData.None);
	    _temperatureEffect.SetAmount(powered ? _currentFuelTemp : 0.0f);

	    InvalidateServer();
	}

    public override void InvalidateServer()
    {
        _effectorZone.SetPowered(_powered);

        // Removing the earlier buffered update first keeps only the newest state in the buffer for
        // players who join later.
        RemoveRPCsByName("UpdateStateClient");

        BitStreamPooled streamPooled = Singleton<HNetworkManager>.Instance.BitStreamPool.GetStream();
        // The write order (powered, timer, temperature) must match the reads in UpdateStateClient.
        streamPooled.Stream.WriteBoolean(_powered);
        streamPooled.Stream.WriteSingle(NextFuelConsumption);
        streamPooled.Stream.WriteSingle(Temperature);
        RPCS("UpdateStateClient", uLink.RPCMode.OthersBuffered, true, streamPooled);
    }

    [uLink.RPC]
    private void UpdateStateClient(uLink.BitStream stream, uLink.NetworkMessageInfo info)
    {
        _powered = stream.ReadBoolean();
        NextFuelConsumption = stream.ReadSingle();
        Temperature = stream.ReadSingle();

        // Burn speed is refreshed from whatever fuel now sits in slot 0.
        ItemInstance item = Storage.GetSlot(0);
        if (item != null && item.StackSize > 0)
        {
            // Fuel consumed happens in seconds
            var fuelItem = (IFuelItem) item.Item;
            FuelPerSecond = fuelItem.GetBurnSpeed();
        }

        if (uLink.Network.isClient)
        {
            if (_powered)
            {
                if (!FireAudio.isPlaying)
                {
                    FireAudio.Play();
                }

                SmokeParticleSystem.SetEmissionRate(FireEmissionCount);
                SmokeParticleSystem.Play();

                if (CampfireLight)
                {
                    CampfireLight.enabled = true;
                }
            }
            else
            {
                FireAudio.Stop();

                SmokeParticleSystem.SetEmissionRate(0);

                if (CampfireLight)
                {
                    CampfireLight.enabled = false;
                }
            }

            if (OnButton && OffButton)
            {
                OnButton.SetPowered(_powered);

                // While lit, OffButton shows whether fuel remains; otherwise it is off.
                if (GetPowered())
                {
                    OffButton.SetPowered(HasFuel);
                }
                else
                {
                    OffButton.SetPowered(false);
                }
            }
        }
        else
        {
            // Non-client instances raise Invalidated instead of updating visuals.
            if (Invalidated != null)
            {
                Invalidated();
            }
        }
    }
}
