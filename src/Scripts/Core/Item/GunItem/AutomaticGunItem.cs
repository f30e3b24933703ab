/*
 * Fires automatic guns, with each network role handled apart, all sharing one GunItemEquippedState
 * per handler; ItemInstance.AuxData holds the rounds left in the clip. The owner predicts firing
 * locally, counts rounds down, refreshes the ammo HUD and reloads when the clip is empty. The
 * server keeps up to ten networked projectiles preloaded and fires from them. It sends a start or
 * stop event only when the firing flag changes, and tops the clip up from storage near the end of
 * the reload timer. Proxies only replay shots while that flag, set through SetAutoFireProxy, stays
 * true.
 */
using UnityEngine;

/*
    Handled the firing logic of autommatic weapons
*/

public class AutomaticGunItem : GunItem
{
    public AutomaticGunItem(int itemId, string nameKey, string iconName)
        : base(itemId, nameKey, iconName)
    {
        // The server update fills the preload queue up to this count. It adds at most one
        // projectile per tick.
        _preloadBulletAmount = 10;
        _kickBackAmount = .7f;
        _muzzleFlashOffset = new Vector3(0f, -0.026f, 0.7017289f);
        // All three inaccuracy values are zero here, so the decay and per-shot growth in the owner
        // update leave InacuracyAmount unchanged.
        _inacuracyFalloff = 0;
        _inacuracyIncreasePerShot = 0;
        _inacuracyRangeFromRapidfire = 0;
    }

    //proxy
    public void SetAutoFireProxy(EquippedHandlerBase handler, bool isDrawing)
    {
        // Sets the flag that UpdateEqippedProxy checks each tick. While it is true, the proxy
        // keeps replaying shots with no ammo count of its own.
        var state = EquippedState(handler);
        SetFiring(state, isDrawing);
    }

    private void SetFiring(GunItemEquippedState state, bool drawing)
    {
        state.IsFiring = drawing;
    }

    public override void TriggerReloadProxy(EquippedHandlerBase handler)
    {
        // The firing flag is cleared after the base reload so a proxy stops replaying shots while
        // the reload plays.
        base.TriggerReloadProxy(handler);
        SetAutoFireProxy(handler, false);
    }

    public override void UpdateEqippedOwner(float delta, ItemInstance itemInstance, EquippedHandlerOwner handler, ref InputControls input, int slotNumber, bool gearSlot = false)
    {
        var state = EquippedState(handler);

        // When UpdateCommon returns false, nothing below runs this tick.
        if (!UpdateCommon(state, delta))
        {
            return;
        }
        
        state.InacuracyAmount -= _inacuracyFalloff * delta;
        // Keeps the spread in the range 0 to 1 whatever the decay and per-shot growth added.
        state.InacuracyAmount = Mathf.Clamp(state.InacuracyAmount, 0, 1);

        if (state.TimeTillReload > 0)
        {
            state.TimeTillReload -= delta;
            // The HUD is refreshed only on the tick the countdown crosses zero, not on every
            // reload tick. It shows the clip from AuxData and the reserve counted in storage.
            if (state.TimeTillReload <= 0f)
            {
                InvalidateUI(_ammoType.ToString(), itemInstance.AuxData, _clipSize,
                    state.Storage.CountItem((int)(_ammoType)));
            }
        }
        else
        {
            // Refreshes the HUD once, on the first ready tick after equipping, before any shot has
            // changed the count.
            if (!state.HasInitialized)
            {
                InvalidateUI(_ammoType.ToString(), itemInstance.AuxData, _clipSize,
                    state.Storage.CountItem((int)(_ammoType)));
                state.HasInitialized = true;
            }

            // An empty clip starts a reload even without the reload input.
            if (input.Reload || itemInstance.AuxData == 0)
            {
                ReloadClient(itemInstance, state);
            }

            if (input.Primary)
            {
                if (itemInstance.AuxData > 0)
                {
                    // Each shot costs one round. For example, with AuxData at 1 a shot leaves 0,
                    // and the reload below starts at once.
                    FireClient(handler, state);
                    state.InacuracyAmount += _inacuracyIncreasePerShot;
                    itemInstance.AuxData -= 1;
                    InvalidateUI(_ammoType.ToString(), itemInstance.AuxData, _clipSize,
                        state.Storage.CountItem((int)(_ammoType)));

                    if (itemInstance.AuxData == 0)
                    {
                        ReloadClient(itemInstance, state);
                    }
                }
                else // play ammo empty
                {
                    // With the trigger held and the clip empty, the dry-fire sound plays and a
                    // reload is asked for.
                    state.AudioManager.PlayGroupRandom(ESoundGroupType.DryFire);
                    ReloadClient(itemInstance, state);
                }
            }
        }
    }

