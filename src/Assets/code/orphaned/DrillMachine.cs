/*
 * Implements a fuel-burning drill. On the server it burns fuel from storage slot 0 while powered,
 * counts down TimeTilNextResource, and when that expires rolls loot into its storage, with the
 * chance reduced by other powered drills nearby. State goes out through a buffered RPC that
 * clients read back to light their buttons, animate the bit and play effects. Clients also build
 * the fuel-window bars from it. Power requests go from client to server through
 * DrillMachineTogglePower, which checks authority and fuel.
 */
using System;
using System.Collections.Generic;
using uLink;
using UnityEngine.Events;
using UnityEngine;

public class DrillMachine : BaseMachine<DrillMachine>, IFuelInventoryMachine
{
	public float AnimationSpeed = 1f;
	
	public Transform DrillBit;
	// in percentage
	public AnimationCurve DrillbitAnimationCurve = new AnimationCurve();
	
	private float _currentAnimationOffset;
	
	/// <summary>
	/// Starts true, and NetworkStart sets it true again; the server clears it 0.1 s later in
	/// DoServerDelayedSync.
	/// </summary>
	private bool _resourceFailed = true;
	public float FuelPerSecond = .2f;
	private bool _hasDoneParticles;
	public ParticleSystem FumeParticles;
	public AudioSource HydraulicSource;
	public AudioSource ImpactSource;
	private bool _powered;
	public ELootConfig LootConfig;
	/// <summary>
	/// Seconds of burn left from the last fuel item consumed; while positive, the drill runs
	/// without touching slot 0.
	/// </summary>
	public float NextFuelConsumption;
	public OnOffButton OffButton;
	public OnOffButton OnButton;
	public ImpactSetParticleEffect ParticleSystem;
	public AudioSource PingSource;
	public float SpawnTime = 60f;
	public bool UseExclusionDistance = false;
	public float ExclusionDistance = 40f;

	public float TimeTilNextResource { get; private set; }
	
	public bool HasFuel
	{
		get
		{
			if (NextFuelConsumption > 0f)
			{
				return true;
			}
			ItemInstance itemInSlot = Storage.GetSlot(0);
			if (itemInSlot != null && itemInSlot.StackSize > 0)
			{
				return true;
			}
			return false;
		}
	}

	public override bool GetPowered()
	{
		return _powered;
	}


	public override VoidEventHandler Invalidated {get; set;}

	public override void SetPoweredClient(bool powered)
	{
		this.RPC("DrillMachineTogglePower", RPCMode.Server, new object[]
		{
			powered
		});
	}

	public string WindowTitleKey
	{
		get
		{
			return "Machines/Drill";
		}
	}


	public void BuildInterface(GenericFuelMachineWindow window)
	{
		if (Network.isServer)
		{
			Debug.LogError("This should never be called from the server.");
			return;
		}
		window.Clear();
		window.AddFuelSlot(0);
		
		// The bar's value is TimeTilNextResource, shown over the range 0 to SpawnTime.
		var resourceProgress = new MachineBar("Machines/Machine Actions/Next Resource",
			() => TimeTilNextResource,
			() => new Vector2(0f, SpawnTime))
			.AddBackgroundColor(new ColorFloatPair(new Color32(66, 37, 37, 255), 10))
			.AddBackgroundColor(new ColorFloatPair(new Color32(37, 50, 66, 255), -10))
			.AddForegroundColor(new ColorFloatPair(new Color32(107, 35, 27, 255), 10))
			.AddForegroundColor(new ColorFloatPair(new Color32(61, 82, 107, 255), -10))
			;
		
		window.AddBar(resourceProgress);
		
		var fuelBurn  = new MachineBar("Machines/Machine Actions/Fuel Burn",
			() => NextFuelConsumption,
			() => new Vector2(0, 1f / FuelPerSecond))
			.AddForegroundColor(new ColorFloatPair(new Color32(118, 144, 27, 255), 0))
			.AddBackgroundColor(new ColorFloatPair(new Color32(101, 101, 101, 255), 0))
			;
		
		window.AddBar(fuelBurn);
	}
	
