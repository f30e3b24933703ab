/*
 * Records one attachment placed on a structure: prefab, placement, original mesh data, owner,
 * command row and runtime properties. It also applies armor-scaled damage to the attachment's
 * health.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class AttachmentData
{
    public StaticConstructionAttachment Prefab;
    public Vector3 AttachmentPosition;
    public Quaternion AttachmentRotation;
    public Vector3 ObjectPosition;
    public Quaternion ObjectRotation;
    public List<OriginalColliderMeshData> MeshColliderAttachments;
    public List<OriginalRenderMeshData> MeshRendererAttachments;
    public StructureManager Structure;
    public byte LocalAttachmentIndex;
    public StructureCommandBufferRow CommandRow;
    public AttachmentProperties Properties;

    public AttachmentData()
    {
        Properties = new AttachmentProperties();
    }

    /// <summary>
    /// Let s = Armor*armorMultiplier. The damage factor is 1 - 0.06s/(1+0.06|s|). Damage times that
    /// factor, divided by VolumeScale, is clamped to 0-100 percent and mapped onto 0-65535.
    /// Example: armor 10 and damage 20 with VolumeScale 1 give a factor of 0.625, so 12.5 percent,
    /// which removes 8191 health.
    /// </summary>
    public void DoDamage(float damage, float armorMultiplier = 1)
    {
        float armorStepValue = Prefab.ConstructionConfiguration.PhysicalProperties.Armor*armorMultiplier;
        float armorNormalised = Mathf.Clamp(1f - 0.06f*armorStepValue/(1f + 0.06f*System.Math.Abs(armorStepValue)), 0f, 5f);
        float doubleDamage = damage*armorNormalised / Prefab.ConstructionConfiguration.PhysicalProperties.VolumeScale;
        doubleDamage = Mathf.Clamp(doubleDamage, 0, 100);
        ushort effectiveDamage = (ushort)((doubleDamage / 100f) * ushort.MaxValue);

        // Health is set to zero here instead of subtracting, because the subtraction would wrap
        // the unsigned value.
        if (effectiveDamage > Properties.Health)
        {
            Properties.Health = 0;
        }
        else
        {
            Properties.Health -= effectiveDamage;
        }
    }
}
