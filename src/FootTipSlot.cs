/*
 * Server-side game direction and per-entity support behaviours for a networked Unity game. A
 * ServerDirector stays disabled, along with its event producers, until the game state becomes
 * Hosting. Producers then run coroutines that roll odds and queue IDirectorEvents, which the
 * director triggers and drains every frame; the meteor producer net-instantiates meteors whose
 * MeteorController launches them toward a random point in the shared static PlayableBounds.
 * MemoryObject registers entities with EntityTracker and reports moves past a leash distance, and
 * the player variant stamps the time of each such move, which AFKManager polls every ten seconds
 * to warn and then kick idle non-admin players. The remaining classes are standalone components:
 * an RK4 spring, creature animation inputs, a banking rotator, biome hookups, explosion effects
 * and a timed loot spawner.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Core;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Network = uLink.Network;
using NetworkPlayer = uLink.NetworkPlayer;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

/// <summary>
/// Damped spring that moves CurrentValue toward TargetValue, integrating one step per Update call
/// with fourth-order Runge-Kutta on the displacement from the target. The constructor starts
/// current and target equal, so the spring rests until TargetValue changes or AddForce adds
/// velocity.
/// </summary>
[Serializable]
public class SpringDouble
{
    public SpringDouble(double initialValue)
    {
        this.CurrentValue = initialValue;
        this.TargetValue = initialValue;
    }

    /// <summary>
    /// Advances one step of deltaTime; CurrentValue and Velocity are passed by ref, so RK4Spring
    /// writes the new state straight into the fields.
    /// </summary>
    public void Update(double deltaTime)
    {
        this.RK4Spring(this.TargetValue, ref this.CurrentValue, ref this.Velocity, deltaTime);
    }

    /// <summary>
    /// Impulse added directly to Velocity, with no division by Mass; the next Update carries it
    /// into the position.
    /// </summary>
    public void AddForce(double force)
    {
        this.Velocity += force;
    }

    /// <summary>
    /// Works relative to the target so the spring's rest point is zero. Four derivative samples
    /// (start, two midpoints, end) are blended 1:2:2:1, and the target is added back afterwards.
    /// Example with Stiffness 3, Damping 0.77, Mass 1, current 1, target 0, velocity 0 and
    /// deltaTime 0.02: k1 gives acceleration -3, and the blend moves the value to about 0.9994 and
    /// the velocity to about -0.0595. The time argument t is passed to dx and dv, but neither uses
    /// it.
    /// </summary>
    public void RK4Spring(double target, ref double current, ref double velocity, double deltaTime)
    {
        double displacement = current - target;
        double stageX = displacement;
        double stageV = velocity;
        double step = deltaTime;
        double t = 0.0;
        double k1x = this.dx(t, stageX, stageV);
        double k1v = this.dv(t, stageX, stageV);
        stageX = displacement + step / 2.0 * k1x;
        stageV = velocity + step / 2.0 * k1v;
        double k2x = this.dx(t + step / 2.0, stageX, stageV);
        double k2v = this.dv(t + step / 2.0, stageX, stageV);
        stageX = displacement + step / 2.0 * k2x;
        stageV = velocity + step / 2.0 * k2v;
        double k3x = this.dx(t + step / 2.0, stageX, stageV);
        double k3v = this.dv(t + step / 2.0, stageX, stageV);
        stageX = displacement + step * k3x;
        stageV = velocity + step * k3v;
        double k4x = this.dx(t + step, stageX, stageV);
        double k4v = this.dv(t + step, stageX, stageV);
        displacement += step / 6.0 * (k1x + k2x * 2.0 + k3x * 2.0 + k4x);
        velocity += step / 6.0 * (k1v + k2v * 2.0 + k3v * 2.0 + k4v);
        displacement += target;
        // If the step moved the value by less than 0.0001, the velocity is zeroed, which stops
        // tiny residual oscillation. This compares the new value to the previous current, not to
        // the target.
        if (Mathfx.Approx(displacement, current, 0.0001))
        {
            velocity = 0.0;
        }
        current = displacement;
    }

    /// <summary>
    /// Acceleration of a damped spring, -(k/m)x - (c/m)v, where x is the displacement from the
    /// target.
    /// </summary>
    private double dv(double t, double x, double v)
    {
        return -this.Stiffness / this.Mass * x - this.Damping / this.Mass * v;
    }

    /// <summary>
    /// Rate of change of displacement is simply the velocity.
    /// </summary>
    private double dx(double t, double x, double v)
    {
        return v;
    }

    /// <summary>
    /// True when the signed Velocity is below 0.001 and CurrentValue is within 0.0001 of
    /// TargetValue.
    /// </summary>
    public bool IsResting()
    {
        return this.Velocity < 0.0010000000474974513 && Mathfx.Approx(this.TargetValue, this.CurrentValue, 0.0001);
    }

    /// <summary>
    /// Spring constant; with Mass 1, the undamped angular frequency is sqrt(3), about 1.73 rad/s.
    /// </summary>
    public double Stiffness = 3.0;

    /// <summary>
    /// Damping coefficient in the acceleration term; larger values settle with less overshoot.
    /// </summary>
    public double Damping = 0.7699999809265137;

    public double MaxValue = 1.100000023841858;

    public double MinValue = -0.10000000149011612;

    public double MaxVelocity = double.MaxValue;

    public double MinVelocity = 0.009999999776482582;

    public double Mass = 1.0;

    public double CurrentValue;

    public double TargetValue;

    public double Velocity;
}

/// <summary>
/// Debug component. Each frame, its SpringFloat target follows this object's height; the spring is
/// stepped at the fixed timestep, and a red gizmo line shows how far the spring lags the target.
/// </summary>
public class TestSpring : MonoBehaviour
{
    public void Start()
    {
        this._spring = new SpringFloat(1f);
    }

    public void Update()
    {
        this._spring.TargetValue = base.transform.position.y;
    }

    public void FixedUpdate()
    {
        this._spring.Update(Time.fixedDeltaTime);
    }

    public void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        // The line length is CurrentValue minus TargetValue, so it points up while the spring is
        // above the object and shrinks to nothing at rest.
        Gizmos.DrawLine(base.transform.position, base.transform.position + Vector3.up * (this._spring.CurrentValue - this._spring.TargetValue));
    }

    public SpringFloat _spring;
}

/// <summary>
/// Client-side animation driver. It turns the velocity handed in by SetVelocity into a smoothed
/// Speed parameter, fires a scheduled attack trigger, and occasionally plays an alert sound while
/// moving fast. Most of the interface members have empty bodies here.
/// </summary>
public class YetiAnimationInputs : HurtMonoBehavior, ICreatureAnimationInputs, IMovementResultHandler
{
    private void Awake()
    {
        this._soundManager = base.gameObject.GetComponentByInterface<ICreatureSoundManager>();
    }

    /// <summary>
    /// Clears the stored velocity on network instantiation, so Speed starts ramping from zero.
    /// </summary>
    private void OnNetInstantiate()
    {
        this.CurrentVelocity = Vector3.zero;
    }

    public void Die()
    {
    }

    public void SetCrouchHeight(float value)
    {
    }

    public void SetSightedAmount(float sightedAmount)
    {
    }

    public void SetTrigger(string trigger)
    {
        this.Animator.SetTrigger(trigger);
    }

    public void ClearResting()
    {
    }

    public void SetResting(bool isResting)
    {
    }

    public void SetLean(float p)
    {
    }

    /// <summary>
    /// Skipped on the server. The first client frames only look up the Animator in children and
    /// return; the remaining work starts the frame after one is found.
    /// </summary>
    private void Update()
    {
        if (Network.isServer)
        {
            return;
        }
        if (this.Animator == null)
        {
            this.Animator = base.GetComponentInChildren<Animator>();
            return;
        }
        if (!this.Animator.enabled)
        {
            return;
        }
        float target = this.CurrentVelocity.magnitude;
        // Speed changes by at most MaxDecreaseSpeedChangeSpeed per frame, not scaled by deltaTime.
        // With 10, going from 0 to 25 takes three frames.
        this.CurrentSpeed = Mathf.MoveTowards(this.CurrentSpeed, target, this.MaxDecreaseSpeedChangeSpeed);
        this.Animator.SetFloat("Speed", this.CurrentSpeed);
        // Fires the Attack trigger AttackAnimationTime seconds before the scheduled time. For
        // AttackAtTime(10) with AttackAnimationTime 0.5, it fires on the first frame after
        // Time.time passes 9.5; setting -1 then disarms it, so it fires once.
        if (this._attackTime > 0f && this._attackTime - this.AttackAnimationTime < Time.time)
        {
            this.Animator.SetTrigger("Attack");
            this.Animator.SetFloat("AttackSide", Mathfx.Flip());
            this._attackTime = -1f;
        }
        AudioSource audioSource = this._soundManager.GetAudioSource();
        // The alert plays only when nothing is already playing, the model is active and the speed
        // is 4 or more, with a 20 percent chance per qualifying frame.
        if (!audioSource.isPlaying && this.Animator.gameObject.activeSelf && this.CurrentSpeed >= 4f && UnityEngine.Random.value > 0.8f)
        {
            this._soundManager.PlayAlert();
        }
    }

    /// <summary>
    /// The value is compared against Time.time in Update; values of 0 or below never fire.
    /// </summary>
    public void AttackAtTime(float time)
    {
        this._attackTime = time;
    }

    public void SetVelocity(Vector3 velocity)
    {
        this.CurrentVelocity = velocity;
    }

    public void SetTargetDirection(Vector3 direction)
    {
    }

    public void SetIsGrounded(bool isGrounded, bool fromJump)
    {
    }

    public Animator Animator;

    public Vector3 CurrentVelocity;

    public float CurrentSpeed;

    public float MaxDecreaseSpeedChangeSpeed = 10f;

    private float _attackTime;

    public float AttackAnimationTime;

    private ICreatureSoundManager _soundManager;
}

/// <summary>
/// Director event that spawns a networked object when triggered. SetData fills it in and returns
/// the same instance, so it can be created, filled and queued in one expression.
/// </summary>
public class InstantiateEvent : IDirectorEvent, IInstantiateEvent
{
    public void Trigger()
    {
        // Spawns under server ownership by the prefab's name, stamped with the current scene time.
        // SetData must have been called first, since _source is read here.
        Singleton<HNetworkManager>.Instance.NetInstantiate(uLink.NetworkPlayer.server, this._source.name, this._position, this._rotation, GameManager.GetSceneTime());
    }

    public IDirectorEvent SetData(string source, Vector3 position, Quaternion rotation)
    {
        this._position = position;
        this._rotation = rotation;
        // Loads the prefab from Resources at setup time; Trigger later passes the loaded object's
        // name, not this path, to NetInstantiate.
        this._source = (GameObject)Resources.Load(source);
        return this;
    }

    public IDirectorEvent SetData(GameObject source, Vector3 position, Quaternion rotation)
    {
        this._position = position;
        this._rotation = rotation;
        this._source = source;
        return this;
    }

    private GameObject _source;

    private Vector3 _position;

    private Quaternion _rotation;
}

/// <summary>
/// Meteor projectile. On the server, it launches itself at a random point inside
/// ServerDirector.PlayableBounds. On clients, it records its position while within camera range and
/// not yet impacted.
/// </summary>
public class MeteorController : MonoBehaviour
{
    private void Start()
    {
        this._impactBehavior = base.gameObject.GetComponentByInterface<IProjectileImpactBehavior>();
        if (Network.isServer)
        {
            this._projectileBehaviour = base.gameObject.GetComponentByInterface<IProjectile>();
            // Uniform random point in the bounds box: the min corner plus each axis of size scaled
            // by an independent 0..1 value. For center (0,0,0), size (100,20,100) and randoms
            // (0.5,0,1), this is (0,-10,50).
            this._finalPosition = ServerDirector.PlayableBounds.center - ServerDirector.PlayableBounds.extents + Vector3.Scale(new Vector3(Random.value, Random.value, Random.value), ServerDirector.PlayableBounds.size);
            this._direction = (this._finalPosition - base.transform.position).normalized;
            // The launch velocity points straight at the chosen point, at InitialSpeed.
            this._projectileBehaviour.Launch(base.transform.position, Quaternion.identity, this._direction * this.InitialSpeed, base.gameObject, false, 0f);
            return;
        }
        // Only clients cache the main camera; Update reads it only when Network.isClient.
        this._camera = Camera.main;
    }

    private void Update()
    {
        if (Network.isClient)
        {
            // Squared distances are compared, so no square root is needed; the meteor is handled
            // only while nearer than the camera's far clip plane.
            float sqrMagnitude = (base.transform.position - this._camera.transform.position).sqrMagnitude;
            float farClipSqr = this._camera.farClipPlane * this._camera.farClipPlane;
            if (sqrMagnitude < farClipSqr && !this._impactBehavior.IsDone())
            {
                this.DoTrail();
            }
        }
    }

    private void DoTrail()
    {
        // _lastPosition only moves once the meteor has travelled at least 1 unit from it (squared
        // distance 1), so recorded points are spaced at least a unit apart.
        Vector3 displacement = this._lastPosition - base.transform.position;
        float sqrMagnitude = displacement.sqrMagnitude;
        if (sqrMagnitude < 1f)
        {
            return;
        }
        this._lastPosition = base.transform.position;
    }

    private Vector3 _direction;

    private Vector3 _finalPosition;

    public float InitialSpeed = 100f;

    private Vector3 _lastPosition;

    private IProjectile _projectileBehaviour;

    private IProjectileImpactBehavior _impactBehavior;

    public ParticleSystem Flame;

    public ParticleSystem Smoke;

    private Camera _camera;
}

/// <summary>
/// Every ThinkSpeed seconds, rolls Odds and, if Enabled, queues a meteor spawn at a random x and z
/// within PlayableBounds at the fixed SpawnHeight.
/// </summary>
public class MeteorEventProducer : ServerDirectorEventProducer
{
    public override IEnumerator Think()
    {
        // The WaitForSeconds is built once, so changes to ThinkSpeed after the coroutine starts
        // have no effect.
        WaitForSeconds waiter = new WaitForSeconds(this.ThinkSpeed);
        for (;;)
        {
            if (ServerDirectorEventProducer.DoRoll(this.Odds) && this.Enabled)
            {
                Bounds levelBounds = ServerDirector.PlayableBounds;
                Vector3 pos = new Vector3(levelBounds.center.x - levelBounds.extents.x + Random.value * levelBounds.size.x, this.SpawnHeight, levelBounds.center.z - levelBounds.extents.z + Random.value * levelBounds.size.z);
                // Integer Random.Range excludes its upper bound: pitch and roll fall in -45..-1
                // degrees, and yaw in 0..359.
                Quaternion rotation = Quaternion.Euler(Random.Range(-45, 0), Random.Range(0, 360), Random.Range(-45, 0));
                base.SendEvent(new InstantiateEvent().SetData(this.MeteorPrefab, pos, rotation));
            }
            yield return waiter;
        }
    }

    public GameObject MeteorPrefab;

    public float SpawnHeight = 3000f;

    public float Odds = 0.1f;
}

/// <summary>
/// Singleton that owns the server event queue. It starts disabled, and every producer component on
/// its object is disabled too. The Hosting state switches them on, and because a disabled
/// MonoBehaviour's Start does not run until it is enabled, producers only begin their Think
/// coroutines then. Queued events are triggered and removed in Update.
/// </summary>
public class ServerDirector : Singleton<ServerDirector>
{
    public override void Awake()
    {
        base.Awake();
        this._eventQueue = new List<IDirectorEvent>();
        Singleton<GameManager>.Instance.OnGameStateChange += this.OnGameStateChange;
        base.enabled = false;
        this._producers = base.gameObject.GetComponents<ServerDirectorEventProducer>();
        for (int i = 0; i < this._producers.Length; i++)
        {
            this._producers[i].enabled = false;
        }
    }

    private void OnEnable()
    {
        // Re-enabling starts with an empty queue.
        if (this._eventQueue != null)
        {
            this._eventQueue.Clear();
        }
    }

    private void OnGameStateChange(EGameState oldState, EGameState newState)
    {
        if (newState == EGameState.Hosting)
        {
            base.enabled = true;
            for (int i = 0; i < this._producers.Length; i++)
            {
                this._producers[i].enabled = true;
            }
        }
        // Runs on every state change, not just Hosting. If a LevelRootRegister exists, the static
        // PlayableBounds is rebuilt from its map center and size; otherwise the previous bounds
        // are kept.
        this._rootRegister = Object.FindObjectOfType<LevelRootRegister>();
        if (this._rootRegister != null)
        {
            ServerDirector.PlayableBounds = new Bounds(this._rootRegister.CenterOfMap, this._rootRegister.Size);
        }
    }

    /// <summary>
    /// Events sent while the director is disabled are logged and dropped, not deferred.
    /// </summary>
    public void EnqueueEvent(IDirectorEvent newEvent)
    {
        if (!base.enabled)
        {
            Debug.LogWarning("Could not queue event in Director as it is currently disabled.");
            return;
        }
        this._eventQueue.Add(newEvent);
    }

    private void Update()
    {
        // Walks from the end so RemoveAt never shifts an unvisited index, which means events fire
        // newest first. An event queued during a Trigger call is appended past i and waits for the
        // next frame.
        for (int i = this._eventQueue.Count - 1; i >= 0; i--)
        {
            this._eventQueue[i].Trigger();
            this._eventQueue.RemoveAt(i);
        }
    }

    private List<IDirectorEvent> _eventQueue;

    private LevelRootRegister _rootRegister;

    /// <summary>
    /// Set by OnGameStateChange; read by the meteor producer and controller.
    /// </summary>
    public static Bounds PlayableBounds;

    private ServerDirectorEventProducer[] _producers;
}

/// <summary>
/// Base for director event producers. Start caches the director and launches the subclass's Think
/// coroutine, which calls SendEvent to queue events.
/// </summary>
public abstract class ServerDirectorEventProducer : MonoBehaviour
{
    private void Start()
    {
        this._director = Singleton<ServerDirector>.Instance;
        base.StartCoroutine(this.Think());
    }

    public abstract IEnumerator Think();

    protected void SendEvent(IDirectorEvent newEvent)
    {
        this._director.EnqueueEvent(newEvent);
    }

    /// <summary>
    /// True with probability p, since Random.value is uniform over 0..1. A p of 0 or less never
    /// passes; a p above 1 always does.
    /// </summary>
    protected static bool DoRoll(float p)
    {
        if (Random.value < p)
        {
            return true;
        }
        return false;
    }

    private ServerDirector _director;

    /// <summary>
    /// Separate from the component's enabled flag; MeteorEventProducer checks it before sending.
    /// </summary>
    public bool Enabled;

    public float ThinkSpeed = 1f;
}

/// <summary>
/// Producer whose Think loop only waits ThinkSpeed seconds per iteration and sends no events.
/// </summary>
public class WeatherEventProducer : ServerDirectorEventProducer
{
    public override IEnumerator Think()
    {
        WaitForSeconds waiter = new WaitForSeconds(this.ThinkSpeed);
        for (;;)
        {
            yield return waiter;
        }
    }
}

/// <summary>
/// Tracks spawned players' sessions with their MemoryObjectPlayer. Every 10 seconds, it warns and
/// then kicks non-admins whose last recorded movement is older than the server's AfkKickTime.
/// </summary>
public class AFKManager : Singleton<AFKManager>
{
    public override void Awake()
    {
        base.Awake();
        this._manager = Singleton<GameManager>.Instance;
        this._warnedPlayers = new HashSet<MemoryObjectPlayer>();
        this._trackedSessions = new List<PlayerSession>();
        this._playerMemoryObjects = new Dictionary<PlayerSession, MemoryObjectPlayer>();
        Singleton<GameManager>.Instance.OnPlayerSpawned += this.PlayerSpawned;
        Singleton<GameManager>.Instance.OnPlayerDisconnected += this.PlayerDisconnected;
        base.StartCoroutine(this.CheckAfk());
    }

    /// <summary>
    /// The session is tracked even when no MemoryObjectPlayer is found. Dictionary.Add throws if
    /// the same session is added again before it disconnects.
    /// </summary>
    private void PlayerSpawned(PlayerSession session)
    {
        MemoryObjectPlayer memoryObject = session.WorldPlayerEntity.GetComponent<MemoryObjectPlayer>();
        if (memoryObject == null || memoryObject.Equals(null))
        {
            Debug.LogError("Failed to get memory object on player!", session.WorldPlayerEntity);
        }
        this._trackedSessions.Add(session);
        this._playerMemoryObjects.Add(session, memoryObject);
    }

    /// <summary>
    /// Removal happens whether or not the player entity or its memory object still exists; the
    /// component lookup only serves to log a missing one.
    /// </summary>
    private void PlayerDisconnected(PlayerSession session)
    {
        if (session == null)
        {
            return;
        }
        if (session.WorldPlayerEntity == null)
        {
            this._trackedSessions.Remove(session);
            this._playerMemoryObjects.Remove(session);
            return;
        }
        MemoryObjectPlayer memoryObject = session.WorldPlayerEntity.GetComponent<MemoryObjectPlayer>();
        if (memoryObject == null || memoryObject.Equals(null))
        {
            Debug.LogError("Failed to get memory object on player!", session.WorldPlayerEntity);
        }
        this._trackedSessions.Remove(session);
        this._playerMemoryObjects.Remove(session);
    }

    private IEnumerator CheckAfk()
    {
        WaitForSeconds waiter = new WaitForSeconds(10f);
        for (;;)
        {
            // One timestamp per pass, so every session in it is judged against the same now.
            float now = Time.time;
            for (int i = 0; i < this._trackedSessions.Count; i++)
            {
                PlayerSession session = this._trackedSessions[i];
                if (session == null || session.Equals(null))
                {
                    Debug.LogError("Session was null! ");
                }
                else if (!session.IsAdmin)
                {
                    MemoryObjectPlayer memoryObject;
                    if (!this._playerMemoryObjects.TryGetValue(session, out memoryObject))
                    {
                        Debug.LogError("Failed to get memory object mapping for session! " + session.Name);
                    }
                    else
                    {
                        float lastUpdate = memoryObject.GetLastUpdateTime();
                        // Seconds left before a kick. With AfkKickTime 300 and a last move at 100,
                        // a check at 375 gives 25, which is below WarningTime 30, so a warning is
                        // sent; a check at 405 is past 400 and kicks.
                        float timeTilKick = lastUpdate + this._manager.ServerConfig.AfkKickTime - now;
                        if (timeTilKick < this.WarningTime)
                        {
                            // The warned set sends the warning once per idle spell. Moving again
                            // lifts timeTilKick back to WarningTime or more, which clears the
                            // entry, so a later idle spell warns again.
                            if (!this._warnedPlayers.Contains(memoryObject))
                            {
                                this._warnedPlayers.Add(memoryObject);
                                Singleton<AlertManager>.Instance.GenericTextNotificationServer("Kicking in 30s", session.Player);
                            }
                        }
                        else
                        {
                            this._warnedPlayers.Remove(memoryObject);
                        }
                        if (now > lastUpdate + this._manager.ServerConfig.AfkKickTime)
                        {
                            Singleton<GameManager>.Instance.KickPlayer(session, "AFK");
                        }
                    }
                }
            }
            yield return waiter;
        }
    }

    private Dictionary<PlayerSession, MemoryObjectPlayer> _playerMemoryObjects;

    private HashSet<MemoryObjectPlayer> _warnedPlayers;

    private List<PlayerSession> _trackedSessions;

    private GameManager _manager;

    public float WarningTime = 30f;
}

/// <summary>
/// Rolls this object around its z axis in proportion to how fast the assigned Transform turns about
/// y.
/// </summary>
public class BankingRotator : MonoBehaviour
{
    private void Start()
    {
        this._deltaRoll = 0f;
        this._transform = base.GetComponent<Transform>();
        // Reads the assigned Transform field, so it must be set before Start.
        this._lastRoll = this.Transform.eulerAngles.y;
    }

    private void Update()
    {
        float y = this.Transform.rotation.eulerAngles.y;
        // Change in yaw since the previous frame, positive when turning toward lower yaw. For
        // example, yaw going from 10 to 12 gives -2, a roll target of -40 with TiltLimit 20.
        this._deltaRoll = this._lastRoll - y;
        // Eases the roll toward the target by deltaTime/10 of the gap each frame, then clamps it
        // to plus or minus 45 degrees; x and y are written back unchanged.
        this._transform.eulerAngles = new Vector3(this._transform.eulerAngles.x, this._transform.eulerAngles.y, Mathf.Clamp(Mathf.Lerp(this._transform.eulerAngles.z, this._deltaRoll * this.TiltLimit, Time.deltaTime / 10f), -45f, 45f));
        this._lastRoll = y;
    }

    public float TiltLimit = 20f;

    public Transform Transform;

    private float _deltaRoll;

    private float _lastRoll;

    private Transform _transform;
}

/// <summary>
/// Connects an entity to the scene BiomeManager. The server applies biome effects on network start
/// and on each slow update; clients do so only when UpdateOnClient is set. The entity's Die event
/// is re-published through OnEntityDie with this object as the argument.
/// </summary>
public class BiomeObject : SlowUpdater, IBiomeAffectedObject
{
    private void Awake()
    {
        this._onEntityDie = new BiomeEvent();
        this._entityStats = base.GetComponent<EntityStats>();
        // Requires an EntityStats on the same object; the subscription is removed in OnDestroy.
        this._entityStats.OnEventPublished += this.EntityStatsOnOnEventPublished;
    }

    private void EntityStatsOnOnEventPublished(EntityEventData eventData, EntityEffectSourceData sourceData)
    {
        if (eventData.EventType == EEntityEventType.Die)
        {
            this.OnEntityDie.Invoke(this);
        }
    }

    public override void NetworkStart()
    {
        base.NetworkStart();
        this._biomeManager = BiomeManager.SceneInstance;
        if (Network.isServer)
        {
            this._biomeManager.UpdateEffectsOnEntity(this);
        }
    }

    public Vector3 GetPosition()
    {
        return base.transform.position;
    }

    public GameObject GetGameObject()
    {
        return base.gameObject;
    }

    public EntityStats GetEntityStats()
    {
        return this._entityStats;
    }

    public BiomeEvent OnEntityDie
    {
        get
        {
            return this._onEntityDie;
        }
    }

    public override float SlowUpdate(float delta)
    {
        // On clients without UpdateOnClient, returns 0 without touching biome effects; otherwise
        // applies them and returns 0.1.
        if (!Network.isServer && !this.UpdateOnClient)
        {
            return 0f;
        }
        this._biomeManager.UpdateEffectsOnEntity(this);
        return 0.1f;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        // Unity's bool conversion is false for a destroyed component as well as for null, so this
        // unsubscribes only from a live EntityStats.
        if (this._entityStats)
        {
            this._entityStats.OnEventPublished -= this.EntityStatsOnOnEventPublished;
        }
        if (this._onEntityDie != null)
        {
            this._onEntityDie.RemoveAllListeners();
        }
    }

    private BiomeManager _biomeManager;

    private EntityStats _entityStats;

    public bool UpdateOnClient;

    private BiomeEvent _onEntityDie;
}

/// <summary>
/// When the Explode or ExplodeScaled RPC arrives, plays a random explosion sound and every child
/// particle system; stops and clears them when disabled.
/// </summary>
public class ExplosionProxy : MonoBehaviour
{
    /// <summary>
    /// Inspector context-menu entry. It fetches the particle systems itself, since Awake may not
    /// have run when this is invoked in the editor.
    /// </summary>
    [ContextMenu("TestEffects")]
    private void PlayEffects()
    {
        this._particleSystems = base.GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < this._particleSystems.Length; i++)
        {
            this._particleSystems[i].Play();
        }
    }

    public void Awake()
    {
        this._source = base.GetComponent<AudioSource>();
        // Clip names are resolved once through AudioClipResourceLoader; the array keeps the order
        // of ExplosionSounds.
        this._clips = new AudioClip[this.ExplosionSounds.Length];
        for (int i = 0; i < this.ExplosionSounds.Length; i++)
        {
            this._clips[i] = Singleton<AudioClipResourceLoader>.Instance.GetClip(this.ExplosionSounds[i]);
        }
        this._particleSystems = base.GetComponentsInChildren<ParticleSystem>();
    }

    [RPC]
    private void Explode()
    {
        // Picks a clip through the array's Random extension from the clips Awake loaded.
        this._source.clip = this._clips.Random<AudioClip>();
        this._source.Play();
        for (int i = 0; i < this._particleSystems.Length; i++)
        {
            this._particleSystems[i].Play();
        }
    }

    [RPC]
    private void ExplodeScaled(float scale)
    {
        // Sets a uniform local scale, then runs the same effect as Explode; the scale stays until
        // changed again.
        base.transform.localScale = new Vector3(scale, scale, scale);
        this.Explode();
    }

    public void OnDisable()
    {
        // Stop plus Clear removes live particles, so enabling the object again does not show
        // leftovers.
        for (int i = 0; i < this._particleSystems.Length; i++)
        {
            this._particleSystems[i].Stop();
            this._particleSystems[i].Clear();
        }
    }

    public string[] ExplosionSounds;

    private AudioClip[] _clips;

    private AudioSource _source;

    private ParticleSystem[] _particleSystems;
}

/// <summary>
/// Server-only timed loot spawner. After InitialWaitTime, it collects the scene's LootSpawnPoints
/// once. Then, while players are connected, it places loot caches on the ground below random
/// points, at a rate that grows with player count, up to SpawnedLimit live caches.
/// </summary>
public class LootSpawner : HurtMonoBehavior
{
    private void Awake()
    {
        this._spawnedList = new List<GameObject>();
        this._lootSpawnPoints = new List<LootSpawnPoint>();
    }

    private void Update()
    {
        if (!Network.isServer)
        {
            return;
        }
        if (this._spawnedTime < this.InitialWaitTime)
        {
            this._spawnedTime += Time.deltaTime;
            return;
        }
        if (!this._hasSearched)
        {
            this.FindObjectsInScene();
        }
        int playerCount = Singleton<GameManager>.Instance.GetPlayerCount();
        // With no players, the timer is frozen rather than run down, so no backlog of spawns
        // builds up.
        if (playerCount == 0)
        {
            return;
        }
        this._nextSpawn -= Time.deltaTime;
        // A while loop, so a long frame can run several spawn attempts. Each pass first prunes
        // destroyed or deactivated caches from the count.
        while (this._nextSpawn < 0f)
        {
            this._spawnedList.RemoveAll((GameObject x) => x == null || !x.activeSelf);
            if (this._spawnedList.Count < this.SpawnedLimit)
            {
                this.SpawnItem();
            }
            // The interval shrinks as players are added: SecondsPerSpawn 5 with 4 players gives
            // 1.25 s between attempts.
            float spawnInterval = this.SecondsPerSpawn / playerCount;
            this._nextSpawn += spawnInterval;
            // When fewer than MinimumSpawnCount caches are tracked, the next attempt is set 1
            // second away in place of the interval; since 1 is positive, this also ends the loop.
            if (this._spawnedList.Count < this.MinimumSpawnCount)
            {
                this._nextSpawn = 1f;
            }
        }
    }

    private void FindObjectsInScene()
    {
        this._hasSearched = true;
        // Copies the spawn points registered with RefTrackedBehavior at this moment. Because this
        // runs once, points registered later are not picked up.
        Dictionary<Transform, LootSpawnPoint>.Enumerator enumerator = RefTrackedBehavior<LootSpawnPoint>.GetEnumerator();
        while (enumerator.MoveNext())
        {
            KeyValuePair<Transform, LootSpawnPoint> keyValuePair = enumerator.Current;
            this._lootSpawnPoints.Add(keyValuePair.Value);
        }
    }

    private LootSpawner.LootProbablityPair GetRandomSpawn()
    {
        return this.Spawns.Random<LootSpawner.LootProbablityPair>();
    }

    private void SpawnItem()
    {
        // Nothing spawns without spawn definitions or spawn points.
        if (this.Spawns == null || this.Spawns.Count == 0 || this._lootSpawnPoints.Count == 0)
        {
            return;
        }
        LootSpawner.LootProbablityPair randomSpawn = this.GetRandomSpawn();
        // Loads the prefab only to check that it carries a uLink network view before
        // net-instantiating it by name.
        if (((GameObject)Resources.Load(randomSpawn.PrefabName)).uLinkNetworkView() == null)
        {
            Debug.LogError("Item did not have NetworkView!");
            return;
        }
        // Up to 10 attempts to find a usable point. If all fail, this call spawns nothing, and the
        // timer still advances.
        for (int i = 0; i < 10; i++)
        {
            LootSpawnPoint lootSpawnPoint = this._lootSpawnPoints.Random<LootSpawnPoint>();
            Vector3 position = lootSpawnPoint.transform.position;
            RaycastHit raycastHit;
            // Casts 10 units straight down from the spawn point against the given layer mask;
            // points with no hit are skipped.
            if (Physics.Raycast(position, Vector3.down, out raycastHit, 10f, 2097152))
            {
                Debug.DrawLine(position, raycastHit.point, Color.red, 5f);
                bool cacheNearby = false;
                // Rejects the spot if any collider within 3 units belongs to an object whose name
                // contains LootCache, which keeps caches from stacking.
                Collider[] nearbyColliders = Physics.OverlapSphere(raycastHit.point, 3f);
                for (int j = 0; j < nearbyColliders.Length; j++)
                {
                    if (nearbyColliders[j].gameObject.name.Contains("LootCache"))
                    {
                        cacheNearby = true;
                    }
                }
                if (!cacheNearby)
                {
                    Quaternion rotation = Quaternion.Euler(0f, Random.Range(0, 360), 0f);
                    // Offset is added to the ground hit point, and the yaw is a random whole
                    // degree from 0 to 359.
                    Vector3 spawnPosition = raycastHit.point + this.Offset;
                    GameObject cacheObject = Singleton<HNetworkManager>.Instance.NetInstantiate(NetworkPlayer.server, randomSpawn.PrefabName, spawnPosition, rotation, GameManager.GetSceneTime());
                    this._spawnedList.Add(cacheObject);
                    if (cacheObject == null)
                    {
                        Debug.LogError("Failed to instantiate cache object!");
                        return;
                    }
                    if (cacheObject.transform.parent == null && this.ChildToSelf)
                    {
                        cacheObject.transform.parent = base.transform;
                    }
                    IStorable storage = cacheObject.GetComponentByInterface<IStorable>();
                    if (storage == null || storage.Equals(null))
                    {
                        Debug.LogError("Cache object has no inventory!");
                        return;
                    }
                    ItemInstance[] items = LootCalculator.Instance.RollConfig(randomSpawn.LootConfig).ToArray<ItemInstance>();
                    // Capacity is sized to exactly the rolled item count before the items are
                    // given.
                    storage.Capacity = items.Length;
                    for (int k = 0; k < items.Length; k++)
                    {
                        Singleton<GlobalItemManager>.Instance.GiveItem(items[k].Item, items[k].StackSize, storage);
                    }
                    break;
                }
            }
        }
    }

    public bool ChildToSelf = true;

    private float _nextSpawn;

    private List<GameObject> _spawnedList;

    private List<LootSpawnPoint> _lootSpawnPoints;

    public float SecondsPerSpawn = 5f;

    public float SpawnedLimit = 10f;

    public Vector3 Offset;

    private float _spawnedTime;

    public float InitialWaitTime = 60f;

    public int MinimumSpawnCount = 20;

    private bool _hasSearched;

    public List<LootSpawner.LootProbablityPair> Spawns;

    [Serializable]
    public struct LootProbablityPair
    {
        public ELootConfig LootConfig;

        public float Probability;

        public string PrefabName;
    }
}

/// <summary>
/// Registers an entity with EntityTracker on the server and exposes its tags, owner and last
/// recorded position. PositionChanged is called only when the object has moved LeashDistance or
/// more from that position, so trackers see coarse movement rather than every frame.
/// </summary>
public class MemoryObject : SlowUpdater, IPerceivableObject, ITrackedObject, INameKeyProvider
{
    public string NameKey
    {
        get
        {
            return this._nameKey;
        }
    }

    public ITrackedObject Owner { get; private set; }

    public Action<ITrackedObject> PositionChanged { get; set; }

    public void ResetUID()
    {
        this._uid = int.MinValue;
    }

    public List<ETrackedObject> GetTags()
    {
        return this.Tags;
    }

    /// <summary>
    /// The grid cell comes from the cached position, not the live transform, so it can lag behind
    /// by up to LeashDistance.
    /// </summary>
    public GridPos GetGridPosition()
    {
        return Singleton<EntityTracker>.Instance.GetGridPos(this.GetCachedPosition());
    }

    public Vector3 GetCachedPosition()
    {
        return this.LastPosition;
    }

    public int GetUID()
    {
        return this._uid;
    }

    public GameObject GetGameObject()
    {
        // Inactive objects report null, like missing ones.
        if (base.gameObject == null || !base.gameObject.activeInHierarchy)
        {
            return null;
        }
        return base.gameObject;
    }

    public EntityStats GetEntityStats()
    {
        return this.EntityStats;
    }

    protected virtual void Awake()
    {
        this.EntityStats = base.GetComponent<EntityStats>();
    }

    public override void NetworkStart()
    {
        if (!Network.isServer)
        {
            return;
        }
        this.ResetEntity(false);
    }

    /// <summary>
    /// Registers with EntityTracker, clears the owner, records the current position and notifies
    /// PositionChanged, then calls OnEntityReset for subclasses. A second reset without
    /// OnNetDestroy in between is logged but still re-registers. PositionChanged is invoked without
    /// a null check, so it must be non-null by this point.
    /// </summary>
    public void ResetEntity(bool clearTags = false)
    {
        if (this._initialized)
        {
            Debug.LogError("Tried to reset entity but it has not been disposed properly!", base.gameObject);
        }
        this._initialized = true;
        this._uid = Singleton<EntityTracker>.Instance.Register(this);
        this.Owner = null;
        this.LastPosition = base.transform.position;
        this.PositionChanged(this);
        this.OnEntityReset();
    }

    protected virtual void OnEntityReset()
    {
    }

    public override float SlowUpdate(float delta)
    {
        if (this.PositionChanged == null)
        {
            return 0f;
        }
        // The squared comparison avoids a square root. With LeashDistance 1, a move of 0.8 (0.64)
        // is ignored, while a move of 1.2 (1.44) updates the position and notifies.
        if ((base.transform.position - this.LastPosition).sqrMagnitude < this.LeashDistance * this.LeashDistance)
        {
            return 0f;
        }
        this.LastPosition = base.transform.position;
        this.PositionChanged(this);
        // Returns 0 when nothing was reported and 0.2 after a report.
        return 0.2f;
    }

    public override void OnNetDestroy()
    {
        // _initialized makes deregistration happen once per registration; HasInstance avoids
        // touching a tracker that is already gone.
        if (!this._initialized)
        {
            return;
        }
        this._initialized = false;
        if (Singleton<EntityTracker>.HasInstance())
        {
            Singleton<EntityTracker>.Instance.Deregister(this._uid, this);
        }
        base.OnNetDestroy();
    }

    public void SetOwner(ITrackedObject newOwner)
    {
        this.Owner = newOwner;
    }

    public float LeashDistance = 1f;

    [SerializeField]
    private string _nameKey = string.Empty;

    public List<ETrackedObject> Tags;

    private bool _initialized;

    protected Vector3 LastPosition;

    private int _uid;

    protected EntityStats EntityStats;
}

/// <summary>
/// Player variant that stops reporting while dead. Whenever it reports a move past the leash
/// distance, it records Time.time, which AFKManager reads as the player's last activity.
/// </summary>
public class MemoryObjectPlayer : MemoryObject
{
    protected override void Awake()
    {
        base.Awake();
        this._statManager = base.GetComponent<PlayerStatManager>();
        this._statManager.OnPlayerDied += this.OnPlayerDied;
        this._statManager.OnPlayerRespawned += this.OnPlayerRespawned;
    }

    private void OnPlayerRespawned(Vector3 spawnPosition)
    {
        this.Dead = false;
        this.LastPosition = spawnPosition;
        // Respawning moves the cached position to the spawn point and notifies trackers, but
        // leaves the activity time unchanged, so a respawn alone does not count as activity.
        this.PositionChanged(this);
    }

    private void OnPlayerDied()
    {
        this.Dead = true;
    }

    public override float SlowUpdate(float delta)
    {
        if (this.Dead)
        {
            return 0f;
        }
        if (this.PositionChanged == null)
        {
            return 0f;
        }
        if ((base.transform.position - this.LastPosition).sqrMagnitude < this.LeashDistance * this.LeashDistance)
        {
            return 0f;
        }
        this.LastPosition = base.transform.position;
        // Only movement beyond LeashDistance refreshes the activity time; turning in place or
        // moving within the leash does not.
        this._lastUpdate = Time.time;
        this.PositionChanged(this);
        return 15f;
    }

    protected override void OnEntityReset()
    {
        // Registration starts the activity clock, so a freshly reset player gets the full
        // AfkKickTime.
        this._lastUpdate = Time.time;
    }

    public float GetLastUpdateTime()
    {
        return this._lastUpdate;
    }

    /// <summary>
    /// Unsubscribes from the PlayerStatManager found in Awake.
    /// </summary>
    public override void OnDestroy()
    {
        base.OnDestroy();
        this._statManager.OnPlayerDied -= this.OnPlayerDied;
        this._statManager.OnPlayerRespawned -= this.OnPlayerRespawned;
    }

    private float _lastUpdate;

    private PlayerStatManager _statManager;

    public bool Dead;
}