	protected override void NetworkStart()
	{
		base.NetworkStart();
		_currentAnimationOffset = 0f;
		_hasDoneParticles = false;
		_resourceFailed = true;
		_powered = false;
		TimeTilNextResource = SpawnTime;
		if (!Network.isClient)
		{
			// The server's first broadcast is deferred by 0.1 s through Invoke.
			Invoke("DoServerDelayedSync", 0.1f);
		}
		else
		{
			OnButton.SetPowered(false);
			OffButton.SetPowered(true);
			
			// Move to ground.
			RaycastHit raycastHit;
			// Casts up to 2 units straight down against a fixed layer mask and moves the impact
			// effect to the hit point.
			if (Physics.Raycast(ParticleSystem.transform.position, Vector3.down, out raycastHit, 2f, 2097152))
			{
				ParticleSystem.transform.position = raycastHit.point;
			}
		}
	}
	
	private void DoServerDelayedSync()
	{
		_resourceFailed = false;
		InvalidateServer();
	}
	
	protected override float Think(float tickSizes)
	{
		if (_powered)
		{
			// Runs on both server and client, so the client's countdown keeps moving between
			// syncs.
			TimeTilNextResource -= tickSizes;
		}
		if (!Network.isServer)
		{
			return 0f;
		}

		if (TimeTilNextResource < 0f)
		{
			SpawnResource();
			TimeTilNextResource = SpawnTime;
			InvalidateServer();
			// Right after a spawn this returns 10 instead of the usual 0.25.
			return 10f;
		}

		return .25f;
	}
	
	private void SpawnResource()
	{
		if (!Network.isServer)
		{
			return;
		}
		List<ItemInstance> list = LootCalculator.Instance.RollConfig(LootConfig);

		if (UseExclusionDistance)
		{
			var proximity = GetCurrentDrillLoad();
			// The roll is scaled by 1.3 and then clamped. A lone drill has proximity 1, so the
			// roll never exceeds it. With one other powered drill, proximity is 0.5, so the spawn
			// only goes ahead when Random.value is at most about 0.385.
			var roll = Mathf.Clamp01(UnityEngine.Random.value * 1.3f);
			if (roll > proximity)
			{
				_resourceFailed = true;
				InvalidateServer();
				return;
			}
		}

		for(int i = 0; i < list.Count; i++)
		{
			_resourceFailed = !Storage.GiveItemServer(list[i], 0, int.MaxValue, false);
		}
		if (!_resourceFailed)
		{
			// Tells every client except the owner to play the ping sound.
			this.RPC("DrillMachinePingResource", RPCMode.AllExceptOwner, new object[0]);
		}
	}

	// 0 max difficulty 1 lowest difficulty
	private float GetCurrentDrillLoad()
	{
		// Starts at 1 to count this drill itself.
		var drills = 1f;
		var neighbours = Singleton<EntityTracker>.Instance.GetNearestNeighboursUnsorted(transform.position, ExclusionDistance);
		for (int i = 0; i < neighbours.Count; i++)
		{
			var obj = neighbours[i].GetGameObject();
			if (obj.tag == "Drill")
			{
				// Skips this drill and any inactive ones.
				if (obj == gameObject || !obj.activeInHierarchy) continue;
				var drill = obj.GetComponent<DrillMachine>();
				if (drill.GetPowered())
				{
					// A drill only counts if it is strictly inside ExclusionDistance.
					if ((drill.transform.position - transform.position).magnitude < ExclusionDistance)
					{
						drills += 1f;
					}
				}
			}
		}
		// Returns 1 divided by the powered drill count; three drills in range, this one included,
		// give 1/3.
		return Mathf.Clamp01(1f/drills);
	}

	[RPC]
	public void DrillMachinePingResource(NetworkMessageInfo info)
	{
		if (Network.isServer)
		{
			return;
		}
		PingSource.Play();
	}
	private void Update()
	{
		if (_powered)
		{
			// Runs on both sides, so clients count fuel time down between syncs too.
			NextFuelConsumption -= Time.deltaTime;
		}
		if (Network.isClient)
		{
			DoClientUpdate();
			return;
		}
		DoServerUpdate();
	}
	
