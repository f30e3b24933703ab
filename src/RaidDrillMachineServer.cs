/*
 * Server simulation of a raid drill, advanced on each slow tick. While powered, the drill burns
 * fuel from storage slot 0 and coolant from slot 1. Its RPM eases towards the target the player
 * set. Its temperature follows RPM, with a higher target when there is no coolant. Heat drives a
 * random chance to jam. While it spins at or above the minimum RPM, it periodically raycasts from
 * its drill point and damages the structure attachment it hits. After every tick and every
 * accepted player RPC, the whole state is resent as one buffered RPC that replaces the previous
 * one. Despawn stops the simulation and drops the drill's three parts.
 */
using Assets.Scripts.Core;
using UnityEngine;

public class RaidDrillMachineServer : SlowUpdater
{
	public RaidDrillConfiguration Configuration;

	private EntityStats _stats;
	private IStorable _storage;
	private IUsable _usable;

	private bool _powered;
	private bool _jammed;
	private float _nextFuelConsumption;
	private float _fuelPerSecond = 1f;
	private float _temperature;
	private float _rpm;
	private float _targetRpm;
	private float _nextCoolantConsumption;
	private float _coolantPerSecond = 1f;
	private float _damageEfficiency;
	private ERaidDrillJamChance _jamChance;
	private float _timeTillImpact;
	private float _lastJamTime;
	private bool _despawned;

	public void Awake()
	{
		_stats = GetComponent<EntityStats>();
		_storage = gameObject.GetComponentByInterface<IStorable>();
		_usable = gameObject.GetComponentByInterface<IUsable>();
	}

	public override void NetworkStart()
	{
		_powered = false;
		_jammed = false;
		_nextFuelConsumption = 0f;
		_nextCoolantConsumption = 0f;
		_temperature = 0f;
		_rpm = 0f;
		_targetRpm = Configuration.RPMRange.x;
		_damageEfficiency = 0f;
		_jamChance = ERaidDrillJamChance.Low;
		_timeTillImpact = Configuration.TimePerImpact;
		// Starting at the current time means no jam can happen within MinimumJamGap of network
		// start.
		_lastJamTime = Time.time;
		_despawned = false;
		if (uLink.Network.isServer)
		{
			InvalidateServer();
		}
	}

	/// <summary>
	/// tickSizes serves as the elapsed time step for every rate below.
	/// </summary>
	public override float SlowUpdate(float tickSizes)
	{
		if (!uLink.Network.isServer || _despawned)
		{
			return 0;
		}

		if (_powered)
		{
			// Counts down the seconds that the last burned fuel unit still covers. At zero another
			// unit is burned, and if none is left the power is cut.
			_nextFuelConsumption -= tickSizes;
			if (_nextFuelConsumption <= 0f && !ConsumeFuel())
			{
				_powered = false;
			}
		}

		// Coolant is checked only while powered, and the no-coolant heat multiplier below also
		// applies only while powered.
		bool hasCoolant = _powered && ConsumeCoolant(tickSizes);

		float rpmTarget = _powered && !_jammed ? _targetRpm : 0f;
		// Spinning up uses RPMChaseSpeed.x and spinning down uses .y. The lerp factor is clamped
		// to 1, so RPM never overshoots. For example, chase 2 with tick 0.25 moves RPM halfway to
		// the target.
		float chase = rpmTarget > _rpm ? Configuration.RPMChaseSpeed.x : Configuration.RPMChaseSpeed.y;
		_rpm = Mathf.Lerp(_rpm, rpmTarget, Mathf.Clamp01(chase * tickSizes));
		// RPM as a fraction of the maximum in RPMRange.y, or 0 if the maximum is not positive.
		// This fraction feeds both the heat curve and the damage curve.
		float rpmPercent = Configuration.RPMRange.y > 0f ? _rpm / Configuration.RPMRange.y : 0f;

		IEntityFluidEffect rpmStat = _stats != null ? _stats.GetFluidEffect(EEntityFluidEffectType.RPM) : null;
		if (rpmStat != null)
		{
			rpmStat.SetValue(_rpm);
		}

		float targetTemperature = Configuration.RPMHeatCurve.Evaluate(rpmPercent) * Configuration.RPMHeatMultiplier;
		if (_powered && !hasCoolant)
		{
			targetTemperature *= Configuration.NoCoolantHeatMultiplier;
		}
		// A jammed drill uses separate heat-up and cool-down speeds; otherwise one base speed
		// applies. MoveTowards shifts the temperature by at most speed times tick, for example 5 *
		// 0.5 = 2.5.
		float heatChase = _jammed
			? (targetTemperature > _temperature ? Configuration.JammedHeatChaseSpeed.x : Configuration.JammedHeatChaseSpeed.y)
			: Configuration.BaseHeatChaseSpeed;
		_temperature = Mathf.MoveTowards(_temperature, targetTemperature, heatChase * tickSizes);

		// Dividing by the same multiplier means heatPercent settles at the heat curve's value for
		// the current RPM fraction.
		float heatPercent = Configuration.RPMHeatMultiplier > 0f ? _temperature / Configuration.RPMHeatMultiplier : 0f;
		float jamChance = Configuration.JamChance.Evaluate(heatPercent);
		// For example, a jamChance of 0.5 is reported to clients as Medium.
		_jamChance = jamChance < 0.33f ? ERaidDrillJamChance.Low : jamChance < 0.66f ? ERaidDrillJamChance.Medium : ERaidDrillJamChance.High;

		// A jam requires power, a curve value at or above JamChanceMinimum, and at least
		// MinimumJamGap seconds since the last jam. The roll threshold is scaled by tick length:
		// chance 0.4, multiplier 0.5 and tick 0.5 give a threshold of 0.1.
		if (_powered && !_jammed && jamChance >= Configuration.JamChanceMinimum &&
			Time.time - _lastJamTime > Configuration.MinimumJamGap &&
			Random.value < jamChance * Configuration.JamChanceMultiplier * tickSizes)
		{
			_jammed = true;
			_lastJamTime = Time.time;
		}

		// This value is only sent to clients; DamageTarget recomputes the real damage.
		_damageEfficiency = _powered && !_jammed ? Configuration.DamageOutput.Evaluate(rpmPercent) : 0f;
		// No impact happens below the bottom of RPMRange, and the timer keeps its remaining time
		// while RPM is low. Each tick causes at most one impact.
		if (_powered && !_jammed && _rpm >= Configuration.RPMRange.x)
		{
			_timeTillImpact -= tickSizes;
			if (_timeTillImpact <= 0f)
			{
				_timeTillImpact = Configuration.TimePerImpact;
				DamageTarget();
			}
		}

		// State is resent every tick, even when nothing has changed.
		InvalidateServer();
		return 0;
	}

