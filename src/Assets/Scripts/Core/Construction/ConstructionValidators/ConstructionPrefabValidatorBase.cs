/*
 * Shared base for construction validators. It holds the owning transform and the focused
 * attachment type that subclasses read in IsValid, and offers empty AddAttachment and Reset hooks
 * for subclasses that keep per-attachment configuration.
 */
using UnityEngine;

public abstract class ConstructionPrefabValidatorBase : HurtMonoBehavior, IConstructionPrefabValidator
{
    protected Transform OwnerTransform;
    protected ushort CurrentFocusedType;
    public abstract bool IsValid();

    public void SetOwner(Transform ownerPlayer)
    {
        OwnerTransform = ownerPlayer;
    }

    public virtual void AddAttachment(IConstructionAttachment attachment)
    {

    }

    public virtual void SetFocusedAttachmentType(ushort type)
    {
        CurrentFocusedType = type;
    }

    public virtual void Reset()
    {

    }
}
