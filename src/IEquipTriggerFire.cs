/*
 * Equippable item with a trigger-fire proxy called with its handler.
 */
using Assets.Scripts.Core;

public interface IEquipTriggerFire : INetSerialiable<EItemStateType>, IItem
{
	void TriggerFireProxy(EquippedHandlerBase handeler);
}