	private bool ConsumeFuel()
	{
		ItemInstance fuel = _storage.GetSlot(0);
		IFuelItem fuelItem = fuel != null ? fuel.Item as IFuelItem : null;
		if (fuelItem == null || fuel.StackSize <= 0)
		{
			return false;
		}

		// Burn speed times FuelBurnMultiplier, divided by 100, gives units per second. Speed 50
		// with multiplier 1 gives 0.5 per second, so one unit lasts 2 seconds. The 0.0001 floor
		// keeps a zero rate from dividing by zero.
		_fuelPerSecond = fuelItem.GetBurnSpeed() * Configuration.FuelBurnMultiplier / 100f;
		// Adding instead of assigning carries any overshoot below zero into the new countdown.
		_nextFuelConsumption += 1f / Mathf.Max(_fuelPerSecond, 0.0001f);
		fuel.ReduceStackSize(1);
		_storage.Invalidate(false);
		return true;
	}

	private bool ConsumeCoolant(float tickSizes)
	{
		// While the last coolant unit still has time left, the drill counts as cooled without
		// using more.
		if (_nextCoolantConsumption > 0f)
		{
			_nextCoolantConsumption -= tickSizes;
			return true;
		}

		ItemInstance coolant = _storage.GetSlot(1);
		ICoolantItem coolantItem = coolant != null ? coolant.Item as ICoolantItem : null;
		if (coolantItem == null || coolant.StackSize <= 0)
		{
			return false;
		}

		// Unlike fuel, this rate has no division by 100: speed 2 with multiplier 1 makes a unit
		// last 0.5 seconds.
		_coolantPerSecond = coolantItem.GetCoolantSpeed() * Configuration.CoolantBurnMultiplier;
		_nextCoolantConsumption += 1f / Mathf.Max(_coolantPerSecond, 0.0001f);
		coolant.ReduceStackSize(1);
		_storage.Invalidate(false);
		return true;
	}

