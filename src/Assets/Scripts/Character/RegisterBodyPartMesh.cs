/*
 * A character body part registers itself with CharacterMeshManager, then is shown with a material
 * variant or hidden through DisabledTransformStore. Register must run before Enable, because it
 * caches the renderer and the default material.
 */
using UnityEngine;

public class RegisterBodyPartMesh : MonoBehaviour
{
    public ECharacterMeshBodyPart BodyPart;
    public ECharacterMeshBodyPartItem ItemCode;
    public Material[] MaterialVariants;

    public bool IsDefaultItem;

    private Renderer _renderer;

    private Material DefaultMaterial;
    public int MaterialIndex = 0;
    public bool IsBaseSkin;

    public void Register(CharacterMeshManager inputs)
    {
        _renderer = GetComponent<Renderer>();
        inputs.RegisterBodyPartConfig(this, IsDefaultItem);
        enabled = false;
        DefaultMaterial = _renderer.sharedMaterial;
    }

    /// <summary>
    /// Any index at or past the variant count falls back to the default material and records 0. For
    /// example, with 2 variants, index 5 gives the default.
    /// </summary>
    public void Enable(int materialVariant)
    {
        if (materialVariant < MaterialVariants.Length)
        {
            _renderer.sharedMaterial = MaterialVariants[materialVariant];
            MaterialIndex = materialVariant;
        }
        else
        {
            _renderer.sharedMaterial = DefaultMaterial;
            MaterialIndex = 0;
        }

        Singleton<DisabledTransformStore>.Instance.RestoreTransform(transform);
    }

    public void Disable()
    {
        Singleton<DisabledTransformStore>.Instance.StoreTransform(transform);
    }
}
