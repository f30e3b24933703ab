/*
 * Seats one character in a vehicle seat, keeps them there, and takes them back out. Awake finds
 * the enclosing vehicle's components and hooks the usable devices that belong to this seat, so
 * that using one claims the seat through SetPassenger and, if the claim succeeds, queues an
 * enter-vehicle network event. EnterVehicle then parents the character to the seat, registers its
 * animator on clients, adds weight to the vehicle and starts an exit countdown. CanExit and
 * ExitAvailable decide when leaving is allowed, and ExitVehicle undoes the weight change, animator
 * registration, parenting, perspective lock and cull parenting. Disabling or network-destroying
 * the seat runs EnsureEmpty, which ejects the occupant or, if no safe exit exists, applies lethal
 * damage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Subclasses change who may sit and when they may leave by overriding SetPassenger, CanExit and
/// FixedUpdate.
/// </summary>
public class VehiclePassenger : HurtMonoBehavior
{
    /// <summary>
    /// OnEnter and OnExit fire before the seat changes the character; PostOnEnter and PostOnExit
    /// fire after all changes are done.
    /// </summary>
    public event SimpleDelegate OnExit;
    public event SimpleDelegate PostOnExit;
    public event SimpleDelegate OnEnter;
    public event SimpleDelegate PostOnEnter;

    [FormerlySerializedAs("VehicleIndex")]
    public int AnimationTypeIndex;
    public List<VehicleExitPosition> Exits;
    public Vector3 SeatOffset;
    /// <summary>
    /// Replaced by SendInput and reset to a fresh InputControls on exit and on net instantiate, so
    /// an empty seat keeps no stale input.
    /// </summary>
    public InputControls CurrentInput = new InputControls();
    public float MidBodyHeight = 1f;
    public bool LockRotation = true;
    public Vector3 CamPivotPoint;
    public Vector3 CamFocusPoint;
    public float CamDistance;
    public bool ForceThirdPersonCamera;

    /// <summary>
    /// Passenger doubles as the seat claim: non-null means occupied. SetPassenger sets it before
    /// EnterVehicle runs and ExitVehicle clears it, while LastPassenger still holds the character
    /// after exit.
    /// </summary>
    [NonSerialized] public GameObject Passenger = null;
    [NonSerialized] public GameObject LastPassenger = null;
    [NonSerialized] public Transform VehicleCamera = null;

    /// <summary>
    /// Fixed-step countdown set to 25 on entry and decremented in FixedUpdate; ExitAvailable
    /// refuses exit until it reaches 0.
    /// </summary>
    protected int TicksTillExitAvailable = 0;
    /// <summary>
    /// Together with _exitCheckTimeout, this lets an unforced CanExit do real work at most once
    /// every 0.5 seconds.
    /// </summary>
    private float _lastExitCheck;
    private float _exitCheckTimeout = 0.5f;
    private FPSInputController _fpsController;
    /// <summary>
    /// Set by BeginExit so that a second exit request is refused; EnterVehicle clears it for the
    /// next occupant.
    /// </summary>
    private bool _hasExited;
    protected IVehicleMotor _vehicleMotor;
    protected Transform _vehicleTransform;
    private NetworkCullCellTrackerServerOwned _cullTracker;
    private VehiclePlayerAnimator _playerAnimator;
    private CharacterMotorSimple _characterMotor;
    /// <summary>
    /// Recorded only when ForceThirdPersonCamera is set, so that ExitVehicle can put the character
    /// back into first person.
    /// </summary>
    private bool _enteredInFirstPerson;

    public virtual void Awake()
    {
        // Child transform that GetVehicleCamera repositions each time it is called.
        GameObject camObj = new GameObject("SeatCamera");
        VehicleCamera = camObj.transform;
        VehicleCamera.parent = transform;
        _cullTracker = transform.GetComponentInAncestors<NetworkCullCellTrackerServerOwned>();
        _playerAnimator = transform.GetComponentInAncestors<VehiclePlayerAnimator>();
        _vehicleMotor = transform.GetComponentByInterfaceInAncestors<IVehicleMotor>();
        // The vehicle root is the motor's transform, or else the VehicleClientSimple's transform;
        // if neither is found, _vehicleTransform stays null.
        if (_vehicleMotor != null)
        {
            _vehicleTransform = (_vehicleMotor as MonoBehaviour).transform;
        }
        else
        {
            VehicleClientSimple vehicleClient = transform.GetComponentInAncestors<VehicleClientSimple>();
            if (vehicleClient != null)
            {
                _vehicleTransform = vehicleClient.transform;
            }
            else
            {
                Debug.LogError("Couldn't determine top level vehicle transform", gameObject);
            }
        }
        // a player using the seat, or a usable beneath it with a nested view of its own (a door), takes it (server), as
        // VehicleCrashManager seats its passengers
        foreach (BaseUsableDevice usable in GetComponentsInChildren<BaseUsableDevice>())
        {
            // Skips devices that GetComponentInAncestors resolves to a different seat, so a nested
            // seat's devices never seat users here.
            if (usable.transform.GetComponentInAncestors<VehiclePassenger>() != this)
            {
                continue;
            }
            usable.OnBeginUseEvent += user =>
            {
                // The network event is queued only when the claim succeeds. It is scheduled
                // NetEventFutureTickOffset ticks past the user's entity time, and its 25 is the
                // same key that ExitVehicle removes with RemoveBufferedKey on the server.
                if (SetPassenger(user.gameObject))
                {
                    var netBehave = RefTrackedBehavior<NetworkEntityManagerBase>.GetByTransform(user.transform);
                    netBehave.AddEvent(new NetworkEventEnterVehicle { ExecutionTime = netBehave.EntityTime + Singleton<GameManager>.Instance.NetEventFutureTickOffset, Vehicle = networkView }, true, 25);
                }
            };
        }
    }

    /// <summary>
    /// Clears the per-occupant state when the seat is network-instantiated; GetVehicleCamera
    /// fetches _fpsController again on its next call.
    /// </summary>
    public virtual void OnNetInstantiate()
    {
        Passenger = null;
        TicksTillExitAvailable = 0;
        CurrentInput = new InputControls();
        _hasExited = false;
        _fpsController = null;
    }

    public void OnDisable()
    {
        EnsureEmpty();
    }

    public virtual void FixedUpdate()
    {
        // The HUD exit prompt is shown only on the owning client, and only on the tick the
        // countdown reaches zero.
        if (TicksTillExitAvailable > 0)
        {
            TicksTillExitAvailable--;
            if (TicksTillExitAvailable == 0 && Passenger != null && Passenger.uLinkNetworkView().networkView.isOwner)
            {
                EquipmentContextHUD.Instance.SetText("\nPress [E] to exit vehicle");
            }
        }
    }

    public virtual bool EnterVehicle(CharacterMotorSimple passenger)
    {
        // A character still seated elsewhere is pulled out of that seat first and left at that
        // seat's position, with no exit check.
        if (passenger.InsideVehicle != null)
        {
            passenger.InsideVehicle.UnsafeEmpty();
        }
        // On the server, SetPassenger must already have claimed the seat for this same character;
        // otherwise nothing here changes, and only the previous vehicle has been emptied.
        if (uLink.Network.isServer && Passenger != passenger.gameObject)
        {
            Debug.Log("Something went wrong with entering vehicle, passenger doesn't match");
            return false;
        }
        _characterMotor = passenger;

        if (OnEnter != null)
        {
            OnEnter();
        }
        _hasExited = false;

        EntityStats vehicleStats = RefTrackedBehavior<EntityStats>.GetByTransform(_vehicleTransform);
        if (vehicleStats != null)
        {
            IEntityFluidEffect weight = vehicleStats.GetFluidEffect(EEntityFluidEffectType.Weight);
            if (weight != null)
            {
                // Adds 80 to the vehicle weight effect, and ExitVehicle subtracts 80, so each
                // matched enter and exit leaves the weight as it was.
                weight.SetVelocity(weight.GetVelocity() + 80f);
            }
        }
        if (!uLink.Network.isServer)
        {
            // Clients set the animation type, zero the character's animation velocity and register
            // it with the vehicle animator; ExitVehicle sets vehicleindex back to 0 and
            // deregisters it.
            CharacterAnimationInputs inputs = passenger.GetComponent<CharacterAnimationInputs>();
            inputs.SetInt("vehicleindex", AnimationTypeIndex);
            inputs.SetVelocity(Vector3.zero);
            inputs.OnVehicleEnter();
            _playerAnimator.RegisterAnimator(inputs);
            if (passenger.State.Perspective == EPerspective.FirstPerson)
            {
                FPSInputController fpsInput = passenger.GetComponent<FPSInputController>();
                if (fpsInput != null)
                {
                    fpsInput.ResetViewAngle(Quaternion.identity);
                }
            }            
        }
        else
        {
            // Server only: the player's cull tracker follows the vehicle's tracker while seated
            // and is released to null on exit.
            NetworkCullCellTrackerPlayerOwned playerCullTracker = passenger.GetComponent<NetworkCullCellTrackerPlayerOwned>();
            if (playerCullTracker != null)
            {
                playerCullTracker.SetParent(_cullTracker);
            }
        }
        // Turn off collision detection on the passengers controller
        CharacterController controller = passenger.GetComponent<CharacterController>();
        if (controller != null)
        {
            controller.detectCollisions = false;
        }
        passenger.InsideVehicle = this;

        // Parenting first makes the seat offset and identity rotation local to the seat, so the
        // character moves with it.
        passenger.transform.parent = transform;
        passenger.transform.localPosition = GetSeatOffset();
        passenger.transform.localRotation = Quaternion.identity;
        Passenger = LastPassenger = passenger.gameObject;
        TicksTillExitAvailable = 25;
        // The perspective is forced to third person and locked; ExitVehicle unlocks it and
        // restores first person if that was the perspective on entry.
        if (ForceThirdPersonCamera)
        {
            _enteredInFirstPerson = passenger.State.Perspective == EPerspective.FirstPerson;
            passenger.ChangePerspective(EPerspective.ThirdPerson);
            passenger.LockPerspective(true);
        }

        if (PostOnEnter != null)
        {
            PostOnEnter();
        }

        return true;
    }

    public virtual void ExitVehicle(CharacterMotorSimple passenger, Vector3 velocity, Vector3 exitPosition)
    {
        // A null passenger returns at once without firing OnExit or PostOnExit.
        if (passenger == null)
        {
            return;
        }
        if (OnExit != null)
        {
            OnExit();
        }
        if (ForceThirdPersonCamera)
        {
            passenger.LockPerspective(false);
            if (_enteredInFirstPerson)
            {
                passenger.ChangePerspective(EPerspective.FirstPerson);
            }
        }
        _characterMotor = null;
        //restore vehicle weight values
        EntityStats vehicleStats = RefTrackedBehavior<EntityStats>.GetByTransform(_vehicleTransform);
        if (vehicleStats != null)
        {
            IEntityFluidEffect weight = vehicleStats.GetFluidEffect(EEntityFluidEffectType.Weight);
            if (weight != null)
            {
                weight.SetVelocity(weight.GetVelocity() - 80f);
            }
        }
        if (!uLink.Network.isServer)
        {
            CharacterAnimationInputs inputs = passenger.GetComponent<CharacterAnimationInputs>();
            inputs.SetInt("vehicleindex", 0);
            _playerAnimator.DeregisterAnimator(inputs);
        }
        // Unparenting comes before the rotation and position are set, so identity and exitPosition
        // are taken in world space rather than in seat space.
        passenger.transform.parent = null;
        passenger.transform.rotation = Quaternion.identity;             
        if (!uLink.Network.isServer)
        {
            FPSInputController fpsInput = passenger.GetComponent<FPSInputController>();
            if (fpsInput != null)
            {
                // Clients align the first-person view with the camera's current rotation, so the
                // look direction does not jump on exit.
                fpsInput.ResetViewAngle(CameraManager.Instance.transform.rotation);
            }
        }
        passenger.MotorRotationChangedFix();
        passenger.transform.position = exitPosition;

        passenger.InsideVehicle = null;
        passenger.CurrentVelocity = velocity;

        // Clearing Passenger frees the seat, so the next SetPassenger call succeeds.
        Passenger = null;
        CurrentInput = new InputControls();

        if (uLink.Network.isServer)
        {
            passenger.GetComponent<NetworkCullCellTrackerPlayerOwned>().SetParent(null);
        }                
        if (passenger.networkView.isOwner)
        {
            EquipmentContextHUD.Instance.SetText(string.Empty);
        }
        if (uLink.Network.isServer)
        {
            RefTrackedBehavior<NetworkEntityManagerBase>.GetByTransform(passenger.transform).RemoveBufferedKey(25);
        }
        if (PostOnExit != null)
        {
            PostOnExit();
        }
    }

    public void BeginExit()
    {
        _hasExited = true;
    }

    /// <summary>
    /// When throttled and not forced, exitPosition is zero and the result is false. Example: a
    /// check at 10.0 s blocks a call at 10.3 s but allows one at 10.5 s. GetExitPosition still
    /// fills exitPosition when ExitAvailable fails.
    /// </summary>
    public virtual bool CanExit(out Vector3 exitPosition, bool force)
    {
        if (!force && _lastExitCheck + _exitCheckTimeout > Time.time)
        {
            exitPosition = Vector3.zero;
            return false;
        }
        _lastExitCheck = Time.time;
        bool foundExit = GetExitPosition(out exitPosition);
        return ExitAvailable() && foundExit;
    }

    public bool ExitAvailable()
    {
        return TicksTillExitAvailable <= 0 && !_hasExited;
    }

    /// <summary>
    /// The first claimant wins; any later call returns false until ExitVehicle clears Passenger.
    /// </summary>
    public virtual bool SetPassenger(GameObject passenger)
    {
        if (Passenger == null)
        {
            Passenger = passenger;
            return true;
        }
        return false;
    }

    /// <summary>
    /// The pivot and focus offsets are added unrotated to the seat position. Example: a pivot of
    /// (0,2,0), a CamDistance of 5 and a look direction of (0,0,1) put the camera at seat +
    /// (0,2,-5).
    /// </summary>
    public virtual Transform GetVehicleCamera()
    {
        if (_fpsController == null)
        {
            _fpsController = GameManager.Instance.FocusedPlayer.GetComponent<FPSInputController>();
        }
        Vector3 center = transform.position;
        Vector3 targetPosition = center + CamPivotPoint + _fpsController.GetDirectionVector() * -CamDistance;

        VehicleCamera.position = targetPosition;
        VehicleCamera.LookAt(CamFocusPoint + center);

        return VehicleCamera;
    }

    public virtual Vector3 GetVelocity()
    {
        if (_vehicleMotor != null)
        {
            return _vehicleMotor.GetVelocity();
        }
        return Vector3.zero;
    }

    public bool LocksRotation()
    {
        return LockRotation;
    }

    public void SendInput(ref InputControls controls)
    {
        CurrentInput = controls;
    }

    #region state getters

    public Vector3 GetSeatOffset()
    {
        return SeatOffset;
    }

    public Transform GetVehicleTransform()
    {
        return _vehicleTransform;
    }

    #endregion

    #region actions

    /// <summary>
    /// Exits are tried in list order as seat-local offsets, and the first one IsSafeExit accepts is
    /// returned in world space. With CastToGround, a 1 m downward ray on PlayerGhost that finds
    /// ground moves the exit to the hit point, converted back to seat space and raised 0.2 units.
    /// </summary>
    public bool GetExitPosition(out Vector3 position)
    {
        Vector3 center = transform.position;
        Quaternion vehicleRot = transform.rotation;

        for (int i = 0; i < Exits.Count; i++)
        {
            Vector3 exitPos = Exits[i].Position;
            if (Exits[i].CastToGround)
            {
                RaycastHit hit;
                Vector3 worldPos = center + vehicleRot * exitPos;
                if (Physics.Raycast(worldPos, Vector3.down, out hit, 1f, LayerMaskManager.PlayerGhost))
                {
                    exitPos = Quaternion.Inverse(vehicleRot) * (hit.point - center) + Vector3.up * 0.2f;
                }
            }
            if (IsSafeExit(center, vehicleRot, exitPos))
            {
                position = center + vehicleRot * exitPos;
                return true;
            }
        }
        
        // Last resort exit attempt (up and out)
        Vector3 backup = Vector3.up * MidBodyHeight + Vector3.up * 1f;
        // The fallback lies MidBodyHeight + 1 along the seat's up axis (2 units with the default
        // of 1). The position is written even when the fallback is not safe.
        position = center + vehicleRot * backup;
        return IsSafeExit(center, vehicleRot, backup);
    }

    /// <summary>
    /// An exit passes two tests. A 0.5-radius capsule from 0.5 to 1.5 units above the target must
    /// touch no non-trigger PlayerGhost collider. A ray from 1 unit along localRot's up to 1 unit
    /// above the target must hit only triggers on VehicleExit.
    /// </summary>
    public static bool IsSafeExit(Vector3 localPos, Quaternion localRot, Vector3 targetPosition)
    {
        Vector3 offset = localRot * targetPosition;
        Vector3 pushTarget = localPos + offset + Vector3.up * 1.5f;
        Vector3 pushSource = localPos + offset + Vector3.up * 0.5f;

        if (Physics.CheckCapsule(pushTarget, pushSource, 0.5f, LayerMaskManager.PlayerGhost, QueryTriggerInteraction.Ignore))
        {
            return false;
        }

        Vector3 head = localPos + offset + Vector3.up;

        Vector3 vehicleCenter = localPos + localRot * Vector3.up;
        LayerMask mask = LayerMaskManager.VehicleExit;
        RaycastHit[] results = Physics.RaycastAll(vehicleCenter, head - vehicleCenter, (head - vehicleCenter).magnitude, mask);

        foreach (RaycastHit result in results)
        {
            if (result.collider.isTrigger)
            {
                continue;
            }
            return false;
        }
        return true;
    }

    #endregion

    /// <summary>
    /// Skips every safety check: the equip override is cleared and the occupant is placed at the
    /// seat's own position, keeping the vehicle's velocity.
    /// </summary>
    public void UnsafeEmpty()
    {
        if (Passenger != null)
        {
            Passenger.GetComponent<EquippedHandlerBase>().SetEquipOverride(false, true);
            ExitVehicle(Passenger.GetComponent<CharacterMotorSimple>(), GetVelocity(), transform.position);
        }
    }

    public void EnsureEmpty()
    {
        if (Passenger != null)
        {
            // Force the player out
            Vector3 exitPosition;
            // With no exit found, the occupant is not moved; instead a -1000 Damage fluid effect
            // tagged as fall damage is applied to their stats.
            bool foundExit = GetExitPosition(out exitPosition);
            if (foundExit)
            {
                Passenger.GetComponent<EquippedHandlerBase>().SetEquipOverride(false, true);
                ExitVehicle(Passenger.GetComponent<CharacterMotorSimple>(), GetVelocity(), exitPosition);
            }
            else
            {
                Debug.LogWarning("No exit found during VehiclePassenger.EnsureEmpty(), killing player", Passenger);
                new EntityEffectFluid(
                    EEntityFluidEffectType.Damage, 
                    EEntityEffectFluidModifierType.AddValuePure, 
                    -1000f, 0f, 
                    false, true, true, float.MinValue, float.MaxValue
                )
                .OverrideSourceData(EntityEffectSourceData.FallDamage)
                .Apply(RefTrackedBehavior<EntityStats>.GetByTransform(Passenger.transform), EHitboxItem.None, 1f);
            }
        }        
    }

    public bool HasPassenger()
    {
        return Passenger != null;
    }

    public void OnNetDestroy()
    {
        EnsureEmpty();
    }

    public CharacterMotorSimple GetCharacterMotor()
    {
        return _characterMotor;
    }
}
