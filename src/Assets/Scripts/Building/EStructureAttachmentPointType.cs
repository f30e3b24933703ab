/// <summary>
/// Kinds of structure attachment point, with Disabled as the default zero value.
/// </summary>
public enum EStructureAttachmentPointType
{
    Disabled,
    RemovalPoint,
    SeedItemHandle
}