    public override void UpdateEquippedServer(float delta, ItemInstance itemInstance, EquippedHandlerServer handler, ref InputControls input,
        int slotNumber, bool gearSlot = false)
    {
        var state = EquippedState(handler);

        // Preloading runs before the UpdateCommon gate, so the pool fills even while the gun is
        // not ready. Each projectile is created at the origin, marked SoftHit, tied to the holder
        // and announced through PreloadOwner.
        if (state.PreloadedProjectile.Count < _preloadBulletAmount)
        {
            var go = Singleton<HNetworkManager>.Instance.NetInstantiate(_projectilePrefab, Vector3.zero, Quaternion.identity, GameManager.GetSceneTime());

            var projectile = go.GetComponentByInterface<IProjectile>();
            var projHit = projectile.GetImpactBehavior();
            projHit.SoftHit = true;
            projectile.SetData(false, handler.gameObject);
            state.PreloadedProjectile.Enqueue(projectile);

            PreloadOwner(go, handler);
        }

        if (!UpdateCommon(state, delta))
        {
            return;
        }

        if (state.TimeTillReload <= 0f)
        {
            if (input.Reload || itemInstance.AuxData == 0)
            {
                // An explicit reload input latches NotifyOnEmpty to true. An automatic reload on
                // an empty clip leaves it as it was.
                state.NotifyOnEmpty = state.NotifyOnEmpty || input.Reload;
                ReloadServer(handler, itemInstance, state);
            }

            if (input.Primary && itemInstance.AuxData != 0)
            {
                // The start event goes out only on the change from not firing to firing. Proxies
                // get one event per burst, not one per shot.
                if (!state.IsFiring)
                {
                    handler.AddEquipNetworkEvent(new NetworkEventTriggerAutoFire{ IsFiring = true }, true);
                    state.IsFiring = true;
                }

                FireServer(handler, state);

                itemInstance.AuxData--;

                if (itemInstance.AuxData == 0)
                {
                    ReloadServer(handler, itemInstance, state);
                }
            }
            else
            {
                // The stop event is likewise sent only once, when firing ends because the trigger
                // was released or the clip ran dry.
                if (state.IsFiring)
                {
                    handler.AddEquipNetworkEvent(new NetworkEventTriggerAutoFire{ IsFiring = false }, true);
                    state.IsFiring = false;
                }

                // Holding the trigger with an empty clip asks for a reload instead of firing.
                if (input.Primary)
                {
                    ReloadServer(handler, itemInstance, state);
                }
            }
        }
        else
        {
            state.TimeTillReload -= delta;
            if (state.TimeTillReload > 0)
            {
                // Ammo moves once per reload, when under 20% of _reloadTime remains; HasReloaded
                // blocks repeats. For example, with a 2-second reload it moves once less than 0.4
                // s is left.
                if (state.TimeTillReload < _reloadTime * .2f && !state.HasReloaded)
                {
                    state.HasReloaded = true;
                    // The storage change is made between SuspendSync and ResumeSync. The new clip
                    // count is then pushed with AuxSync.
                    state.Storage.SuspendSync();

                    // Asks storage for ammo up to the space left in the clip. For a clip size of
                    // 30 with 12 rounds loaded, that is 18. The stack size found is added to
                    // AuxData.
                    var itemInstanceAmmo = state.Storage.FindItem((int)_ammoType, _clipSize - itemInstance.AuxData);
                    if (itemInstanceAmmo != null)
                    {
                        itemInstance.AuxData += (byte) itemInstanceAmmo.StackSize;
                    }

                    state.Storage.ResumeSync();
                    handler.AuxSync();
                }
            }
        }
    }

    public override void UpdateEqippedProxy(float delta, ItemInstance itemInstance, EquippedHandlerProxy handler, int slotNumber, bool gearSlot = false)
    {
        var state = EquippedState(handler);

        if (!UpdateCommon(state, delta))
        {
            return;
        }

        // Proxies never track ammo. They fire on every tick that UpdateCommon lets through while
        // the server's firing flag is on.
        if (state.IsFiring)
        {
            FireProxy(handler, state);
        }
    }

    private void FireProxy(EquippedHandlerProxy handler, GunItemEquippedState state)
    {
        // Restarts the refire timer before the shot effect, the same as the other roles do after a
        // shot.
        state.TimeTillReady = _refireTime;
        TriggerFireProxy(handler);
    }
}
