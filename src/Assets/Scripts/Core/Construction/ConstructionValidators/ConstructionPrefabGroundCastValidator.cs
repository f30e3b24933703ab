/*
 * Checks that a construction rests on suitable ground by casting rays straight down from
 * configured points around it. AddAttachment stores one configuration per attachment type, and
 * IsValid picks the one for the base class's CurrentFocusedType. The focused type must already
 * have been added, or the dictionary lookup throws. Reset clears every stored configuration.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class GroundCastValidationConfiguration
{
    /// <summary>
    /// IsValid falls back to these masks when a configuration leaves its own mask at zero. 2
    /// &lt;&lt; 20 equals 1 &lt;&lt; 21, a mask with only layer 21 set.
    /// </summary>
    public static int DefaultCollideMask = (int) LayerMaskManager.TerrainAndConstructions;
    public static int DefaultValidMask = 2 << 20;

    /// <summary>
    /// These are local offsets from which the rays start. Each one is rotated with the object.
    /// </summary>
    public List<Vector3> Casts;
    public float BelowGroundTolerance;
    public float PositiveGroundCastDistance;
    public LayerMask CollideMask;
    public LayerMask ValidMask;
}

public class ConstructionPrefabGroundCastValidator : ConstructionPrefabValidatorBase
{
    public Dictionary<ushort, GroundCastValidationConfiguration> CastConfiguration;

    public void Awake()
    {
        CastConfiguration = new Dictionary<ushort, GroundCastValidationConfiguration>();
    }

    public override void Reset()
    {
        CastConfiguration.Clear();
    }

    public override bool IsValid()
    {
        // Throws KeyNotFoundException when no configuration was added for the focused type.
        GroundCastValidationConfiguration configuration = CastConfiguration[CurrentFocusedType];

        if (configuration.Casts == null || configuration.Casts.Count == 0)
        {
            return true;
        }

        Vector3 origin = transform.position;
        Quaternion rotation = transform.rotation;
        int failedCasts = 0;
        int passedCasts = 0;

        // A zero mask is replaced by the default and written back into the stored configuration
        // object, so later calls see the default as well.
        if ((int)configuration.CollideMask == 0)
        {
            configuration.CollideMask = (LayerMask)GroundCastValidationConfiguration.DefaultCollideMask;
        }

        if ((int)configuration.ValidMask == 0)
        {
            configuration.ValidMask = (LayerMask)GroundCastValidationConfiguration.DefaultValidMask;
        }

        // Each ray starts BelowGroundTolerance above its cast point and reaches
        // PositiveGroundCastDistance below it. For example, a tolerance of 0.5 and a distance of 2
        // give a ray 2.5 long, running from 0.5 above the point to 2 below it.
        float totalRayLength = configuration.PositiveGroundCastDistance + configuration.BelowGroundTolerance;

        for (int i = 0; i < configuration.Casts.Count; i++)
        {
            Vector3 localCastPosition = configuration.Casts[i];
            Vector3 castPosition = origin + rotation*localCastPosition + Vector3.up*configuration.BelowGroundTolerance;

            Debug.DrawLine(castPosition, castPosition + Vector3.down * totalRayLength, Color.white);

            RaycastHit hit;
            if (Physics.Raycast(
                castPosition, 
                Vector3.down, 
                out hit, 
                totalRayLength, 
                (int)configuration.CollideMask))
            {
                // Hits on layers outside ValidMask are skipped. OR-ing in the hit layer's bit
                // leaves the mask unchanged only when that bit was already set. A skipped or
                // missed cast counts as neither failed nor passed.
                if ((int)configuration.ValidMask != ((int)configuration.ValidMask | (1 << hit.transform.gameObject.layer)))
                {
                    continue;
                }

                Debug.DrawLine(castPosition, hit.point, Color.green);

                // Distance is measured from the raised start, so a hit at or beyond the tolerance
                // lies at or below the cast point and is counted as failed. A nearer hit lies
                // above the point and is counted as passed. A hit exactly at the tolerance counts
                // in both totals.
                if (hit.distance >= configuration.BelowGroundTolerance)
                {
                    failedCasts++;
                }

                if (hit.distance <= configuration.BelowGroundTolerance)
                {
                    passedCasts++;
                }
            }
        }

        // The result needs at least one failed cast and all casts but at most one counted. For
        // example, with 4 casts, 1 failed plus 2 passed gives true. With no failed cast the result
        // is always false.
        bool result = failedCasts >= 1 && failedCasts + passedCasts >= configuration.Casts.Count - 1;

        if (result == false) {
            DebugHelper.Dump("Groundcast Validation returned false", 248, DebugLoggingLevel.High);
        }

        return result;
    }

    public override void AddAttachment(IConstructionAttachment attachment)
    {
        CastConfiguration.Add(attachment.GetLocalAttachmentType(), attachment.GetValidationConfiguration().GroundCastConfiguration);
    }
}
