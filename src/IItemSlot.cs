/*
 * Assigns an IStorable storage to an item slot.
 */
using Assets.Scripts.Core;

public interface IItemSlot
{
	void SetStorage(IStorable storage);
}
