/*
 * Weapon item claiming hits on a networked target with a hitbox and two int times, plus its
 * effects.
 */
using Assets.Scripts.Core;
using System.Collections.Generic;

public interface IWeaponBaseItem : INetSerialiable<EItemStateType>, IItem
{
	void ClaimHit(EquippedHandlerBase handler, uLink.NetworkView target, EHitboxItem Hitbox, int HitTime, int playerTime);

	List<IEntityEffect> GetEffects();
}
