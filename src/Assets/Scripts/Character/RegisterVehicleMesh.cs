/*
 * Every paintable renderer gets the material the vehicle manager returns for its shared material.
 * If the code isn't None, the attachment is then registered at its slot and hidden. Hide and Show
 * have empty bodies.
 */
using UnityEngine;

public class RegisterVehicleMesh : MonoBehaviour
{
    public EVehicleAttachment AttachmentCode;
    public Renderer[] PaintableMaterials;
    public bool IsDefault;
    public int SlotMapping = -1;

    public void Register(VehicleAttachmentManager inputs)
    {
        for (int i = 0; i < PaintableMaterials.Length; i++)
        {
            PaintableMaterials[i].material = inputs.RegisterPaintableMaterial(PaintableMaterials[i].sharedMaterial);
        }

        // With a None code only paint materials are registered, and the component stays enabled.
        if (AttachmentCode != EVehicleAttachment.None)
        {
            inputs.RegisterMeshAttachment(this, AttachmentCode, SlotMapping, IsDefault);
            inputs.SetAttachmentVisible(AttachmentCode, false, SlotMapping);
            enabled = false;
        }
    }

    public void Hide()
    {
    }

    public void Show()
    {
    }
}
