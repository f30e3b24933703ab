/// <summary>
/// Holds one structure command as public fields with no logic; ECommandType tells whether the row
/// is a removal, an attachment or an update.
/// </summary>
public class StructureCommandBufferRow
{
	public enum ECommandType
	{
		Removal,
		Attachment,
		Update
	}

	public ECommandType CommandType;

	public long Cell;

	public byte LocalAttachmentIndex;

	public StaticConstructionAttachment Prefab;

	public sbyte RotationKey;

	public ushort Type;

	public AttachmentProperties Properties;
}
