/*
 * Per-equip spear state: one preloaded projectile, ammo storage, input-edge and raise flags, and
 * switch and fire countdowns.
 */
using Assets.Scripts.Core;

public class SpearItemEquippedState : ItemBaseEquippedState
{
    public IProjectile PreloadedProjectile;
    public IStorable Storage;

    public bool FirePrevious;
    public bool HasInitialized;
    public bool IsRaised;

    public float TimeTillSwitched;
    public float TimeTillFire;
}
