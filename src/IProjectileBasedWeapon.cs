/*
 * Projectile weapon adding shot power, effects, preloaded projectiles, reload, clip size and ammo
 * type.
 */
using Assets.Scripts.Core;
using System.Collections.Generic;

/// <summary>
/// IEquipTriggerFire already brings INetSerialiable and IItem, so listing them again adds nothing.
/// </summary>
public interface IProjectileBasedWeapon : INetSerialiable<EItemStateType>, IItem, IEquipTriggerFire
{
	float GetShotPower();
	List<IEntityEffect> GetEffects();
	void SetPreloadedProjectileOwner(EquippedHandlerBase handler, IProjectile projectile);
	void DestroyProjectileBufferWithTimeout(EquippedHandlerBase handler);
	void TriggerReloadProxy(EquippedHandlerBase handeler);

	int GetClipSize();

	IItem GetAmmoType();
}
