/*
 * Moves a capsule-shaped character by hand with physics queries instead of a built-in controller.
 * Move first calls GroundCast to find a floor below the feet and snap height onto it, then runs up
 * to NumBumps capsule sweeps through FixCapsuleCast, stopping at each hit and clipping velocity
 * against the planes touched so far so the character slides along walls and into creases. After
 * sweeping, overlap checks push the lower sphere out of geometry or, failing that, fall back to
 * the starting position. _point1 and _point2, the upper and lower sphere centres relative to the
 * transform, are set by CalculateCapsulePoints and used by every query, so it and the cached
 * transform must be set before Move.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharacterControllerFast : NetworkEntityComponentBase
{
    public float Radius = 0.5f;   
    public float StepRadiusIncrease = 0.2f;
    public float StepHeight = 0.1f;
    /// <summary>
    /// Distance each sweep starts behind the capsule, so geometry already touching at the start is
    /// still reported; FixCapsuleCast subtracts it from the hit distance.
    /// </summary>
    public float OvershootAmount = 0.5f;
    public Vector3 Center = new Vector3(0, 0.93f, 0);
    public float Height = 1.7f;
    public float GroundCastOffset = 0.2f;
    /// <summary>
    /// Upper limit on sweep-and-slide iterations per Move; once reached, any remaining time is not
    /// travelled.
    /// </summary>
    public int NumBumps = 4;
    /// <summary>
    /// How far below the foot line a ledge probe may land and still count as ground.
    /// </summary>
    public float PullDownOffset = 0.2f;

    private Transform _transform;
    private Vector3 _point1;
    private Vector3 _point2;

    private Vector3 _gizmoLoc;
    private Vector3 _gizmoLoc2;
    /// <summary>
    /// Normals of surfaces hit during the current Move, so velocity can be clipped against all of
    /// them together.
    /// </summary>
    private List<Vector3> _hitPlanes;

    public CharacterControllerFast()
    {
        _hitPlanes = new List<Vector3>(20);
    }

    private void Start()
    {
        _transform = transform;
    }

    private void OnDrawGizmosSelected()
    {
        // Recomputes the points so the gizmos follow inspector edits; the two spheres are at
        // positions last recorded by GroundCast.
        CalculateCapsulePoints();
         Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(_gizmoLoc, Radius);
        Gizmos.color = Color.blue;
        Gizmos.DrawWireSphere(_gizmoLoc2, Radius + StepRadiusIncrease);
      
    }

    protected override void NetworkStart()
    {
        base.NetworkStart();
        // Caches the transform and capsule points that Move relies on.
        _transform = transform;
        CalculateCapsulePoints();
    }

    public void CalculateCapsulePoints()
    {
        // With the defaults Center 0.93, Height 1.7 and Radius 0.5, the upper centre is at 0.93 +
        // 0.85 - 0.5 = 1.28 and the lower at 0.93 - 0.85 + 0.5 = 0.58.
        _point1 = Center + new Vector3(0, Height / 2f + -Radius, 0);
        _point2 = Center + new Vector3(0, -Height / 2f + Radius, 0);
    }


    public Vector3 Move(Vector3 velocity, float deltaTime, out bool IsGrounded, out Vector3 groundPlane)
    {
        // Shrinks the final overlap spheres by 1 cm so resting flush against a surface is not
        // counted as penetration.
        const float SkinThickness = 0.01f;

        float remainingTime = deltaTime;
        LayerMask LayerMask = LayerMaskManager.PlayerMoveFast;

        var currentPosition = _transform.position;
        //hit check

        float hitPoint;
        // GroundCast reports contact, the floor normal (up when nothing qualifies) and the floor's
        // world height.
        IsGrounded = GroundCast(currentPosition, velocity, out groundPlane, out hitPoint, LayerMask);        

        var height = hitPoint;

        if (IsGrounded)
        {
            // The foot line is y + lower centre - Radius - GroundCastOffset. When it is more than
            // 0.1 from the floor and the character is not rising, y is set so the foot line sits
            // on the floor; with defaults the foot line is y - 0.12, so a floor at 3.0 puts y at
            // 3.12.
            if (Math.Abs((currentPosition.y + (_point2.y - Radius - GroundCastOffset)) - height) > 0.1f && velocity.y <= 0)
            {
                currentPosition = new Vector3(currentPosition.x, height - (_point2.y - Radius - GroundCastOffset),
                    currentPosition.z);
            }
        }

        if (IsGrounded)
        {
            // Falling onto a floor above the foot line clips the velocity against the ground plane
            // so the sweeps do not drive into it.
            if (velocity.y < 0 && height > currentPosition.y + (_point2.y - Radius - GroundCastOffset + 0.01f))
            {
                _hitPlanes.Add(groundPlane);
                velocity = velocity.QuakeClip(groundPlane, 1);
            }          
        }
       
        float vLenLeft = 0f;

        _hitPlanes.Clear();

        if (velocity == Vector3.zero)
            return Vector3.zero;

        // Each bump sweeps for the remaining time: a miss moves the full way and ends the loop, a
        // hit advances to the contact and keeps the unused share of time.
        for (int bumpCount = 0; bumpCount < NumBumps; bumpCount++)
        {
            var moveVector = velocity*remainingTime;
            var magnitude = moveVector.magnitude;

            
            var destinationUnitVector = moveVector/magnitude;


            RaycastHit hit;
            float percentTravelled;

            if (FixCapsuleCast(currentPosition + _point1, currentPosition + _point2, Radius, destinationUnitVector, out hit,
                magnitude, LayerMask))
            {
                // Example: a 2 unit move hitting at 0.5 travels 25 percent, leaving 75 percent of
                // the remaining time. The distance can be negative, down to -2 * Radius, when
                // already overlapping, which moves the capsule back.
                percentTravelled = hit.distance/magnitude;
            }
            else
            {
                currentPosition += moveVector;
                break;
            }


            currentPosition += moveVector*percentTravelled;
            remainingTime -= remainingTime*percentTravelled;

            int i;
            for (i = 0; i < _hitPlanes.Count; i++)
            {
                // A normal within about 8 degrees of one already hit is the same surface again;
                // adding the normal to velocity pushes away from it instead of clipping again.
                if (Vector3.Dot(hit.normal, _hitPlanes[i]) > 0.99f)
                {
                    velocity += hit.normal;
                    break;
                }
            }

            if (i < _hitPlanes.Count)
            {
                continue;
            }

            _hitPlanes.Add(hit.normal);

            // Finds the first plane that velocity runs into (dot below 0.1) and clips against it,
            // then tests the result against every other plane.
            for (i = 0; i < _hitPlanes.Count; i++)
            {
                var vel = Vector3.Dot(velocity, _hitPlanes[i]);

                if (vel >= 0.1f)
                    continue;

                if (-vel > vLenLeft)
                {
                    // for friction
                    vLenLeft = -vel;
                }

                // Determine the velocity which is parallel to the wall. This is done
                // by removing the normal force from the velocity.  This way the player
                // will slide along the wall.
                var v = velocity.QuakeClip(_hitPlanes[i], 1.001f);

                for (int j = 0; j < _hitPlanes.Count; j++)
                {
                    if (j == i) continue;

                    // Planes the clipped velocity already moves away from are skipped; others clip
                    // it again.
                    if (Vector3.Dot(v, _hitPlanes[j]) >= 0.1f) continue;

                    v = v.QuakeClip(_hitPlanes[j], 1.001f);

                    // If the second clip turned velocity back into the first plane, the character
                    // is in a crease: motion is limited to the line where both planes meet,
                    // keeping only the original velocity's share along it.
                    if (Vector3.Dot(v, _hitPlanes[i]) < 0)
                    {
                        var dir = Vector3.Cross(_hitPlanes[i], _hitPlanes[j]);
                        dir.Normalize();
                        var scale = Vector3.Dot(dir, velocity);
                        v = dir*scale;

                        // A third plane that the crease direction also runs into leaves no free
                        // direction, so the character stops where it is and returns zero.
                        for (int k = 0; k < _hitPlanes.Count; k++)
                        {
                            if (k == i || k == j) continue;
                            if (Vector3.Dot(v, _hitPlanes[k]) >= 0.1f) continue;

                            // Velocity can't be travelled
                            velocity = new Vector3();
                            SetPosition(currentPosition);
                            return velocity;
                        }
                    }
                }

                // Only the first plane velocity runs into is handled per bump; the result drives
                // the next sweep.
                velocity = v;
                break;
            }
        }

        var hit1 = Physics.CheckSphere(currentPosition + _point1, Radius - SkinThickness, LayerMask);
        var hit2 = Physics.CheckSphere(currentPosition + _point2, Radius - SkinThickness, LayerMask);

        if (hit1 || hit2)
        {
            var p2 = currentPosition + _point2;
            RaycastHit hit;
         
            // Probes 18 horizontal directions 20 degrees apart with a short sphere cast starting
            // 0.2 behind the lower sphere; the first hit places the lower sphere exactly Radius
            // from the hit point, pushing the capsule out.
            for (int i = 0; i < 360; i += 20)
            {
                var direction = Quaternion.AngleAxis(i, Vector3.up)* Vector3.forward;
               

                if (Physics.SphereCast(p2 - direction*0.2f, Radius, direction, out hit, 0.2f, LayerMask))
                {
                 
                    currentPosition = hit.point + (p2 - hit.point).normalized*Radius - _point2;
                    Debug.Log("correcting " + hit.distance);
                    break;
                }
            }

           
            hit1 = Physics.CheckSphere(currentPosition + _point1, Radius - SkinThickness, LayerMask);
            hit2 = Physics.CheckSphere(currentPosition + _point2, Radius - SkinThickness, LayerMask);

            // Still overlapping after the push, the move is abandoned and the transform keeps the
            // position it had before Move.
            if (hit1 || hit2)
            {
                DebugHelper.Dump("Still Hit", DumpType.Warning, DebugLoggingLevel.High);
                currentPosition = _transform.position;
            }
        }
        SetPosition(currentPosition);

        // The clipped velocity is returned, so callers carry wall slides into the next step.
        return velocity;
    }

    /// <summary>
    /// Fixed answers: ground material is dirt, ground velocity is zero, and SetHeight changes
    /// nothing.
    /// </summary>
    public EMaterialType GetGroundedMaterial()
    {
        return EMaterialType.Dirt;
    }

    public Vector3 GetGroundVelocity()
    {
        return Vector3.zero;
    }

    public void SetHeight(float p)
    {
     
    }

    private bool GroundCast(Vector3 currentPosition, Vector3 motorDirection, out Vector3 groundPlane, out float hitPoint, int mask)
    {
        // Sweeps a sphere widened by StepRadiusIncrease from StepHeight + 2 * Radius above the
        // lower capsule sphere, reaching StepHeight + 6 * Radius down.
        var castOrigin = currentPosition + _point2 + Vector3.up*(StepHeight + 2*Radius);
        _gizmoLoc = _transform.position + _point2;
        _gizmoLoc2 = castOrigin + Vector3.down*(StepHeight + Radius* 4);
        RaycastHit hit;

        groundPlane = Vector3.up;
        hitPoint = 0;

        var positionY = currentPosition.y + _point2.y - Radius - GroundCastOffset;
        // Check if we hit something to the ground first
        if (Physics.SphereCast(castOrigin, Radius + StepRadiusIncrease, Vector3.down, out hit,
            StepHeight + (Radius * 6), mask))
        {

            // A contact more than StepHeight above the foot line is retried with a narrower,
            // shorter sweep so an edge beside the capsule is not taken as ground; if that misses,
            // there is no ground.
            if (hit.point.y > positionY + StepHeight)
            {
                if (!Physics.SphereCast(castOrigin, Radius - StepRadiusIncrease, Vector3.down, out hit,
                   StepHeight + (Radius * 4), mask))
                {
                    return false;
                }
            }
           

            // Near-flat ground (normal.y above 0.99) at or above the foot line is taken directly.
            if (hit.normal.y > 0.99f)
            {
                if (hit.point.y >= currentPosition.y + _point2.y - Radius - GroundCastOffset)
                {
                    groundPlane = hit.normal;
                    hitPoint = hit.point.y;
                    return true;
                }
            }

            //Cast out down from our weird point to see if we are on a ledge or a bump
            var direction = new Vector3(hit.point.x - castOrigin.x, 0, hit.point.z - castOrigin.z);
            // Normalizing a zero-length vector leaves it zero, so a contact straight below the
            // centre drops the probe on the contact itself.
            direction.Normalize();

            RaycastHit pullDownHit;
            // A ray dropped from 1 above a point 0.1 past the contact, against that collider only,
            // tells a ledge from a slope.
            if (hit.collider.Raycast(new Ray(hit.point + (direction*0.1f) + Vector3.up, Vector3.down), out pullDownHit, 1.5f))
            {
                // The probed surface must be walkable (normal.y above 0.7, roughly 45 degrees) and
                // no more than PullDownOffset below the foot line.
                if (pullDownHit.normal.y > 0.7f)
                {
                    if (pullDownHit.point.y >= positionY - PullDownOffset)
                    {
                        // Matching normals mean one continuous slope, so height is the lowest
                        // point of the swept sphere: origin minus hit distance minus its radius,
                        // e.g. 2.0 - 1.2 - 0.7 = 0.1. Otherwise the probed surface's normal and
                        // height are used.
                        if (Math.Abs(hit.normal.y - pullDownHit.normal.y) < 0.05f)
                        {
                            float finalHitPoint = (castOrigin.y + (-hit.distance) - (Radius + StepRadiusIncrease));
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

            // Fallback: any walkable contact at or above the foot line counts as ground.
            if (hit.normal.y > 0.7f)
            {
                if (hit.point.y >= currentPosition.y + _point2.y - Radius - GroundCastOffset)
                {
                    groundPlane = hit.normal;
                    hitPoint = hit.point.y;
                    return true;
                }

            }
        }
        return false;
    }

    /// <summary>
    /// A capsule cast alone can miss thin things like poles or antennas.
    /// So the capsule is cast first, and if it misses, a sphere cast from the lower
    /// part of our capsule follows, which will hit poles.
    /// If either hits, we consider it a hit against our capsule.
    /// </summary>
    private bool FixCapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 directionUnitVector, out RaycastHit castHit,
        float distance, int mask)
    {
        // Both casts start OvershootAmount back and travel that much further; the overshoot is
        // taken off the hit distance, which is clamped to no less than -2 * radius.
        var overshootVector = directionUnitVector*(-OvershootAmount);

        // When the capsule cast hits, the && stops there and its hit is kept; otherwise castHit
        // comes from the sphere cast.
        if (!Physics.CapsuleCast(point1 + overshootVector, point2 + overshootVector, radius, directionUnitVector,
                out castHit, distance + OvershootAmount, mask)
            && !Physics.SphereCast(point2 + overshootVector, radius, directionUnitVector, out castHit,
                distance + OvershootAmount, mask))
        {
            return false;
        }

        castHit.distance = Mathf.Max(castHit.distance - OvershootAmount, (-radius*2));
        return true;
    }

    private void SetPosition(Vector3 newPosition)
    {
        _transform.position = newPosition;
    }
}
