/*
 * The client-side view of a raid drill. The server pushes the full state through the
 * RaidDrillUpdateStateClient RPC. That RPC stores the values, forwards power and jam changes to
 * the IClientMachineComponent children collected in Awake, and raises Invalidated. Every frame,
 * Update broadcasts temperature and RPM to those components. While powered, Update also counts the
 * fuel and coolant timers down locally between server updates. Power, target RPM and unjam
 * requests go to the server as RPCs. Power and RPM requests are refused locally with an alert
 * while jammed.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Core;
using UnityEngine;

public class RaidDrillMachineClient : HurtMonoBehavior
{
	/// <summary>
	/// Raised at the end of every server state update, after all fields have been refreshed.
	/// </summary>
	public VoidEventHandler Invalidated { get; set; }

	public void Awake()
	{
		this._components = new List<IClientMachineComponent>(base.gameObject.GetComponentsByInterfaceInChildren<IClientMachineComponent>());
		this.Storage = base.gameObject.GetComponentByInterface<IStorable>();
	}

	[uLink.RPC]
	private void RaidDrillUpdateStateClient(bool powered, bool jammed, float nextFuelConsumption, float fuelperSecond, float currentTemp, float rpm, float targetRpm, float nextCoolant, float coolantPerSec, float damageEfficiency, ERaidDrillJamChance currentJamChance)
	{
		this._powered = powered;
		// Power is pushed to the components before SetJammed. Within one update, each component
		// sees the power change first and then any Broken or Fixed message.
		this.SetComponentsPowered(this._powered);
		this.NextFuelConsumption = nextFuelConsumption;
		this.FuelPerSecond = fuelperSecond;
		this.Temperature = currentTemp;
		this.NextCoolantConsumption = nextCoolant;
		this.CoolantPerSecond = coolantPerSec;
		this.DamageEfficiency = damageEfficiency;
		this.JamChance = currentJamChance;
		this.RPM = rpm;
		this.TargetRpm = targetRpm;
		this.SetJammed(jammed);
		if (this.Invalidated != null)
		{
			this.Invalidated();
		}
	}

	private void SetJammed(bool jammed)
	{
		if (jammed == this.Jammed)
		{
			return;
		}
		this.Jammed = jammed;
		// Components are messaged only when the jam state actually changes: Broken when jammed,
		// Fixed when cleared.
		this.SendMessageToComponents(this.Jammed ? EMachineMessage.Broken : EMachineMessage.Fixed, null);
	}

	private void SendMessageToComponents(EMachineMessage message, object param = null)
	{
		for (int i = 0; i < this._components.Count; i++)
		{
			this._components[i].SendMachineMessage(message, param);
		}
	}

	private void SetComponentsPowered(bool powered)
	{
		for (int i = 0; i < this._components.Count; i++)
		{
			this._components[i].SetPowered(powered);
		}
	}

	public bool GetPowered()
	{
		return this._powered;
	}

	public void SetPoweredClient(bool powered)
	{
		if (this.Jammed)
		{
			Singleton<AlertManager>.Instance.GenericTextClient("Machines/Machine Actions/Jammed");
			return;
		}
		// Local power is not changed here. It changes only when the server's next state RPC
		// arrives.
		this.RPC("RaidDrillTogglePower", uLink.RPCMode.Server, new object[]
		{
			powered
		});
	}

	public void Initialize()
	{
	}

	public string WindowTitleKey
	{
		get
		{
			return "Machines/Raid Drill";
		}
	}

	public bool HasCoolant()
	{
		// Coolant counts as available while the consumption timer is still running, or when
		// storage slot 1 holds a stack larger than zero.
		if (this.NextCoolantConsumption > 0f)
		{
			return true;
		}
		ItemInstance slot = this.Storage.GetSlot(1);
		return slot != null && slot.StackSize > 0;
	}

	public void Update()
	{
		float deltaTime = Time.deltaTime;
		// Both values are sent as boxed floats, which passes the float check in listeners such as
		// the pitch component. With its default MessageType of Speed, that component's pitch
		// follows RPM.
		this.SendMessageToComponents(EMachineMessage.Temperature, this.Temperature);
		this.SendMessageToComponents(EMachineMessage.Speed, this.RPM);
		if (this._powered)
		{
			this.NextFuelConsumption -= deltaTime;
			// Clamped so that the countdown rests at zero between server updates instead of going
			// negative.
			this.NextFuelConsumption = Mathf.Max(0f, this.NextFuelConsumption);
			if (this.HasCoolant())
			{
				this.NextCoolantConsumption -= deltaTime;
				this.NextCoolantConsumption = Mathf.Max(0f, this.NextCoolantConsumption);
			}
		}
	}

	public void SetTargetRPM(float val)
	{
		if (this.Jammed)
		{
			Singleton<AlertManager>.Instance.GenericTextClient("Machines/Machine Actions/Jammed");
			return;
		}
		// The target is updated locally right away for display. The next server state update
		// overwrites it with the server's value.
		this.TargetRpm = val;
		this.RPC("SetTargetRPM", uLink.NetworkPlayer.server, new object[]
		{
			val
		});
	}

	public void AttemptUnjam()
	{
		// Sent whether or not the drill is jammed. The server decides the outcome, and it comes
		// back through the state RPC.
		this.RPC("AttemptUnjam", uLink.NetworkPlayer.server, new object[0]);
	}

	public RaidDrillConfiguration Configuration;

	private List<IClientMachineComponent> _components;

	private IStorable Storage;

	private bool _powered;

	[NonSerialized]
	public float Temperature;

	[NonSerialized]
	public float NextFuelConsumption;

	[NonSerialized]
	public float FuelPerSecond;

	[NonSerialized]
	public float RPM;

	[NonSerialized]
	public float TargetRpm;

	[NonSerialized]
	public float NextCoolantConsumption;

	[NonSerialized]
	public float CoolantPerSecond;

	[NonSerialized]
	public float DamageEfficiency;

	[NonSerialized]
	public ERaidDrillJamChance JamChance;

	[NonSerialized]
	public bool Jammed;
}