	private void DoServerUpdate()
	{
		if (_powered && NextFuelConsumption < 0f)
		{
			ItemInstance itemInSlot = Storage.GetSlot(0);
			if (itemInSlot != null && itemInSlot.StackSize > 0)
			{
				IFuelItem fuelItem = (IFuelItem)itemInSlot.Item;
				FuelPerSecond = fuelItem.GetBurnSpeed();
				// Adding to the current negative value carries the overshoot; for example, -0.01 +
				// 5 leaves 4.99 seconds.
				NextFuelConsumption += 1f / FuelPerSecond;
				itemInSlot.ReduceStackSize(1);
				Storage.Invalidate(false);
			}
			else
			{
				// With no fuel left in slot 0, the drill switches itself off.
				_powered = false;
			}
			InvalidateServer();
		}
	}
	
	private void DoClientUpdate()
	{
		// The animation offset only advances when the bit actually moves below, so a stopped bit
		// resumes where it left off.
		float drills = _currentAnimationOffset + Time.deltaTime * AnimationSpeed;
		float value = DrillbitAnimationCurve.Evaluate(drills);
		// After a failed spawn the bit freezes once the curve rises above 0.45. An unpowered drill
		// freezes wherever it is.
		if ((_resourceFailed && value > 0.45f) || !_powered)
		{
			FumeParticles.SetEmissionRate(0f);
			return;
		}

		DrillBit.localPosition = new Vector3(DrillBit.localPosition.x, value, DrillBit.localPosition.z);
		FumeParticles.SetEmissionRate(0f);
		_currentAnimationOffset = drills;
		// The impact effect fires once each time the curve dips below 0.1; _hasDoneParticles is
		// reset when the curve climbs back.
		if (value < 0.1f)
		{
			if (!_hasDoneParticles)
			{
				_hasDoneParticles = true;
				ParticleSystem.Trigger(ParticleSystem.transform.position, Quaternion.LookRotation(Vector3.up));
				ImpactSource.PlayOneShot(Singleton<AudioClipManager>.Instance.GetRandomClipFromGroup(ESoundGroupType.DrillImpact), 0.4f);
				HydraulicSource.PlayDelayed(0.1f);
			}
		}
		else
		{
			_hasDoneParticles = false;
		}
	}
	
	[RPC]
	public void DrillMachineTogglePower(bool powered, NetworkMessageInfo info)
	{
		if (!HasAuthority(info.sender)) { Debug.Log("Client trying to do something its not allowed. 18"); return; }

		if (!HasFuel && powered && !HasFuel)
		{
			AlertManager.Instance.GenericTextNotificationServer("Alerts/Insufficient Fuel", info.sender);
			return;
		}
		SetPoweredServer(powered);
	}
	
	public override void SetPoweredServer(bool powered)
	{
		_powered = powered;
		InvalidateServer();
	}
	
	public override void InvalidateServer()
	{
		// Removing the previously buffered state first means peers joining later only receive the
		// latest state.
		RemoveRPCsByName("DrillMachineUpdateStateClient");
		
		Storage.Invalidate(false);
		this.RPC("DrillMachineUpdateStateClient", RPCMode.OthersBuffered, new object[]
		{
			_powered,
			_resourceFailed,
			TimeTilNextResource,
			NextFuelConsumption
		});
	}
	
	[RPC]
	private void DrillMachineUpdateStateClient(BitStream stream, NetworkMessageInfo info)
	{
		if (Network.isServer)
		{
			return;
		}
		// The read order matches the send order in InvalidateServer: powered, failed, resource
		// timer, fuel timer.
		_powered = stream.ReadBoolean();
		_resourceFailed = stream.ReadBoolean();
		TimeTilNextResource = stream.ReadSingle();
		NextFuelConsumption = stream.ReadSingle();
		ItemInstance itemInSlot = Storage.GetSlot(0);
		if (itemInSlot != null && itemInSlot.StackSize > 0)
		{
			IFuelItem fuelItem = (IFuelItem)itemInSlot.Item;
			FuelPerSecond = fuelItem.GetBurnSpeed();
		}
		// OnButton lights while the drill runs successfully and OffButton while it runs after a
		// failure; both go dark when the drill is unpowered.
		OnButton.SetPowered(!_resourceFailed && _powered);
		OffButton.SetPowered(_resourceFailed && _powered);
		if (Invalidated != null)
		{
			Invalidated();
		}
	}

	void OnDrawGizmosSelected() {
		Gizmos.DrawWireSphere(transform.position, ExclusionDistance);
	}
}
