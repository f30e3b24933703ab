/*
 * On the server, keeps a vehicle's motor, fuel use, mass and storage size in line with its entity
 * stats, and handles the vehicle's death and claiming. A Die or Disassembled stats event drops the
 * inventory and schedules a network destroy after DestroyDelay seconds, releasing any claim first.
 * Claim RPCs go through the ownership manager and answer the sender with the current claim state.
 */
using UnityEngine;

public class VehicleStatManager : SlowUpdater
{
	public float DestroyDelay = 1f;

	public PlayerIdentity Owner { get; set; }

	private EntityStats _stats;
	private Inventory _storage;
	private IVehicleMotor _motor;
	private IVehicleController _controller;
	private Rigidbody _rigidbody;
	private bool _dead;
	private bool _destroying;

	public void Awake()
	{
		_stats = GetComponent<EntityStats>();
		_storage = GetComponent<Inventory>();
		_motor = gameObject.GetComponentByInterface<IVehicleMotor>();
		_controller = gameObject.GetComponentByInterface<IVehicleController>();
		_rigidbody = GetComponent<Rigidbody>();

		if (_stats != null)
		{
			_stats.OnEventPublished += StatsOnEventPublished;
		}
	}

	public override void NetworkStart()
	{
		// Clears both flags at network start, so death events and destroys are handled afresh.
		_dead = false;
		_destroying = false;
	}

	private void StatsOnEventPublished(EntityEventData eventData, EntityEffectSourceData sourceData)
	{
		// _dead makes death handling run at most once, and clients ignore the events entirely.
		if (_dead || !uLink.Network.isServer)
		{
			return;
		}

		if (eventData.EventType == EEntityEventType.Die || eventData.EventType == EEntityEventType.Disassembled)
		{
			_dead = true;
			if (_storage != null)
			{
				_storage.DropAll();
			}
			DoDelayedDestroy();
		}
	}

	public override float SlowUpdate(float tickSizes)
	{
		if (!uLink.Network.isServer || _stats == null)
		{
			return 0;
		}

		if (_motor != null)
		{
			_motor.SetThrottleTorque(GetStat(EEntityFluidEffectType.EnginePower));
			_motor.SetTopSpeed(GetStat(EEntityFluidEffectType.TopSpeed));
			_motor.SetSteerTorque(GetStat(EEntityFluidEffectType.TurnSpeed));
			// Traction is read as a percentage bonus: a stat of 25 gives scale 1.25, and a missing
			// stat gives 1.
			_motor.SetTractionScale(1f + GetStat(EEntityFluidEffectType.Traction) / 100f);
		}

		float fuelConsumption = GetStat(EEntityFluidEffectType.FuelConsumption);
		if (_controller != null && fuelConsumption > 0f)
		{
			// Converts the fuel stat to seconds per fuel: 10000 / 50 passes 200. A zero or missing
			// stat leaves the previous setting.
			_controller.SetSecondsPerFuel(10000f / fuelConsumption);
		}

		float weight = GetStat(EEntityFluidEffectType.Weight);
		if (_rigidbody != null && weight > 0f)
		{
			_rigidbody.mass = weight;
		}

		TryUpdateStorage();
		return 0;
	}

	private float GetStat(EEntityFluidEffectType type)
	{
		IEntityFluidEffect effect = _stats.GetFluidEffect(type);
		// A missing stat reads as 0. The fuel and weight checks treat 0 as leave unchanged, but
		// the motor setters receive it as is.
		return effect != null ? effect.GetValue() : 0f;
	}

	public void TryUpdateStorage()
	{
		if (_stats == null || _storage == null)
		{
			return;
		}

		IEntityFluidEffect capacity = _stats.GetFluidEffect(EEntityFluidEffectType.StorageCapacity);
		if (capacity == null)
		{
			return;
		}

		// Capacity is truncated to an int (12.9 gives 12) and is changed only when it differs.
		int newCapacity = (int)capacity.GetValue();
		if (newCapacity != _storage.Capacity)
		{
			_storage.ChangeCapacity(newCapacity);
		}
	}

	[uLink.RPC]
	public void RPCToggleClaim(uLink.NetworkMessageInfo info)
	{
		PlayerIdentity identity = GameManager.Instance.GetIdentity(info.sender);
		if (identity == null || _destroying)
		{
			return;
		}

		// The owner's request unclaims, a request on an unowned vehicle claims it, and a vehicle
		// owned by someone else is left as it is; each case then reports the state back.
		if (Owner == identity)
		{
			Singleton<VehicleOwnershipManager>.Instance.Unclaim(identity);
		}
		else if (Owner == null)
		{
			Singleton<VehicleOwnershipManager>.Instance.Claim(identity, this);
		}

		RPC("RPCSyncClaimed", info.sender, Owner != null, Singleton<VehicleOwnershipManager>.Instance.GetClaimant(this));
	}

	[uLink.RPC]
	public void RPCRequestClientSync(uLink.NetworkMessageInfo info)
	{
		RPC("RPCSyncClaimed", info.sender, Owner != null, Singleton<VehicleOwnershipManager>.Instance.GetClaimant(this));
	}

	public void DoDelayedDestroy()
	{
		if (_destroying)
		{
			return;
		}

		_destroying = true;
		if (Owner != null)
		{
			Singleton<VehicleOwnershipManager>.Instance.Unclaim(Owner);
		}
		Invoke("DestroyVehicle", DestroyDelay);
	}

	private void DestroyVehicle()
	{
		Singleton<HNetworkManager>.Instance.NetDestroy(networkView);
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		if (_stats != null)
		{
			_stats.OnEventPublished -= StatsOnEventPublished;
		}
	}
}
