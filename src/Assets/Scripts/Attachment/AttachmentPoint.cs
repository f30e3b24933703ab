/*
 * Describes a point where an attachment can join: its pose, weight, rotation flag and a type
 * stored by name. Type converts that name to and from a numeric id through
 * AttachmentPointTypeManager.
 */
using UnityEngine;

[System.Serializable]
public struct AttachmentPoint
{
    public Vector3 Position;
    public Quaternion Rotation;
    public byte Weight;

    public bool RotationAgnostic;

    public string TypeKey;

    public ushort Type
    {
        get
        {
            return AttachmentPointTypeManager.Get(TypeKey);
        }
        set { TypeKey = AttachmentPointTypeManager.Get(value); }
    }

    [DontStripAttribute]
    public override string ToString()
    {
        return string.Format("AttachmentPoint: {0}", AttachmentPointTypeManager.Get(Type));
    }
}
