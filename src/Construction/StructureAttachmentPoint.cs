/// <summary>
/// Holds one structure's accumulated weight for a rotation key at a cell. ConstructionManager
/// treats a Count at or above Threshold (8) as active for proximity.
/// </summary>
public class StructureAttachmentPoint
{
	public const byte Threshold = 8;

	public IStructureManager Structure;
	public sbyte RotationKey;
	public byte Count;
}
