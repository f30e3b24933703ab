/*
 * Validates placement with configured raycasts in arbitrary directions, each rotated with the
 * object. AddAttachment stores one restriction collection per attachment type, and IsValid picks
 * the one for CurrentFocusedType, throwing if that type was never added. Reset clears them all.
 * IsValid fails on the first required ray that misses, or on any ray that hits a layer outside its
 * ValidMask.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConstructionPrefabWorldCastValidator : ConstructionPrefabValidatorBase
{
    public Dictionary<ushort, WorldRaycastRestrictionCollection> CastConfiguration;

    public void Awake()
    {
        CastConfiguration = new Dictionary<ushort, WorldRaycastRestrictionCollection>();
    }

    public override void Reset()
    {
        CastConfiguration.Clear();
    }

    public override bool IsValid()
    {
        WorldRaycastRestrictionCollection config = CastConfiguration[CurrentFocusedType];

        if (config.WorldRaycastRestrictions == null || config.WorldRaycastRestrictions.Count == 0)
        {
            return true;
        }

        Vector3 origin = transform.position; 
        Quaternion rotation = transform.rotation;

        for (int i = 0; i < config.WorldRaycastRestrictions.Count; i++)
        {
            WorldRaycastRestriction restriction = config.WorldRaycastRestrictions[i];
            // Both the start position and the direction are given in local space and turned into
            // world space by the object's rotation.
            Vector3 pos = origin + rotation * restriction.LocalPosition;
            Vector3 dir = rotation * restriction.Direction;
            RaycastHit hit;
            
            bool health = Physics.Raycast(
                pos,
                dir,
                out hit,
                restriction.Length,
                (int) restriction.CollisionMask);
            
            if (!health)
            {
                // A miss fails placement only when the restriction is Required. Optional rays that
                // miss are skipped.
                if (!restriction.Required)
                {
                    continue;
                }
                Debug.DrawLine(pos, pos+dir, Color.red, 10.0f);
                return false;
            }

            // Any hit, even on an optional ray, must land on a layer whose bit is set in that
            // restriction's ValidMask.
            if ((int)restriction.ValidMask != ((int)restriction.ValidMask | (1 << hit.transform.gameObject.layer)))
            {
                Debug.DrawLine(pos, hit.point, Color.red, 10.0f);
                return false;
            }
        }

        return true;
    }

    public override void AddAttachment(IConstructionAttachment attachment)
    {
        CastConfiguration.Add(attachment.GetLocalAttachmentType(), attachment.GetValidationConfiguration().WorldRaycastRestrictions);
    }
}
