/*
 * Interaction window opened, closed and given a GameObject context.
 */
using UnityEngine;

public interface IInteractionWindow
{
	void Open();

	void Close();

	void SetContext(GameObject gameObject);

	bool RequiresInventory();

	bool GetIsOpen();
}
