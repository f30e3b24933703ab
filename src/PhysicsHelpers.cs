/*
 * Provides static physics queries: a door-blocking test through an oriented box overlap, and a
 * rock-containment test that counts collider surfaces crossed along a vertical line. IsInRock
 * reuses static ray, hit and buffer fields across calls, so calls must not overlap.
 */
using FixedPoint;
using System;
using System.Linq;
using System.Collections.Generic;
using uLink;
using UnityEngine;

public class PhysicsHelpers
{
    private static Ray _ray;
    private static RaycastHit _lastHit;
    /// <summary>
    /// Note this may not be accurate if the collider is currently also being pulled by non-replicated objects
    /// (player vehicles?)
    /// </summary>
    /// <param name="doorCollider"></param>
    /// <param name="inflatedScale"></param>
    /// <returns></returns>

    public static bool IsDoorBlocked(BoxCollider doorCollider, Vector3 inflatedScale)
    {
        // Finds the world-space centre of the box collider: the local centre scaled by the lossy
        // scale, rotated, then offset by the transform's position.
        Vector3 oldScale =  doorCollider.transform.lossyScale;
        Quaternion rot = doorCollider.transform.rotation;
        Vector3 center = doorCollider.transform.position + rot * Vector3.Scale(doorCollider.center, oldScale);

        // Extents come from the collider size times inflatedScale alone, so inflatedScale must
        // carry any transform scale as well as any padding.
        return PlayerOrVehicleInBox(center, rot, Vector3.Scale(doorCollider.size, inflatedScale) / 2f);
    }

    public static bool PlayerOrVehicleInBox(Vector3 boxCenter, Quaternion boxRotation, Vector3 boxExtents)
    {
        DebugHelper.DrawCube(boxCenter, boxExtents, boxRotation, Color.magenta, 10);
        int mask = 537001984;
        // Returns true when any collider on the mask's layers overlaps the oriented box.
        return Physics.CheckBox(boxCenter, boxExtents, boxRotation, mask);
    }

    public static bool IsInRock(Vector3 position, bool debug = false)
    {
        _ray.origin = position;
        _ray.direction = Vector3.up;
        float distance = 5000;
        int outCount = 0;
        _expectedColliders.Clear();
        // This upward pass collects the colliders on the stake-validation layers above the point,
        // up to the 255 the buffer holds.
        int numHits = Physics.RaycastNonAlloc(_ray, _hitBuffer, distance, LayerMaskManager.OwnershipStakeValidation.value, QueryTriggerInteraction.Ignore);
        for (int hitidx = 0; hitidx < numHits; hitidx++) {
            _expectedColliders.Add(_hitBuffer[hitidx].collider);
        }

        if (_expectedColliders.Count > 0) {
            foreach (var collider in _expectedColliders) {
                _ray.origin = position;
                distance = 5000;
                // Casting against each collider alone finds all of its surfaces along the line.
                // Stepping 0.01 past each hit stops the same surface being hit again, and the
                // remaining distance shrinks to match.
                while (collider.Raycast(_ray, out _lastHit, distance)) {
                    if (debug) {
                        Debug.Log(string.Format("hit on way up @ {0}, hit {1}", _lastHit.point, _lastHit.transform.name), _lastHit.transform);
                        Debug.DrawLine(_lastHit.point, _lastHit.point + Vector3.up * -0.1f, Color.magenta, 30, true);
                    }
                    _ray.origin += Vector3.up * (_lastHit.distance + 0.01f);
                    distance -= _lastHit.distance + 0.01f;
                    outCount++;
                }    
            }
        }

        //now try a cast the other way just for time sake.
        _ray.origin = position + Vector3.up * 5000;
        _ray.direction = Vector3.down;
        distance = 5000;
        // Collider raycasts do not report a surface from inside the collider. A point inside a
        // rock therefore sees its top from above (in 1) but nothing going up (out 0). A point
        // below a rock sees the bottom going up and the top coming down, 1 each.
        int inCount = 0;
        _expectedColliders.Clear();

        // This second pass runs from 5000 units above down to the point and collects colliders
        // entered from above.
        numHits = Physics.RaycastNonAlloc(_ray, _hitBuffer, distance, LayerMaskManager.OwnershipStakeValidation.value, QueryTriggerInteraction.Ignore);

        for (int hitidx = 0; hitidx < numHits; hitidx++) {
            _expectedColliders.Add(_hitBuffer[hitidx].collider);
        }

        if (_expectedColliders.Count > 0) {
            if (debug) {
                Debug.Log(string.Format("missed {0} expected colliders, running explicit casts", _expectedColliders.Count));
            }
            foreach (var collider in _expectedColliders) {
                _ray.origin = position + Vector3.up * 5000;
                distance = 5000;
                while (collider.Raycast(_ray, out _lastHit, distance)) {
                    if (debug) {
                        Debug.Log(string.Format("hit on way down @ {0}, hit {1}", _lastHit.point, _lastHit.transform.name), _lastHit.transform);
                        Debug.DrawLine(_lastHit.point, _lastHit.point + Vector3.up * 0.1f, Color.cyan, 30, true);
                    }
                    _ray.origin += Vector3.down * (_lastHit.distance + 0.01f);
                    distance -= _lastHit.distance + 0.01f;
                    inCount++;
                }
            }    
        }

        if (debug) {
            Debug.Log(string.Format("rock check outCount:{0}, inCount:{1}", outCount, inCount));
        }
        //inCount - outCount = 1 means in a rock.
        //inCount - outCount = 0 means not

        return inCount != outCount;
    }


    /// <summary>
    /// Provides shared scratch space for IsInRock; hits beyond 255 per cast are dropped.
    /// </summary>
    private static RaycastHit[] _hitBuffer = new RaycastHit[255];
    private static HashSet<Collider> _expectedColliders = new HashSet<Collider>();

}
