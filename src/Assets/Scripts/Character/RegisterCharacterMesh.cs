/*
 * Registers this mesh with CharacterMeshManager under its attachment code and hides it at once. A
 * None code throws instead.
 */
using System;
using UnityEngine;

public class RegisterCharacterMesh : MonoBehaviour
{
    public ECharacterMeshAttachment AttachmentCode;

    private void Start()
    { }

    public void Register(CharacterMeshManager inputs)
    {
        if (AttachmentCode == ECharacterMeshAttachment.None)
        {
            throw new Exception("Register mesh script has no enum value");
        }
        inputs.RegisterMeshAttachment(this, AttachmentCode);
        inputs.SetAttachmentVisible(AttachmentCode, false);
        enabled = false;
    }
}
