/*
 * Trigger volume that marks a ladder. While a player's collider is inside, the player's
 * CharacterMotorSimple points at this ladder, and on exit the reference is cleared only if it
 * still points here. Start precomputes three things: the world-space normal, the platform height
 * in world Y, and a matrix that takes world points into a frame whose forward axis is the ladder
 * normal.
 */
using UnityEngine;

public class LadderCollider  : HurtMonoBehavior {

    public Vector3 Normal;
    [HideInInspector]
    public Matrix4x4 WorldToLadderSpaceMatrix;

    [HideInInspector]
    public float TransformedPlatformHeight;
    public float PlatformHeight = 3.0f;
    public float TargetWallOffset = 0.5f;
    [HideInInspector]
    public Vector3 TransformedNormal = Vector3.forward;

    public void Start ()
    {
        TransformedNormal = transform.TransformVector(Normal).normalized;
        TransformedPlatformHeight = transform.position.y + PlatformHeight;

        // Inverse of the look rotation toward Normal, so after the local transform a point along
        // Normal lands on +Z; e.g. Normal (1,0,0) maps local (1,0,0) to (0,0,1).
        var unrotatedMatrix = Matrix4x4.TRS(Vector3.zero, Quaternion.Inverse(Quaternion.LookRotation(Normal)), Vector3.one);

        WorldToLadderSpaceMatrix = unrotatedMatrix * transform.worldToLocalMatrix;
    }

    public void OnTriggerEnter(Collider hitCollider)
    {
        OnTriggerStay(hitCollider);
    }

    public void OnTriggerStay(Collider hitCollider)
    {
        // Colliders are expected on a child of the player object, so a collider without a parent
        // is ignored before the lookup.
        if(hitCollider.transform.parent == null)
            return;

        var playerStatManager = RefTrackedBehavior<PlayerStatManager>.GetByTransform(hitCollider.transform.parent);
        if (playerStatManager != null)
        {
            var player = playerStatManager.GetComponent<CharacterMotorSimple>();
            player.Ladder = this;
        }
    }

    public void OnTriggerExit(Collider hitCollider)
    {
        if(hitCollider.transform.parent == null)
            return;

        var playerStatManager = RefTrackedBehavior<PlayerStatManager>.GetByTransform(hitCollider.transform.parent);
        if (playerStatManager != null)
        {
            var player = playerStatManager.GetComponent<CharacterMotorSimple>();
            if(player.Ladder == this)
                player.Ladder = null;
        }
    }

    /// <summary>
    /// Recomputes the cached values so the editor view matches the current settings. It then draws
    /// the normal at the base, its reverse at platform height, and a magenta line at
    /// TargetWallOffset running from the ladder origin up to platform height.
    /// </summary>
    public void OnDrawGizmosSelected()
    {
        TransformedNormal = transform.TransformVector(Normal).normalized;
        TransformedPlatformHeight = transform.position.y + PlatformHeight;

        Matrix4x4 ladderToWorld = transform.localToWorldMatrix * Matrix4x4.TRS(Vector3.zero, Quaternion.LookRotation(Normal), Vector3.one);

        Debug.DrawRay(transform.position, transform.TransformVector(Normal).normalized);
        Debug.DrawRay(transform.position + PlatformHeight * Vector3.up, -transform.TransformVector(Normal).normalized);
        Debug.DrawLine(ladderToWorld.MultiplyPoint3x4(Vector3.forward * TargetWallOffset), ladderToWorld.MultiplyPoint3x4(new Vector3(0, PlatformHeight, TargetWallOffset)), Color.magenta);
    }
}
