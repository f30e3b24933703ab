/// <summary>
/// Structure component that attaches, removes and invalidates attachment data, with batch mode and
/// a render cost.
/// </summary>
public interface IStructureComponent
{
	void RemoveAttachment(AttachmentData attachmentData);

	void AttachAttachment(AttachmentData attachmentData, StaticConstructionAttachment constructionAttachment);

	void InvalidateStructureProperties(AttachmentData dirtyAttachmentData);

	void SetBatchMode(bool isBatchMode);

	uint GetRenderCost();
}
