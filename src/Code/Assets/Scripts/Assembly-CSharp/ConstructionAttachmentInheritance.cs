/*
 * Names an inherited attachment object, with flags selecting which of its settings are inherited.
 */
using System;

[Serializable]
public struct ConstructionAttachmentInheritance
{
    public ConstructionAttachmentBase InheritedObject;

    public bool VolumeScale;

    public bool AttachmentPoints;

    public bool LocalPoints;

    public bool Validation;
}
