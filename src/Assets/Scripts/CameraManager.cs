/*
 * Drives a camera object that follows a target character and sets its rendering options. SetTarget
 * caches the character's motor, input and two camera anchors, and LateUpdate returns early until
 * it has run. Each frame LateUpdate picks a pose from a ragdoll, a vehicle camera or the focused
 * anchor, through springs or directly. Outside first person it pulls the camera toward the
 * character when geometry blocks it, and blends after HandleJumpNicely. It then writes the pose
 * and a billboard vector for shaders. Options, game-state events, FocusRagdoll, FocusPlayer and
 * SetPerspective change the settings it reads.
 */
using UnityEngine;
using Assets.Scripts.Core;

/// <summary>
/// Manages camera modes, and handles collision detection
/// </summary>
public class CameraManager : Singleton<CameraManager>
{
    public bool NoSmooth = false;
	public PostEffectManager PostEffectsManager;

	public SpringVector3 RotationSpring;
	public SpringVector3 ThirdPersonPositionSpring;

    public float AimDistanceOffset = 30f;
    public Vector3 CharacterOffset = new Vector3(0.3f, 3.0f, 0.2f);
    public float CollisionOffset = 0.2f;

    public float FrastrumBaseWidth = 1.0f;
    public float FrustrumBaseHeight
    {
        // Derived from the width, so 1.0 gives 0.5625; both size the corner offsets of the
        // obstruction rays.
        get { return FrastrumBaseWidth * 0.5625f; }
    }

    public float PositionSmoothTime = 0.3f;
    public float RotationSmoothTime = 0.3f;

    /// <summary>
    /// Negative means no jump blend is running; HandleJumpNicely sets it to 0.5 and LateUpdate
    /// counts it down.
    /// </summary>
    private float _smoothTimeLeft = -1;

#pragma warning disable 414
    private EPerspective _perspective;
    /// <summary>
    /// Distance kept from the last frame that clipped, so the camera can ease back out instead of
    /// jumping.
    /// </summary>
    private float _lastClippedDistance;
    
    private CamPositionBase _firstPersonCamera;
    private Transform _firstPersonTransform;

    private CamPositionBase _focusedCamera;

    private Transform _focusedTransform;
    private GameObject _targetEntity;

    private CamPositionBase _thirdPersonCamera;
    private CharacterMotorSimple _focusedMotor;
    private Transform _thirdPersonTransform;
    private Transform _transform;
    private Ray collisionRay;
    private RaycastHit hit;
    private bool RagdollFocus = false;
    private Transform _ragdollObject;
    public float WorldCullDistance = 20000f;
    public float TerrainCullDistance = 20000f;
    public float SkyboxCullDistance = 20000f;
    public float TreeBillboardAngleLimit = 30.0f;

    public Camera WorldCamera;
    public Camera WeaponCamera;
	public AmplifyMotionCamera AmplifyMotionCamera;

    private AmplifyMotionPostProcess _amplifyMotionPostProcess;
    private FPSInputController _fpsInput;
    private Quaternion _smoothStartRotation;
    private Vector3 _smoothStartPosition;


    public override void Awake()
    {
        base.Awake();
        Singleton<OptionsManager>.Instance.OnInvalidated.AddListener(OnOptionsInvalidated);
    }

    private void OnOptionsInvalidated(OptionsConfiguration currentOptions)
    {
        // Forward maps to forward rendering; every other option value selects deferred shading.
        WorldCamera.renderingPath = currentOptions.Graphics.RenderingPath == ERenderingPath.Forward
            ? RenderingPath.Forward
            : RenderingPath.DeferredShading;
    }

