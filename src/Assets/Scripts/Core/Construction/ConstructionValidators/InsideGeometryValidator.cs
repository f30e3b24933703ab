/*
 * Rejects placement whenever PhysicsHelpers.IsInRock reports the object's position as inside rock.
 */
using UnityEngine;

public class InsideGeometryValidator : ConstructionPrefabValidatorBase
{
    public override bool IsValid()
    {
        return !PhysicsHelpers.IsInRock(transform.position, false);
    }
}
