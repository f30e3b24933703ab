/*
 * Tracks which usable objects a player is touching on the server. Think casts a ray from the
 * first-person camera pivot or the third-person camera position. It starts touching any usable it
 * hits that passes a range or line-of-sight check. Looking away does not end a touch: SlowUpdate
 * ends touches on destroyed objects or on ones beyond 8 units, and being in a vehicle, dead or
 * emoting ends all of them. A set holds the touched objects, so StartTouch is sent only once per
 * touch.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Core;
using UnityEngine;
using uLink;

public class WorldItemInteractServer : SlowUpdater
{
    private const float TOUCHING_BREAK_DIST = 8.0f;
    public const float INTERACTION_RAYCAST_DIST = 10.0f;
    public const float INTERACTION_EYESIGHT_DIST = 3.0f;

    private Transform _camTransform;
    private readonly HashSet<IUsable> _currentlyTouching;
    public PlayerIdentity OwnerIdentity;
    private Transform _thirdPersonCamPos;
    private CharacterMotorSimple _character;
    private PlayerStatManager _playerStatManager;
    public uLink.NetworkPlayer Owner;
    private readonly List<IUsable> _unTouchBuffer;
    private Emotes.EmoteManagerServer _emoteManager;

    public Vector3 LookDirection
    {
        get
        {
            return _camTransform.TransformDirection(Vector3.forward);
        }
    }

    public WorldItemInteractServer()
    {
        _currentlyTouching = new HashSet<IUsable>();
        _unTouchBuffer = new List<IUsable>();
    }

    public void Awake()
    {
        _camTransform =
            GetComponentInChildren<CamPivot>().gameObject.transform;
        _thirdPersonCamPos = GetComponentInChildren<CamPosition>().transform;
        _character = GetComponent<CharacterMotorSimple>();
        _playerStatManager = GetComponent<PlayerStatManager>();
        _emoteManager = GetComponent<Emotes.EmoteManagerServer>();
    }

    public override void NetworkStart()
    {
        Owner = networkView.owner;
    }

    public void Think(ref InputControls _input)
    {
        CheckVicinity();
    }

    public void CheckVicinity()
    {
        // While the player is in a vehicle, dead, emoting or leaving an emote, nothing can be
        // touched, so every current touch ends.
        if (_character.InsideVehicle != null
            || _playerStatManager.Dead
            || _emoteManager.CurrentlyEmoting
            || _emoteManager.CurrentlyExiting)
        {
            BreakAllTouch();
            return;
        }

        Vector3 direction;
        Vector3 position;
        if (_character.State.Perspective == EPerspective.FirstPerson)
        {
            direction = _camTransform.rotation * Vector3.forward;
            position = _camTransform.position;
        }
        else
        {
            direction = _thirdPersonCamPos.rotation * Vector3.forward;
            position = _thirdPersonCamPos.position;
        }

        RaycastHit hit;
        
        var mask = LayerMaskManager.Interactions;

        if (Physics.Raycast(position, direction, out hit, INTERACTION_RAYCAST_DIST, mask))
        {
            var usable = GetUsableInterface(hit.transform);
            if (usable != null)
            {
                // Third person needs a second ray from the camera pivot, up to 3 units long, to
                // reach the same collider. First person instead needs the hit to lie within
                // sqrt(9.5), about 3.08 units, of the pivot.
                if (_character.State.Perspective == EPerspective.FirstPerson ||
                    EyesightCheck(_camTransform.position, hit.point, hit.collider, mask))
                {
                    if (_character.State.Perspective ==
                        EPerspective.ThirdPerson ||
                        (hit.point - _camTransform.position).sqrMagnitude <
                        9.5f)
                        BeginTouch(usable);
                }
            }
        }
    }

    private IUsable GetUsableInterface(Transform trans)
    {
        // Tries BaseUsableDevice first, then UsableRedirectServer.
        IUsable usable = BaseUsableDevice.GetByTransform(trans);
        if (usable == null)
        {
            usable = UsableRedirectServer.GetByTransform(trans);
        }
        return usable;
    }

    private void BeginTouch(IUsable usable)
    {
        // Keeps StartTouch from being sent again while the player keeps looking at the same
        // object.
        if (_currentlyTouching.Contains(usable))
            return;

        usable.StartTouch(this);
        _currentlyTouching.Add(usable);
    }

    public void BreakTouch(IUsable usable)
    {
        if (!_currentlyTouching.Contains(usable))
            return;

        _currentlyTouching.Remove(usable);
        // A destroyed object leaves the set without an EndTouch call.
        if (!usable.IsNullOrDestroyed())
            usable.EndTouch(this);
    }

    private void BreakAllTouch()
    {
        // Copying to a buffer first avoids changing the set while iterating it. Destroyed entries
        // are skipped here and removed by the final Clear.
        foreach (var usable in _currentlyTouching)
        {
            if (!usable.IsNullOrDestroyed())
                _unTouchBuffer.Add(usable);
        }

        for (int i = 0; i < _unTouchBuffer.Count; i++)
        {
            var usable = _unTouchBuffer[i];
            BreakTouch(usable);
        }
        _unTouchBuffer.Clear();
        _currentlyTouching.Clear();
    }

    private bool EyesightCheck(Vector3 origin, Vector3 target, Collider expected, int mask)
    {
        var difference = target - origin;
        var direction = difference.normalized;
   
        RaycastHit hit;

        if (Physics.Raycast(origin, direction, out hit, INTERACTION_EYESIGHT_DIST, mask))
        {
            // Succeeds only when the first collider on the ray is the one originally hit, so
            // anything in between blocks the touch.
            return hit.collider == expected;
        }

        return false;
    }

    public override float SlowUpdate(float tickSizes)
    {
        CheckDistanceBreakTouch();
        return INTERACTION_RAYCAST_DIST;
    } 

    private void CheckDistanceBreakTouch()
    {
        foreach (var usable in _currentlyTouching)
        {
            if (usable.IsNullOrDestroyed())
            {
                _unTouchBuffer.Add(usable);
                continue;
            }

            // Compares squared distances: beyond 8 units from the camera pivot (64 squared), the
            // touch ends.
            if (Vector3.SqrMagnitude((usable.GetPosition() - _camTransform.position)) > Mathf.Pow(TOUCHING_BREAK_DIST, 2.0f))
            {
                _unTouchBuffer.Add(usable);
            }
        }

        for (int i = 0; i < _unTouchBuffer.Count; i++)
        {
            var usable = _unTouchBuffer[i];
            BreakTouch(usable);
        }
        _unTouchBuffer.Clear();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        BreakAllTouch(); 
    }
}
