using UnityEngine;

/// <summary>
/// Creatable as an asset from the editor menu. Its Mask defaults to layers 16, 21 and 22.
/// </summary>
[CreateAssetMenu(menuName = "Construction Prefab Config/Surface")]
public class SurfacePrefabConfiguration : ConstructionPrefabConfiguration
{
    /// <summary>
    /// The collision mask for raycasting surfaces to attach to.
    /// </summary>
    /// <remarks>
    /// WARING! This can cause mis-matched raycasts related to what is intersected with the camera, as a result, it is no longer
    /// included in the consistent raycast.
    /// </remarks>
    public LayerMask Mask = 1 << 16 | 1 << 21 | 1 << 22;
}