    // Use this for initialization
    public void Start ()
    {
        _transform = GetComponent<Transform>();
        _perspective = EPerspective.FirstPerson;
        WorldCamera = GetComponent<Camera>();
        PostEffectsManager = PostEffectManager.instance;

        WorldCamera.layerCullSpherical = true;
        // This is like this so the editor can adjust it, but at runtime this is enough
        WorldCamera.eventMask = ~WorldCamera.cullingMask;
        // Only layers the camera does not render receive its events.
        WeaponCamera.eventMask = ~WeaponCamera.cullingMask;


        // We don't need all of this when game is running from hosting, as we don't have any world
        #region Hosting changes
        if (Singleton<GameManager>.HasInstance())
        {
            // Only subscribes when a GameManager exists, so the camera can run without one.
            Singleton<GameManager>.Instance.OnGameStateChange += StateChanged;
        }
        #endregion

        #region Mac player camera issues
        if (Application.platform == RuntimePlatform.OSXPlayer)
        {
            var cameraEffect = GetComponent<DeluxeEyeAdaptation>();
            if (cameraEffect != null)
                cameraEffect.enabled = false;
        }
        #endregion
    }

    void OnPreCull()
    {
        // Pushed before every cull so shaders read this frame's camera-to-world matrix.
        Shader.SetGlobalMatrix("_Camera2World", GetComponent<Camera>().cameraToWorldMatrix);
    }

    public void SetTarget(GameObject target)
    {
        // The target must carry CharacterMotorSimple, CharacterAnimationInputs, FPSInputController
        // and child CamPosition and CamPosition1stPerson components, or the lookups below fail.
        _targetEntity = target;
        _focusedMotor = _targetEntity.GetComponent<CharacterMotorSimple>();
		_thirdPersonCamera = _targetEntity.GetComponentInChildren<CamPosition>();
		_firstPersonCamera = _targetEntity.GetComponentInChildren<CamPosition1stPerson>();
        _thirdPersonTransform = _thirdPersonCamera.transform;
        _firstPersonTransform = _firstPersonCamera.transform;

        _targetEntity.GetComponent<CharacterAnimationInputs>().SetFirstPerson(false);

        // Focus starts on the third-person anchor and ragdoll focus is cleared; _perspective is
        // left as it was.
        _focusedTransform = _thirdPersonTransform;
        _focusedCamera = _thirdPersonCamera;
        _fpsInput = target.GetComponent<FPSInputController>();
        RagdollFocus = false;
	}

    private void StateChanged(EGameState oldState, EGameState newState)
    {
        if (newState == EGameState.Hosting)
        {
            // While hosting both cameras are switched off; any other state turns both back on.
            WeaponCamera.enabled = false;
            WorldCamera.enabled = false;
        }
        else
        {
            WeaponCamera.enabled = true;
            WorldCamera.enabled = true;
        }
    }

    public void SetPerspective(EPerspective perspective)
    {
        _perspective = perspective;
        bool isFirstPerson = perspective == EPerspective.FirstPerson;
        _focusedCamera = isFirstPerson ? _firstPersonCamera : _thirdPersonCamera;
        _focusedTransform = isFirstPerson ? _firstPersonTransform : _thirdPersonTransform;
    }

	private void DisableWeaponBlur()
	{
        // Components are looked up once and cached; the post process is only disabled if the
        // weapon camera has one.
        if (AmplifyMotionCamera == null)
        {
            AmplifyMotionCamera = WeaponCamera.GetComponent<AmplifyMotionCamera>();
        }

        if (_amplifyMotionPostProcess == null)
        {
            _amplifyMotionPostProcess = WeaponCamera.GetComponent<AmplifyMotionPostProcess>();
        }

        if(_amplifyMotionPostProcess)
            _amplifyMotionPostProcess.enabled = false;
	}

