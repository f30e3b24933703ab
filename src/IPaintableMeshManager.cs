/*
 * Paints a mesh by colour channel or slot, resets slots to default, and sets masks by name.
 */
using UnityEngine;

public interface IPaintableMeshManager
{
	void SetPaintColor(Color color, int channel);

	void SetPaintColorSlot(Color color, int slot);

	void SetPaintColorSlotDefault(int slot);

	void SetMask(string maskName);

	void SetDefaultMask();
}