	private void DamageTarget()
	{
		// DrillPoint and DrillDir are local to the drill, so the cast follows its position and
		// rotation.
		Vector3 origin = transform.TransformPoint(Configuration.DrillPoint);
		Vector3 direction = transform.TransformDirection(Configuration.DrillDir);
		RaycastHit hit;
		if (!Physics.Raycast(origin, direction, out hit, RaidDrillConfiguration.CastDistance, RaidDrillConfiguration.CastMask))
		{
			return;
		}

		// Only hits that resolve to a structure attachment take damage; any other hit is ignored.
		AttachmentData handle = StructureManager.GetAttachment(new HitInfo(hit));
		if (handle == null)
		{
			return;
		}

		float rpmPercent = Configuration.RPMRange.y > 0f ? _rpm / Configuration.RPMRange.y : 0f;
		// DamageRange.y is the extra damage at a curve value of 1, not an upper bound. For
		// example, 10 + 0.5 * 40 = 30.
		float damage = Configuration.DamageRange.x + Configuration.DamageOutput.Evaluate(rpmPercent) * Configuration.DamageRange.y;
		handle.DoDamage(damage, Configuration.ArmorMultiplier);

		StructureManagerServer structure = (StructureManagerServer)handle.Structure;
		// Colliders are rebuilt only when the attachment update returns true.
		if (structure.UpdateAttachmentServer(handle))
		{
			structure.ForceColliderUpdate();
		}
	}

	public void InvalidateServer()
	{
		// Removing the old buffered call first keeps exactly one state message waiting for clients
		// that join later.
		RemoveRPCsByName("RaidDrillUpdateStateClient");
		RPC("RaidDrillUpdateStateClient", uLink.RPCMode.OthersBuffered, _powered, _jammed, _nextFuelConsumption, _fuelPerSecond, _temperature, _rpm, _targetRpm, _nextCoolantConsumption, _coolantPerSecond, _damageEfficiency, _jamChance);
	}

	/// <summary>
	/// The sender must be alive, and must also either own the drill's view or pass the usable
	/// component's permission check.
	/// </summary>
	private bool HasAuthority(uLink.NetworkPlayer player)
	{
		GameObject go = GameManagerUtilities.GetPlayerEntity(player);
		PlayerStatManager playerStats = go != null ? go.GetComponent<PlayerStatManager>() : null;
		if (playerStats == null || playerStats.Dead)
		{
			return false;
		}

		if (networkView.owner == player)
		{
			return true;
		}

		return _usable != null && _usable.IsAllowed(playerStats.InteractServer);
	}

	[uLink.RPC]
	public void RaidDrillTogglePower(bool powered, uLink.NetworkMessageInfo info)
	{
		// Power cannot be toggled while jammed; AttemptUnjam has to clear the jam first.
		if (!HasAuthority(info.sender) || _jammed)
		{
			return;
		}

		// Switching on with no fuel time left burns a unit up front. With no fuel, the sender gets
		// an alert and nothing changes. Switching off never needs fuel.
		if (powered && _nextFuelConsumption <= 0f && !ConsumeFuel())
		{
			AlertManager.Instance.GenericTextNotificationServer("Alerts/Insufficient Fuel", info.sender);
			return;
		}

		_powered = powered;
		InvalidateServer();
	}

	[uLink.RPC]
	public void SetTargetRPM(float value, uLink.NetworkMessageInfo info)
	{
		if (!HasAuthority(info.sender) || _jammed)
		{
			return;
		}

		// Example: with a range of 100 to 600, a request of 900 becomes 600.
		_targetRpm = Mathf.Clamp(value, Configuration.RPMRange.x, Configuration.RPMRange.y);
		InvalidateServer();
	}

	[uLink.RPC]
	public void AttemptUnjam(uLink.NetworkMessageInfo info)
	{
		if (!HasAuthority(info.sender) || !_jammed)
		{
			return;
		}

		// Unjamming also cuts power and zeroes RPM, so the drill must be restarted and spin up
		// from nothing.
		_jammed = false;
		_powered = false;
		_rpm = 0f;
		InvalidateServer();
	}

	public void Despawn()
	{
		// Despawn acts only once. Afterwards SlowUpdate does nothing, and the buffered state is
		// withdrawn, so clients that join later receive no drill state.
		if (_despawned)
		{
			return;
		}

		_despawned = true;
		_powered = false;
		RemoveRPCsByName("RaidDrillUpdateStateClient");

		DropPart(EItemCode.RaidDrillBit, Configuration.DrillbitDropOffset);
		DropPart(EItemCode.RaidDrillMotor, Configuration.MotorDropOffset);
		DropPart(EItemCode.RaidDrillBase, Configuration.BaseDropOffset);
	}

	private void DropPart(EItemCode code, Vector3 offset)
	{
		// Parts whose item code is unknown to the global item manager are skipped.
		IItem item = Singleton<GlobalItemManager>.Instance.GetItem((int)code);
		if (item != null)
		{
			GlobalItemManager.SpawnWorldItem(new ItemInstance(item, 1), transform.TransformPoint(offset), Vector3.zero);
		}
	}
}
