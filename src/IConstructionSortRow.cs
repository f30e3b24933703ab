/*
 * UI row for sorting construction attachments; rows are shown, hidden, rebuilt from a dictionary,
 * incremented and chained through a child row.
 */
using System.Collections;
using UnityEngine;

public interface IConstructionSortRow
{
	void Show();
	void Hide(bool hideChildren);
	void SetIdentifier(ConstructionAttachmentIdentifier currentIdentifier);
	/// <summary>
	/// Takes a non-generic IDictionary and reports the outcome as a bool.
	/// </summary>
	bool Rebuild(object currentValue, IDictionary dictionary);
	ConstructionAttachmentIdentifier ResolveIdentifier();
	void SetHighlightPosition(Transform target);
	void SetSelectionFinished(bool isFinished);
	void PopInstant();
	void Increment();
	IConstructionSortRow GetChildRow();
	void Initialize();
}
