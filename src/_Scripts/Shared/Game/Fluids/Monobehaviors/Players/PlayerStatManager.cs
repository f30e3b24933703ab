/*
 * Connects a player's EntityStats to death, respawn, feedback and periodic stat upkeep, on both
 * server and client. Stat events flow into StatsOnEventPublished. On the server, Die leads to
 * DieServer, which drops loot according to the server's loot mode, adjusts the killer's PvPInfamy,
 * announces the death and schedules Respawn. On clients the same events drive the respawn timer,
 * sounds, effects and ambient levels. A coroutine runs SlowUpdate every half second to publish
 * horizontal speed, resend pace changes, and, on the server, punish falling below the terrain and
 * keep inventory capacity in step with the StorageCapacity stat.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Core;
using uLink;
using UnityEngine;
using Network = uLink.Network;
using NetworkMessageInfo = uLink.NetworkMessageInfo;
using NetworkPlayer = uLink.NetworkPlayer;
using RPC = uLink.RPC;

public class PlayerStatManager : RefTrackedBehavior<PlayerStatManager>
{
    /// <summary>
    /// Incremented on each server-side Respawn.
    /// </summary>
    public int LifeIndex = 0;
    public bool IsLoadTester;
    public bool Dead = false;
    private float _lastRunSpeed;
    public CharacterMotorSimple Motor;
    public NetworkEntityManagerBase EntityManager;
    public EntityStats Stats;
    public PlayerInventory Storage;
    /// <summary>
    /// Once an admin saves a spawnpoint, every later respawn uses this position and rotation
    /// instead of the spawn point's position.
    /// </summary>
    private Vector3? _savedSpawn;
    private Quaternion _savedSpawnRotation;
    private WaitForSeconds _yieldObject;
    private PlayerAudioManager _audioManager;
    public Transform Transform;
    public ITrackedObject TrackedObject;
    /// <summary>
    /// Compared with EntityManager.EntityTime; SlowUpdate does nothing while this value is greater.
    /// </summary>
    private int _statTriggerResumeTime;
    public WorldItemInteractServer InteractServer;
    private PlayerAudioManagerServer _audioManagerServer;
    public PlayerIdentity AttachedIdentity;
    public bool IsOwner = false;
    public Action OnPlayerDied;
    public Action<Vector3> OnPlayerRespawned;
    public Action<GameObject> OnPlayerDamaged;
    

    /// <summary>
    /// Any of these lookups can return null. Start only checks Stats; the rest are used later
    /// without checks.
    /// </summary>
    public void Awake()
    {
        Motor = GetComponent<CharacterMotorSimple>();
        Stats = GetComponent<EntityStats>();
        EntityManager = GetComponent<NetworkEntityManagerBase>();
        Storage = GetComponent<PlayerInventory>();
        _audioManager = GetComponent<PlayerAudioManager>();
        _audioManagerServer = GetComponent<PlayerAudioManagerServer>();
        InteractServer = GetComponent<WorldItemInteractServer>();
        TrackedObject = gameObject.GetComponentByInterface<ITrackedObject>();        
        Transform = transform;
        IsLoadTester = GetComponent<NetworkEntityManagerPlayerServerLoadTester>() != null;
    }

    public override void OnNetInstantiate()
    {
        IsOwner = networkView.isMine;
        base.OnNetInstantiate();
    }

    public void Start()
    {
        if (Stats != null)
        {
            Stats.OnEventPublished += StatsOnEventPublished;
            // The half-second wait object is created once and reused on every loop of
            // SlowUpdateCR.
            _yieldObject = new WaitForSeconds(0.5f);
            StartCoroutine(SlowUpdateCR());
        }
    }

    /// <summary>
    /// Runs only on the server. It reinitializes the stats, then picks a spawn point: a player
    /// owned by another connection gets the identity-based respawn point, and one owned here gets a
    /// random spawn point. The respawn event is scheduled NetEventFutureTickOffset ticks ahead of
    /// the current entity time. The pace is resent afterwards.
    /// </summary>
    public void Respawn()
    {
        if(!Network.isServer)
        {
            return;
        }

        LifeIndex++;
        Stats.ReInitialize();
        float respawnTime = 0;
        ISpawnPoint spawn = null;
        if (!networkView.isMine)
        {
            spawn = PlayerSpawnManager.Instance.GetRespawnPoint(AttachedIdentity);
        }
        else
        {
            spawn = PlayerSpawnManager.Instance.GetRandomPlayerSpawnPoint();
        }

        Stats.GetFluidEffect(EEntityFluidEffectType.RespawnTime).AddValue(respawnTime);

        // The saved admin position wins over the chosen spawn point. The spawn point still gets
        // OnPlayerSpawned below.
        Vector3 pos = _savedSpawn ?? spawn.GetSpawnPosition();
        EntityManager.AddEvent(new NetworkEventRespawn
        {
            ExecuteLate = true,
            ExecutionTime = EntityManager.EntityTime + GameManager.Instance.NetEventFutureTickOffset,
            TargetDirection = _savedSpawn.HasValue ? _savedSpawnRotation : Quaternion.identity,
            TargetPosition = pos
        });

        spawn.OnPlayerSpawned(AttachedIdentity);
        TriggerPaceChange();
    }

    [RPC]
    public void SaveSpawnpoint(NetworkMessageInfo info)
    {
        // Only an admin session can set the spawnpoint; requests from anyone else return silently.
        if (!GameManager.Instance.GetSession(info.sender).IsAdmin)
        {
            return;
        }

        _savedSpawn = transform.position;
        _savedSpawnRotation = transform.rotation;
    }
	
	public void SuspendStatTriggers( int tillTime )
	{
		// Takes an entity-time value, not a duration. Passing EntityTime + 10 suspends SlowUpdate
		// for the next 10 ticks of entity time.
		_statTriggerResumeTime = tillTime;
	}

    /// <summary>
    /// Each check below is independent, so one event can match several branches. The server handles
    /// Die itself, while a client only shows the respawn timer. For EffectEvent and SoundEvent,
    /// Data must be a boxed int, and AlertMessage expects a string.
    /// </summary>
    void StatsOnEventPublished(EntityEventData eventData, EntityEffectSourceData sourceData)
    {
        bool isServer = Network.isServer;
        bool isClient = Network.isClient;
        if (!Dead && eventData.EventType == EEntityEventType.Die)
        {
            if (isServer)
            {
                DieServer(sourceData);
            }
            else if (isClient)
            {
                RespawnTimer.Instance.SetData(Stats);
                RespawnTimer.Instance.Show();
            }
        }

        if (!Dead && eventData.EventType == EEntityEventType.Damaged)
        {
            if (OnPlayerDamaged != null)
            {
                OnPlayerDamaged(gameObject);
            }
        }

        if (eventData.EventType == EEntityEventType.AlertMessage)
        {
            string content = eventData.Data as string;
            if (isServer)
            {
                AlertManager.Instance.GenericTextNotificationServer(content, networkView.owner);
            }
            else
            {
                AlertManager.Instance.GenericTextClient(content);
            }
        }

        // Server-side feedback is sent only for players this server does not own. Damaged needs a
        // non-null sourceData, because its velocity and value are passed on to the owner.
        if (isServer)
        {
            if (!networkView.isOwner)
            {
                if (eventData.EventType == EEntityEventType.Damaged)
                {
                    // Dead is already true when the killing blow's Damaged event is handled after
                    // Die, so the final hurt effect is played instead.
                    _audioManagerServer.FXEventServer(Dead ? EPlayerEffectEvent.HurtFinal : EPlayerEffectEvent.Hurt);

                    EffectManagerServer.TakeDamageServer(sourceData.Velocity, sourceData.Value, networkView.owner);
                }

                if (eventData.EventType == EEntityEventType.EffectEvent)
                {
                    _audioManagerServer.FXEventServer((EPlayerEffectEvent)(int)eventData.Data);
                }

                if (eventData.EventType == EEntityEventType.SoundEvent)
                {
                    _audioManagerServer.PlaySoundServerFootstepSource((ESoundGroupType)(int)eventData.Data);
                }
            }
        }
        else
        {
            if (eventData.EventType == EEntityEventType.EffectEvent)
            {
                _audioManager.FXEventClient((EPlayerEffectEvent)(int)eventData.Data);
            }

            if (eventData.EventType == EEntityEventType.SoundEvent)
            {
                _audioManager.PlaySoundClientFootstepSource((ESoundGroupType)(int)eventData.Data);
            }

            if (eventData.EventType == EEntityEventType.SetAmbientEffectLevel)
            {
                // On clients, a SetAmbientEffectLevel event must carry SetAmbientEffectLevelData,
                // or this cast throws.
                SetAmbientEffectLevelData data = (SetAmbientEffectLevelData)eventData.Data;
                AmbientEffectManager.Instance.SetAmbientEffectLevel(data.Effect, data.Level);
            }
        }
    }

    /// <summary>
    /// Dead is set before anything else, so later Die events skip this method. If dropping items
    /// throws, the exception is logged and the death event is skipped, but the death notice,
    /// OnPlayerDied and both delayed calls still run.
    /// </summary>
    void DieServer(EntityEffectSourceData sourceData)
    {
        Dead = true;
        try
        {
            EServerPlayerLootMode playerLootMode = GameManager.Instance.ServerConfig.PlayerLootMode;
            PlayerInventory storage = Storage;

            switch (playerLootMode)
            {
                case EServerPlayerLootMode.Everything:
                    storage.DropAll();
                    break;

                case EServerPlayerLootMode.BackpackOnly:
                    // Drops only the slots from index 16 onward.
                    storage.DropSlots(16, -1);
                    break;

                case EServerPlayerLootMode.DestroyAll:
                    storage.DestroyAll();
                    break;

                case EServerPlayerLootMode.BackpackOnlyWithInfamy:

                    IEntityFluidEffect infamyStat = Stats.GetFluidEffect(EEntityFluidEffectType.Infamy);
                    float infamyVal = infamyStat.GetValue();
                    // Infamy above 5 passes 2 to the random-drop call, infamy above 0 passes 1,
                    // and zero or less falls back to the plain slot drop.
                    if (infamyVal > 5)
                    {
                        storage.DropSlotsWithRandomDrops(16, -1, 2);
                    }
                    else if (infamyVal > 0)
                    {
                        storage.DropSlotsWithRandomDrops(16, -1, 1);
                    }
                    else
                    {
                        storage.DropSlots(16, -1);
                    }

                    if (sourceData.EntitySource != null)
                    {
                        EntityStats sourceStats = sourceData.EntitySource.GetComponentInParent<EntityStats>();
                        PlayerStatManager sourcePsm = sourceData.EntitySource.GetComponentInParent<PlayerStatManager>();
                        if (sourceStats && sourcePsm)
                        {
                            IEntityFluidEffect sourceEffect = sourceStats.GetFluidEffect(EEntityFluidEffectType.PvPInfamy);
                            if (sourceEffect != null)
                            {
                                // A killer gains 1 - infamy/5 PvPInfamy when the victim's infamy
                                // is at most 5. A victim with 0 gives 1, one with 2.5 gives 0.5,
                                // one with 5 gives 0, and one with -5 gives 2.
                                if (infamyVal <= 5)
                                {
                                    float ratio = infamyVal / 5;
                                    sourceEffect.AddValue(1 - ratio);
                                }
                            }

                        }
                    }

                    break;
            }

            EntityManager.AddEvent(new NetworkEventDie
            {
                ExecuteLate = true,
                ExecutionTime = -1,
                ImpactVector = sourceData.Velocity,
                Hitbox = sourceData.Hitbox
            });
        }
        catch (Exception e)
        {
            Debug.Log("Exception when dropping items " + e.Message + " " + e.StackTrace);
        }

        PlayerIdentity identity = GameManager.Instance.GetIdentity(networkView.owner);
        if (identity != null)
        {
            ChatManagerServer.Instance.AppendDeathNoticeAll(identity.Name, sourceData);
        }


        if (OnPlayerDied != null)
        {
            OnPlayerDied();
        }
        // Both calls use seconds. The body is moved out of sight after 0.2 s, and Respawn runs
        // after the value of the RespawnTime stat.
        Invoke("MoveDownAfterDeath", 0.2f);
        float respawnTime = Stats.GetFluidEffect(EEntityFluidEffectType.RespawnTime).GetValue();
        Invoke("Respawn", respawnTime);
    }

    public void MoveDownAfterDeath()
    {
        // Because Dead is true at this point, SlowUpdate's below-ground check does not turn this
        // drop into fall damage.
        Transform.position += Vector3.down * 5000;
    }

    public IEnumerator SlowUpdateCR()
    {
        while (true)
        {
            // Always passes 0.5, matching the wait time; SlowUpdate does not read its delta.
            SlowUpdate(0.5f);
            yield return _yieldObject;
        }
    }

    public void SlowUpdate(float delta)
    {
        if (_statTriggerResumeTime > EntityManager.EntityTime)
        {
            return;
        }

        if (Network.isClient && networkView.isOwner && InstantDebug.IsDebug)
        {
            var stats = Network.GetStatistics(NetworkPlayer.server);
            if (stats != null)
            {
                DebugHelper.Dump(((stats.bytesReceivedPerSecond / 1024d)).ToString("0.00") + " - IN", 89);
                DebugHelper.Dump(((stats.bytesSentPerSecond / 1024d)).ToString("0.00") + " - OUT", 99);
            }
        }
        
        // Only horizontal speed counts. A velocity of (3, -10, 4) gives a Speed of 5.
        Vector3 vel = Motor.GetVelocity();
        vel.y = 0;
        float mag = vel.magnitude;

        IEntityFluidEffect speedStat = Stats.GetFluidEffect(EEntityFluidEffectType.Speed);
        if (speedStat != null)
        {
            speedStat.SetValue(mag);
        }

        TriggerPaceChange();

		if ( Network.isServer && !Dead )
		{
            // A living player found below any terrain gets a -1000 pure damage effect, attributed
            // to FallDamage.
            if (IsBelowGround())
            {
                // Stats is fetched again before the effect is applied to it.
                Stats = GetComponent<EntityStats>();
                new EntityEffectFluid(EEntityFluidEffectType.Damage, EEntityEffectFluidModifierType.AddValuePure, (int)-1000, 0, false)
                    .OverrideSourceData(EntityEffectSourceData.FallDamage)
                    .Apply(Stats);
            }

			// Reuses the speedStat variable for the StorageCapacity stat. The inventory is resized
			// only when the truncated value differs from the current capacity.
			speedStat = Stats.GetFluidEffect( EEntityFluidEffectType.StorageCapacity );
			int newCapacity = (int)speedStat.GetValue();
			if ( newCapacity != Storage.Capacity )
			{
				Storage.ChangeCapacity( newCapacity );
			}
		}
    }

    private bool IsBelowGround()
    {
        Dictionary<Transform, TerrainSettingsManager>.Enumerator terrainSettings = RefTrackedBehavior<TerrainSettingsManager>.GetEnumerator();
        // Tests a point one unit above the transform against every tracked TerrainSettingsManager.
        // One positive answer is enough.
        Vector3 myPos = transform.position + Vector3.up;
        while (terrainSettings.MoveNext())
        {
            if (terrainSettings.Current.Value.IsBelowGround(myPos))
            {
                return true;
            }
        }

        return false;
    }

    public void TriggerPaceChange(bool force = false)
    {
        IEntityFluidEffect pace = Stats.GetFluidEffect(EEntityFluidEffectType.Pace);
        if (pace == null)
        {
            return;
        }
        float vel = pace.GetVelocity();
        // Only the server sends pace updates, and only for players it does not own. Other changes
        // are dropped unless forced.
        if (!networkView.isOwner && Network.isServer)
        {
            // Changes of 0.001 or less are ignored. Going from 3.0 to 3.0005 sends nothing; going
            // to 3.01 sends a new pace and records it.
            if (Math.Abs(_lastRunSpeed - vel) > 0.001f || force)
            {
                EntityManager.AddEvent(new NetworkEventChangePace
                {
                    NewPace = pace.GetVelocity(),
                    ExecutionTime = EntityManager.EntityTime + GameManager.Instance.NetEventFutureTickOffset
                });

                _lastRunSpeed = vel;
            }
        }
    }
}
