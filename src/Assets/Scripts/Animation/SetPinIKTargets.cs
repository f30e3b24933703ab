/*
 * Makes the left hand follow a prop grip through a LimbIK solver, then turns two collar bones
 * toward their targets, all in LateUpdate after animation has posed the frame. GameManager's state
 * event supplies the focused player's animation inputs and hitbox history and sets _isInitialised.
 * Any state other than ClientReady clears that flag, and LateUpdate then does nothing. On the
 * server, the hitbox history is marked ready for writing after the hand pass.
 */
using System;
using System.Collections;
using RootMotion.FinalIK;
using UnityEngine;

public class SetPinIKTargets : MonoBehaviour
{
    public bool EnableLeftHandPin = true;
    public Transform BendGoalTransform;
    public Vector3 BendGoalOffset;

    public Transform PinTransform;
    public Transform PropTarget;
    public Transform Wrist;

    public Transform CollarL;
    public Transform CollarR;
    public Transform CollarLTarget;
    public Transform CollarRTarget;
    public Transform CollarUpVec;

    private CharacterAnimationInputs _animationInputs;
    private HitboxHistoryManager _hitboxHistoryManager;

    private bool _isInitialised;
    private LimbIK _trig;

    /// <summary>
    /// Disabling LimbIK here means its solver runs only through the explicit Update call in
    /// LateUpdate.
    /// </summary>
    private void Awake()
    {
        _trig = GetComponent<LimbIK>();
        _trig.Disable();

        Singleton<GameManager>.Instance.OnGameStateChange += OnGameStateChange;
    }

    private void OnGameStateChange(EGameState oldState, EGameState newState)
    {
        if (newState == EGameState.ClientReady)
        {
            var focusedPlayer = Singleton<GameManager>.Instance.FocusedPlayer;
            _animationInputs = focusedPlayer.GetComponent<CharacterAnimationInputs>();
            _hitboxHistoryManager = focusedPlayer.GetComponent<HitboxHistoryManager>();
            _isInitialised = true;
        }
        else
        {
            _isInitialised = false;
        }
    }

    private void LateUpdate()
    {
        if (!_isInitialised)
        {
            return;
        }

        // Weight is 1 only for weapon types 1 and 3 and 0 otherwise, so any other weapon turns
        // hand IK fully off.
        int weaponType = _animationInputs.GetWeaponType();

        ArrayList weapons = new ArrayList();
        weapons.Add(1);
        weapons.Add(3);
        ArrayList _pinnedWeapons = weapons;

        float weight = _pinnedWeapons.Contains(weaponType) ? 1f : 0f;

        if (EnableLeftHandPin)
        {
            _trig.solver.IKPositionWeight = weight;
            _trig.solver.IKRotationWeight = weight;

            // rotOffset turns the pin's orientation into the prop target's, and adding the rotated
            // wrist-to-pin offset to the target gives the wrist position that puts the pin on the
            // prop. With equal rotations it is identity, so the wrist moves by exactly the
            // pin-to-target distance.
            Quaternion rotOffset = PropTarget.rotation*Quaternion.Inverse(PinTransform.rotation);
            // The pre-solve wrist rotation is restored after the solve, so the solved arm keeps
            // the wrist orientation it had before the solve.
            Quaternion restoreQuat = Wrist.rotation;
            Vector3 offset = Wrist.position - PinTransform.position;
            Vector3 result = PropTarget.position + rotOffset*offset;
            Wrist.localScale.Scale(result);
            _trig.solver.IKPosition = result;
            _trig.solver.IKRotation = Wrist.rotation*rotOffset;


            //Do some stuff with bend goal
            _trig.solver.SetBendGoalPosition(BendGoalTransform.position + BendGoalTransform.rotation*BendGoalOffset, 1.0f);


            _trig.GetIKSolver().Update();

            Wrist.rotation = restoreQuat;
        }

        if (uLink.Network.isServer)
        {
            _hitboxHistoryManager.ReadyForWrite();
        }

        // Each collar looks at its target with CollarUpVec's left as up, then turns 90 degrees
        // about its new up axis. Only the two collars are null-checked here.
        if (CollarL != null && CollarR != null)
        {
            Quaternion newRotationLook;
            newRotationLook = CollarL.transform.rotation;
            newRotationLook.SetLookRotation(CollarLTarget.transform.position - CollarL.transform.position, CollarUpVec.rotation*Vector3.left);
            newRotationLook = Quaternion.AngleAxis(90, newRotationLook*Vector3.up)*newRotationLook;
            CollarL.transform.rotation = newRotationLook;

            newRotationLook = CollarR.transform.rotation;
            newRotationLook.SetLookRotation(CollarRTarget.transform.position - CollarR.transform.position, CollarUpVec.rotation*Vector3.left);
            newRotationLook = Quaternion.AngleAxis(90, newRotationLook*Vector3.up)*newRotationLook;
            CollarR.transform.rotation = newRotationLook;
        }
    }
}