    public void LateUpdate()
    {
		// Null until SetTarget has run, so no camera work happens before a target exists.
		if (_thirdPersonTransform == null)
			return;

        // Ragdoll focus wins; otherwise a vehicle supplies its own camera in third person only,
        // else the focused anchor is used.
        Transform target = RagdollFocus ? _ragdollObject :
            _focusedMotor.InsideVehicle != null && _perspective == EPerspective.ThirdPerson
                ? _focusedMotor.InsideVehicle.GetVehicleCamera()
                : _focusedTransform;

        _smoothTimeLeft -= Time.deltaTime;

        Vector3 newPosition = _transform.position;
        Quaternion newRotation = _transform.rotation;

        // In ragdoll focus the third-person camera's normal FOV is used instead of the focused
        // camera's current one.
        WorldCamera.fieldOfView = RagdollFocus ? _thirdPersonCamera.NormalFOV : _focusedCamera.CurrentFOV;

        // Built from the input controller's direction vector and used as the look rotation in both
        // branches below.
        Quaternion camLookVector = Quaternion.LookRotation(_fpsInput.GetDirectionVector());
        if (RagdollFocus)
        {
            newRotation = Quaternion.LookRotation(_ragdollObject.position - newPosition, Vector3.up);
        }
        else 
        {
            // Springs smooth the pose in documentary mode or when the third-person anchor sits 1
            // or more units forward; otherwise the anchor pose is copied.
            if (_perspective == EPerspective.DocumentaryCam || _thirdPersonCamera.transform.localPosition.z >= 1.0f)
            {
                ThirdPersonPositionSpring.TargetValue = target.position;
                ThirdPersonPositionSpring.Update(Time.deltaTime);
                newPosition = ThirdPersonPositionSpring.CurrentValue;

                // The spring follows a forward vector rather than a quaternion, and LookRotation
                // turns it back into a rotation.
                RotationSpring.TargetValue = camLookVector * Vector3.forward;
                RotationSpring.Update(Time.deltaTime);

                newRotation = Quaternion.LookRotation(RotationSpring.CurrentValue * 10, Vector3.up);
            }
            else
            {
                // No smoothing here: position snaps to the anchor each frame.
                newPosition = target.position;
                if(_focusedMotor.InsideVehicle != null && _perspective == EPerspective.FirstPerson)
                {
                    // In a vehicle the input look is applied relative to the vehicle anchor's
                    // rotation.
                    newRotation = target.rotation * camLookVector;
                }
                else
                {
                    newRotation = _perspective == EPerspective.FirstPerson ? camLookVector : target.rotation;
                }
            }
        }

        // Obstruction check
        if (_perspective != EPerspective.FirstPerson && !RagdollFocus)
        {
            // Rays start at the first-person anchor, so clipping pulls the camera toward the
            // character's head position.
            var from = _firstPersonTransform.position;
            var to = newPosition;
            var requiredDistance = Vector3.Distance(from, to);
            Vector3 tr = newRotation * Vector3.right;
            Vector3 tu = newRotation * Vector3.up;
            int layer = (int)LayerMaskManager.TerrainConstructionsMachines;
            // Four rays aim at corner offsets around the desired position and reach
            // CollisionOffset past it; the nearest hit, less CollisionOffset and never below 0,
            // becomes the allowed distance.
            Physics.Raycast(from, to + (tr * FrastrumBaseWidth + tu * FrustrumBaseHeight) - from, out hit, requiredDistance + CollisionOffset, layer);
            float justClippingDistance = requiredDistance;
            if (hit.collider != null)
                justClippingDistance = Mathf.Max(0, hit.distance - CollisionOffset);
            Physics.Raycast(from, to - (tr * FrastrumBaseWidth - tu * FrustrumBaseHeight) - from, out hit, requiredDistance + CollisionOffset, layer);
            if (hit.collider != null)
                justClippingDistance = Mathf.Clamp(hit.distance - CollisionOffset, 0, justClippingDistance);
            Physics.Raycast(from, to + (tr * FrastrumBaseWidth - tu * FrustrumBaseHeight) - from, out hit, requiredDistance + CollisionOffset, layer);
            if (hit.collider != null)
                justClippingDistance = Mathf.Clamp(hit.distance - CollisionOffset, 0, justClippingDistance);
            Physics.Raycast(from, to - (tr * FrastrumBaseWidth + tu * FrustrumBaseHeight) - from, out hit, requiredDistance + CollisionOffset, layer);
            if (hit.collider != null)
                justClippingDistance = Mathf.Clamp(hit.distance - CollisionOffset, 0, justClippingDistance);
            // Moving outward is eased at 8 times deltaTime per frame, while moving inward applies
            // at once.
            if (_lastClippedDistance < justClippingDistance)
            {
                justClippingDistance = Mathf.Lerp(_lastClippedDistance, justClippingDistance,
                    8f * Time.deltaTime);
            }
            // Example: required 4, hit at 2.2, offset 0.2 gives 2.0, placing the camera halfway
            // from the anchor to the desired point.
            if (justClippingDistance < requiredDistance)
            {
                _lastClippedDistance = justClippingDistance;
                newPosition = Vector3.Lerp(from, to, _lastClippedDistance/requiredDistance);
            }
        }

        // This smoothly adjusts the camera if an absolute jump
        if (_smoothTimeLeft > 0)
        {
            // Blend weight runs from 0 at 0.5 s left to 1 at 0 s; at 0.25 s left, SmoothStep of
            // 0.5 gives 0.5.
            float smoothAmount = Mathf.SmoothStep(0, 1f, 1 - _smoothTimeLeft * 2);
            newPosition = Vector3.Lerp(_smoothStartPosition, newPosition, smoothAmount);
            newRotation = Quaternion.Lerp(_smoothStartRotation, newRotation, smoothAmount);
        }

        // Update transform after correcting for collisions
        _transform.rotation = newRotation;
        _transform.position = newPosition;
        Vector3 forw = WorldCamera.transform.forward;
        // Unity reports pitch from 0 to 360; values of 270 and above tilt upward.
        var flatten = WorldCamera.transform.eulerAngles.x;
        // Upward tilt becomes 360 minus the angle, for example 300 gives 60.
        if (flatten >= 270)
        {
            flatten -= 270;
            flatten = 90 - flatten;
        }
        else
        {
            // Downward tilt past the limit fades toward 0; with limit 30, 45 gives 22.5 and 60
            // gives 0, then the sign is flipped.
            if (flatten > TreeBillboardAngleLimit)
            {
                flatten = Mathf.Lerp(flatten, 0, flatten / TreeBillboardAngleLimit - 1);
            }
            flatten *= -1;
        }
        // Forward is scaled by pitch over 90, so 60 degrees upward gives two thirds of forward.
        forw *= flatten / 90.0f;
        Shader.SetGlobalVector("_AfsBillboardCameraForward", new Vector4(forw.x, forw.y, forw.z, 1.0f));
    }

