/*
 * Rejects placement when an active object tagged "Drill" has a collider within ExclusionDistance
 * of this object. Awake allocates the collider buffer once and each IsValid call reuses it, so
 * Awake must run before validation.
 */
using UnityEngine;

public class ConstructionPrefabDrillValidator : ConstructionPrefabValidatorBase
{
    public EBiomePreset[] BiomeRestriction;
    public float ExclusionDistance = 10.0f;
    private Collider[] _colliders;

    public void Awake()
    {
        _colliders = new Collider[50];
    }

    public override bool IsValid()
    {
        return CheckProximity();
    }

    private bool CheckProximity()
    {
        // The buffer holds 50 entries, so at most 50 overlapping colliders are examined per call.
        int count = Physics.OverlapSphereNonAlloc(transform.position, ExclusionDistance, _colliders, 65536);
        for (int i = 0; i < count; i++)
        {
            if (_colliders[i] == null)
            {
                break;
            }
            if (_colliders[i].gameObject.tag == "Drill")
            {
                // Drills that are inactive in the hierarchy do not block placement.
                if (!_colliders[i].gameObject.activeInHierarchy)
                {
                    continue;
                }
                DebugHelper.Dump("Drill validation returned false", 324, DebugLoggingLevel.High);
                return false;
            }
        }
        return true;
    }
}
