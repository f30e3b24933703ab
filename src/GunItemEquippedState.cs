/*
 * Holds the per-slot runtime state of an equipped gun: preloaded projectiles, ammo count, reload
 * and single-load timers, firing flags and inaccuracy.
 */
using System.Collections.Generic;
using Assets.Scripts.Core;

public class GunItemEquippedState : ItemBaseEquippedState
{
	public Queue<IProjectile> PreloadedProjectile;

	public IStorable Storage;

	public bool FirePrevious;

	public bool IsFiring;

	public int AmmoCount;

	public float TimeTillReload;

	public bool HasReloaded;

	public bool HasInitialized;

	public bool NotifyOnEmpty;

	public float TimeTillNextSingleLoad;

	public float InacuracyAmount;
}
