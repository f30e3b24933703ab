/*
 * Valid only when a downward ray starting one unit above the position hits a layer 21 collider
 * within 5 units, and the position is not inside rock.
 */
using UnityEngine;

public class OwnershipStakeValidator : ConstructionPrefabValidatorBase
{
    public override bool IsValid()
    {
        return Physics.Raycast(transform.position + Vector3.up, Vector3.down, 5f, 2<<20) && !PhysicsHelpers.IsInRock(transform.position, false);
    }
}
