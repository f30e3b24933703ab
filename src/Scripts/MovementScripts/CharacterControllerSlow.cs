/*
 * Moves the character through Unity's CharacterController while doing its own ground detection,
 * step snapping and checks on the result. Move calls GroundCast to find a floor and its height,
 * builds a vertical offset that snaps the feet onto it when allowed, passes velocity times time
 * plus that offset to CharacterController.Move, then compares the actual displacement with the
 * requested velocity and restores the old position when it is too large. During that call
 * OnControllerColliderHit marks grounding and clips _velocity, which Move returns. GetMaterial
 * resolves the surface type of the last ground hit through terrain, structure attachments and a
 * per-component cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pathfinding;
using UnityEngine;

[RequireComponent(typeof(CharacterController))]
public class CharacterControllerSlow : NetworkEntityComponentBase, ICharacterControllerGrounded
{
    private Transform _transform;
    private CharacterController _characterController;
    /// <summary>
    /// Set by every GroundCast sweep that hits, even when no ground is reported;
    /// GetGroundedMaterial reads it.
    /// </summary>
    public HitInfo LastGroundedTouch;
    /// <summary>
    /// Cleared at the start of each Move and set when the controller touches a walkable surface
    /// during it.
    /// </summary>
    private bool _isGrounded;
    private Vector3 _velocity;

    /// <summary>
    /// Added to transform y to give the feet height used by ground checks.
    /// </summary>
    public float PositionToFeetYDistance;
    private float _radius;
    private Vector3 _lastHitLocation;
    /// <summary>
    /// Calls to skip while collisions are off before Move turns them back on.
    /// </summary>
    private int _countDown;
    /// <summary>
    /// Material per hit component, emptied on network start.
    /// </summary>
    private Dictionary<Component, EMaterialType> _materialCache;

    public float PullDownOffset = 0.2f;
    public float StepHeight = 0.5f;
    public float StepRadiusIncrease = 0.2f;
    /// <summary>
    /// Speed along the ground normal above which Move stops snapping and reports not grounded.
    /// </summary>
    public float MinLeavingVelocity = 5.0f;

    public float FootOffset = 0.1f;
    /// <summary>
    /// Units per second by which the measured speed on an axis may exceed the requested one before
    /// the move is undone.
    /// </summary>
    public float CorrectionMarginOfError = 5.0f;


    public CharacterControllerSlow()
    {
        _materialCache = new Dictionary<Component, EMaterialType>();
    }

    public void Awake()
    {
        _transform = transform;
        _characterController = GetComponent<CharacterController>();
        // Cached once, so later changes to the controller's radius do not reach GroundCast.
        _radius = _characterController.radius;
    }

    protected override void NetworkStart()
    {
        base.NetworkStart();
        _materialCache.Clear();
    }

    public float CurrentHeight
    {
        get { return _characterController.height; }
    }

    public Vector3 Move(Vector3 velocity, float deltaTime, out bool IsGrounded, out Vector3 groundPlane , bool snapToGround)
    {
        var currentPosition = _transform.position;
        _isGrounded = false;

        _velocity = velocity;        
        LayerMask LayerMask = LayerMaskManager.PlayerMoveSlow; 
        
        //hit check
        float hitPoint;
        IsGrounded = GroundCast(currentPosition, out groundPlane, out hitPoint,LayerMask);

        float height = hitPoint;

        // Velocity along the ground normal; positive values move away from the floor.
        var distanceToGround = Vector3.Dot(_velocity, groundPlane);
        var stepCheckOffset = Vector3.zero;

        // Feet height minus floor height, negative when the floor is above the feet. Example: feet
        // at 1.0 and floor at 1.3 give -0.3, within StepHeight 0.5, so the feet are lifted 0.3.
        var diff = currentPosition.y + PositionToFeetYDistance - height;

        if (snapToGround)
        {
            bool shouldBeLeaving = distanceToGround > MinLeavingVelocity;
            if (!shouldBeLeaving)
            {
                if (IsGrounded)
                {
                    if (diff < 0 && diff > -StepHeight)
                    {
                        stepCheckOffset = new Vector3(currentPosition.x, height - PositionToFeetYDistance, currentPosition.z) - currentPosition;
                        _velocity = _velocity.QuakeClip(groundPlane, 1.011f);
                    }
                }
                else
                {
                    // GroundCast returns false for walkable floor at or below the feet; one less
                    // than 0.1 below them pulls the feet down and counts as grounded. With no hit,
                    // height stays -9999 and diff is far too large to snap.
                    if (diff < 0.1f)
                    {
                        stepCheckOffset = new Vector3(currentPosition.x, height - PositionToFeetYDistance, currentPosition.z) - currentPosition;
                        _velocity = _velocity.QuakeClip(groundPlane, 1.011f);
                        IsGrounded = true;
                    }
                }
            }
            else
            {
                // Moving off the floor faster than MinLeavingVelocity cancels grounding and
                // snapping.
                IsGrounded = false;
            }
        }
        
        // While collisions are off, Move returns without moving: for a disabled controller each
        // time, otherwise for _countDown more calls, after which collisions are restored and the
        // move goes ahead.
        if (!_characterController.detectCollisions)
        {
            if (!_characterController.enabled)
            {
                return _velocity;
            }
            if (_countDown > 0)
            {
                _countDown--;
                return _velocity;
            }
           _characterController.detectCollisions = true;
        }
        
        // OnControllerColliderHit may clip _velocity during this call.
        _characterController.Move((_velocity*deltaTime) + stepCheckOffset);

        // server sanitizing 
        var newPosition = _transform.position;
        var delta = (newPosition - currentPosition);
        // Measured velocity with any upward snap removed, so a step-up is not counted as excess
        // speed; e.g. 0.1 in x over 0.02 s reads as 5 units per second.
        var changeYouShouldMake = (delta - Vector3.up*Mathf.Max(0, stepCheckOffset.y))/deltaTime;

        float margin = CorrectionMarginOfError;
        var couldBeCheater = false;

       
        // An axis whose measured speed exceeds the requested speed plus the margin undoes the
        // whole move; e.g. requested 3, margin 5, measured 9 is undone. The x test is skipped once
        // z has triggered.
        if (Mathf.Abs(changeYouShouldMake.z) > Mathf.Abs(_velocity.z) + margin)
        {
            _transform.position = currentPosition;
            couldBeCheater = true;
        }

        if (!couldBeCheater && Mathf.Abs(changeYouShouldMake.x) > Mathf.Abs(_velocity.x) + margin)
        {
            _transform.position = currentPosition;
            couldBeCheater = true;
        }

        // Only upward excess is tested on y. Clients undo it; the server keeps it only with 2
        // units of headroom and a clear path for all three rays.
        if (!couldBeCheater && changeYouShouldMake.y > Mathf.Abs(_velocity.y) + margin)
        {
            if (!uLink.Network.isServer)
            {
                _transform.position = currentPosition;
                _velocity.y = 0; 
            }
            else if (!CanStandUp(2))
            {
                _transform.position = currentPosition;
                _velocity.y = 0;
            }
            else if (!MoveWasLegal(currentPosition, newPosition))
            {
                _transform.position = currentPosition;
                _velocity.y = 0;
            }
        }
        // Set after every move that reaches the controller, so the next time collisions are off
        // Move waits two calls.
        _countDown = 2; //correct for some jitters

       
       
        return _velocity;
    }

    /// <summary>
    /// Casts three rays from the old position toward the new one at the capsule's bottom, centre
    /// and top heights, ignoring triggers; any hit marks the move illegal.
    /// </summary>
    private bool MoveWasLegal(Vector3 oldPos, Vector3 newPos)
    {
        LayerMask LayerMask = LayerMaskManager.PlayerMoveSlow;
        var direction = newPos - oldPos;
        float distance = direction.magnitude;
        // Holds half the controller height.
        float center = _characterController.height/2.0f;
        float ceiling = _characterController.center.y + center;
        float floor = _characterController.center.y - center;

        if (Physics.Raycast(oldPos + Vector3.up*floor,
                direction, distance, LayerMask, QueryTriggerInteraction.Ignore))
        {
            return false;
        }

        if (Physics.Raycast(oldPos + Vector3.up*(center + floor), direction, distance, LayerMask,
            QueryTriggerInteraction.Ignore))
        {
            return false;
        }

        if (Physics.Raycast(oldPos + Vector3.up*ceiling, direction, distance, LayerMask,
                            QueryTriggerInteraction.Ignore))
        {
            return false;
        }
        return true;
    }

    public EMaterialType GetGroundedMaterial()
    {
        if (LastGroundedTouch.Transform == null)
        {
            return EMaterialType.Dirt;
        }
        return GetMaterial(LastGroundedTouch); 
    }

    /// <summary>
    /// Keeps the capsule bottom FootOffset above the transform; e.g. height 1.8 with FootOffset 0.1
    /// gives centre 1.0 and bottom 0.1.
    /// </summary>
    public void SetHeight(float height)
    {        
        var centerHeight = ((height) / 2) + FootOffset;
        _characterController.height = height;
        _characterController.center = Vector3.up * (centerHeight);
    }

    /// <summary>
    /// Static buffer shared by every instance, holding up to 20 hits per query.
    /// </summary>
    private static RaycastHit[] _hitBuffer = new RaycastHit[20]; 

    /// <summary>
    /// Sweeps a sphere of the controller's radius upward from the capsule bottom for p minus one
    /// diameter, so the swept shape spans p; e.g. p 2 and radius 0.4 start 0.4 up, sweep 1.2 and
    /// reach 2.0.
    /// </summary>
    public bool CanStandUp(float p)
    {

      
        LayerMask LayerMask = LayerMaskManager.PlayerStandUp; 
       
        float staringY = _transform.position.y + _characterController.center.y -(_characterController.height/2);
        float staringX = _transform.position.x + _characterController.center.x;
        float staringZ = _transform.position.z + _characterController.center.z;

        float radius = _characterController.radius;

        var point = new Vector3(staringX, staringY + (radius), staringZ);
        

        var overlaps = Physics.SphereCastNonAlloc(point, radius, Vector3.up, _hitBuffer, 
            p - (radius * 2), LayerMask, QueryTriggerInteraction.Ignore);

        var self = gameObject;

        for (int i = 0; i < overlaps; i++)
        {
            // Hits on colliders on this same GameObject are ignored.
            if (_hitBuffer[i].collider.gameObject != self)
            {
                return false;
            }
        }

        return true;
    }

    public void EmptyMove()
    {
        _characterController.Move(Vector3.zero);
    }

    /// <summary>
    /// Unity calls this for contacts during CharacterController.Move; walkable ones (normal.y above
    /// 0.7) set _isGrounded, and every contact clips _velocity so Move returns a velocity that
    /// slides along what was hit.
    /// </summary>
    public void OnControllerColliderHit(ControllerColliderHit hit)
    {
        if (hit.normal.y > 0.7f)
        {
            if (!_isGrounded)
            {
                _isGrounded = true;
            }  
        }
        _velocity = _velocity.QuakeClip(hit.normal, 1);
    }

    /// <summary>
    /// Order: terrain material at the hit point, then the structure attachment's prefab material,
    /// then the cache, then a MaterialConfig found through GetComponentInAncestors, else dirt. Only
    /// the last two results are cached, keyed by the hit component.
    /// </summary>
    public EMaterialType GetMaterial(HitInfo hit)
    {
        TerrainSettingsManager terrain = TerrainSettingsManager.GetByTransform(hit.Transform);
        if (terrain != null)
        {
            return terrain.GetMaterialTypeAt(hit.Point);
        }

        var attachment = StructureManager.GetAttachment(hit);
        if (attachment != null)
        {
            return attachment.Prefab.GetMaterialType();
        }

        EMaterialType materialCached;
        if (_materialCache.TryGetValue(hit.Transform, out materialCached))
        {
            return materialCached;
        }

        MaterialConfig configMat = hit.Transform.transform.GetComponentInAncestors<MaterialConfig>();
        if (configMat != null)
        {
            _materialCache[hit.Transform] = configMat.Material;
            return (configMat.Material);
        }
        else
        {
            _materialCache[hit.Transform] = EMaterialType.Dirt;
            return EMaterialType.Dirt;  
        }
    }

    /// <summary>
    /// Sweeps a widened sphere down from StepHeight + 2 * radius + 1 above the transform; hitPoint
    /// starts at -9999 so a miss leaves Move nothing to snap to.
    /// </summary>
    private bool GroundCast(Vector3 currentPosition, out Vector3 groundPlane, out float hitPoint,
        int mask)
    {
        groundPlane = Vector3.up;
        hitPoint = -9999;

            var castOrigin = currentPosition + (Vector3.up*(StepHeight + (_radius*2) + 1));
         
           

            var positionY = currentPosition.y + PositionToFeetYDistance;
            RaycastHit hit;

            // Check if we hit something to the ground first
            if (Physics.SphereCast(castOrigin, _radius + StepRadiusIncrease, Vector3.down, out hit,
                StepHeight + (_radius*6), mask))
            {
                // Recorded before the narrow retry so a failed retry still leaves a ground touch
                // for material lookup.
                LastGroundedTouch = new HitInfo(hit);

                // A contact more than StepHeight above the feet is retried with a narrower sphere;
                // if that misses, there is no ground.
                if (hit.point.y > positionY + StepHeight)
                {
                    if (!Physics.SphereCast(castOrigin, _radius - StepRadiusIncrease, Vector3.down, out hit,
                        _radius*4 + 1, mask))
                    {
                        return false;
                    }                
                }

                LastGroundedTouch = new HitInfo(hit);

                if (hit.normal.y > 0.7f)
                {
                    if (hit.point.y <= currentPosition.y + PositionToFeetYDistance)
                    {
                        groundPlane = hit.normal;
                        hitPoint = hit.point.y;
                        // The false result sends Move to its not-grounded branch, which snaps the
                        // feet down when within 0.1.
                        return false; // Just say you don't touch the ground if it is low enough, move down will fix you up
                    }

                }

                //Cast out down from our weird point to see if we are on a ledge or a bump
                var direction = new Vector3(hit.point.x - castOrigin.x, 0, hit.point.z - castOrigin.z);
                direction.Normalize();

                RaycastHit pullDownHit;
                // Same ledge probe as above: a ray dropped 0.1 beyond the contact on that
                // collider; matching normals take the sphere's lowest point as height, differing
                // ones take the probed surface.
                if (hit.collider.Raycast(new Ray(hit.point + (direction*0.1f) + Vector3.up, Vector3.down), out pullDownHit, 1.5f))
                {
                    if (pullDownHit.normal.y > 0.7f)
                    {
                        if (pullDownHit.point.y >= positionY - PullDownOffset)
                        {
                            if (Math.Abs(hit.normal.y - pullDownHit.normal.y) < 0.05f)
                            {
                                var finalHitPoint = (castOrigin.y + (-hit.distance) - (_radius + StepRadiusIncrease));
                                groundPlane = hit.normal;
                                hitPoint = finalHitPoint;
                            }
                            else
                            {
                                groundPlane = pullDownHit.normal;
                                hitPoint = pullDownHit.point.y;
                            }
                            return true;
                        }
                    }
                }

                if (hit.normal.y > 0.7f)
                {
                    // Last, walkable ground at or above the feet is accepted as is.
                    if (hit.point.y >= positionY)
                    {
                        groundPlane = hit.normal;
                        hitPoint = hit.point.y;
                        return true;
                    }
                }
            }
        
        return false;
    }
}