    /// <summary>
    /// Change focus to ragdoll when the target has died
    /// </summary>
    /// <param name="newDoll">Doll to focus on</param>
    public void FocusRagdoll(GameObject newDoll)
    {
        // The camera jumps to the third-person anchor pose and both springs are seeded from it, so
        // they resume from this pose once ragdoll focus ends.
        RagdollFocus = true;
        _ragdollObject = newDoll.GetComponentInChildren<CamPosition>().transform;
        _transform.position = _thirdPersonTransform.position;
        _transform.rotation = _thirdPersonTransform.rotation;
        RotationSpring.CurrentValue = _transform.rotation*Vector3.forward;
        ThirdPersonPositionSpring.CurrentValue = _transform.position;
        
    }

    /// <summary>
    /// Stop ragdoll focus when spawned again
    /// </summary>
    /// <param name="target"></param>
    public void FocusPlayer(GameObject target)
    {
        // Only clears the flag; the anchors cached by the last SetTarget stay in use.
        RagdollFocus = false;
    }

    public void HandleJumpNicely()
    {
        // Records the current pose as the start of a 0.5 second blend toward the newly computed
        // pose.
        _smoothTimeLeft = 0.5f;
        _smoothStartPosition = _transform.position;
        _smoothStartRotation = _transform.rotation;
    }
}
