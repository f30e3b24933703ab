/*
 * Handles a bow whose shot strength depends on how far it is drawn. While aiming and sighted, a
 * Primary press starts a draw; DrawbackAmount rises to 1 over _drawTime. Releasing Primary with a
 * draw above _minDrawBackToFire and an arrow in storage fires, with launch speed set by shot power
 * times draw. The server keeps up to four networked projectiles preloaded, fires from them and
 * broadcasts draw and fire events. The owner predicts the same flow from its own queue, fed
 * through SetPreloadedProjectileOwner. Proxies only animate. The chainable setters near the end
 * configure each bow item.
 */
using System.Collections.Generic;
using UnityEngine;

public class BowItemEquippedState : ItemBaseEquippedState
{
    /// <summary>
    /// Draw fraction in the range 0 to 1; it scales both launch speed and the fire sound argument.
    /// </summary>
    public float DrawbackAmount;
    public bool FirePrevious;
    public bool IsDrawing;
    /// <summary>
    /// Created on equip, on both the owner and the server; the owner's queue is filled from the
    /// server's preload events.
    /// </summary>
    public Queue<IProjectile> PreloadedProjectile;
    public IStorable Storage;

    /// <summary>
    /// Allows one out-of-ammo alert. It is set true on server equip and cleared once the alert is
    /// sent.
    /// </summary>
    public bool NotifyOnEmpty;
}

public class BowItem : WeaponBaseItem<BowItem, BowItemEquippedState>, IEquipTriggerFire, IProjectileBasedWeapon, ITooltipShotpowerProvider
{
    #region Fields 

    const int _preloadBulletAmount = 4;
    /// <summary>
    /// Launch velocity is direction times _shotPower times draw. At the default of 40 and half
    /// draw, the speed is 20.
    /// </summary>
    float _shotPower = 40f;

    float _refireTime = 0.9f;
    string _projectilePrefab = "BulletProjectile";

    ESoundGroupType _fireSoundGroup = ESoundGroupType.BowFire;
    ESoundGroupType _drawSoundGroup = ESoundGroupType.BowDraw;


    float _drawTime = 1.5f;
    /// <summary>
    /// Firing needs the draw strictly above this; at the 1.5 s default draw time that takes just
    /// over 0.6 s.
    /// </summary>
    float _minDrawBackToFire = .4f;
    /// <summary>
    /// Cast to int, this is used as the storage item id for arrows.
    /// </summary>
    EItemCode _ammoType = EItemCode.Arrow;
    #endregion Fields 

    #region Constructors 

    public BowItem(int itemId, string nameKey, string iconName)
        : base(itemId, nameKey, iconName)
    {
        AddTooltipPanel(EToolTipPanel.Damage);
        AddTooltipPanel(EToolTipPanel.Shotpower);
        AddTooltipPanel(EToolTipPanel.Ammunition);
        SetDescriptiveCategory("Items/Categories/Bow");
    }

    #endregion Constructors

    #region Methods

    public bool CheckRange(float num, float min, float max)
    {
        // Both bounds are exclusive: CheckRange(0.4, 0.4, 1) is false.
        return num > min && num < max;
    }

    #region Owner

    public override void UpdateEqippedOwner(float delta, ItemInstance itemInstance, EquippedHandlerOwner handler, ref InputControls input,
        int slotNumber, bool gearSlot = false)
    {
        var state = EquippedState(handler);

        // Un-drawing runs before the UpdateCommon gate, so the bow relaxes even while not ready.
        // It falls four times faster than it rises; the default 1.5 s full draw relaxes in about
        // 0.375 s. It stops at or below 0.1 rather than at exactly zero.
        if (!state.IsDrawing && state.DrawbackAmount > .1f)
        {
            state.DrawbackAmount = Mathf.Clamp01(state.DrawbackAmount - delta/_drawTime*4);
        }

        if (!UpdateCommon(state, delta))
        {
            return;
        }

        if (state.IsDrawing)
        {
            state.DrawbackAmount = Mathf.Clamp01(state.DrawbackAmount + delta/_drawTime);
        }

        state.Animator.SetFloat("DrawbackAmount", state.DrawbackAmount);

        // Fires on release: the draw is over the threshold and Primary is no longer held.
        // TriggerFire then zeroes the draw, so the shot does not repeat on the next tick.
        if (state.DrawbackAmount > _minDrawBackToFire && !input.Primary)
        {
            var item = state.Storage.FindItem((int) _ammoType, 1);
            if (item != null)
            {
                FireClient(handler, state);
                InvalidateUI(state.Storage.CountItem(48));
            }
        }

        if (input.Secondary)
        {
            // A draw starts only if aiming is held, Primary is pressed, sighting is past 0.99, no
            // draw is under way and at least one arrow is in storage.
            if (input.Primary && state.Character.State.SightedAmount > .99f && !state.IsDrawing && state.Storage.HasItem((int)_ammoType, 1))
            {
                SetDrawing(state, true);
            }
        }
        else
        {
            // Releasing the aim input ends the draw without a shot that tick. The leftover draw
            // then decays as above.
            if (state.IsDrawing)
            {
                SetDrawing(state, false);
            }
        }
    }
    protected void InvalidateUI(int ammoCount)
    {
        // The translated HUD string is used as a format string, with the count as its single
        // argument.
        string text = LocalizationUtilities.TryTranslation("EquipmentHUD/Bow Ammo Count");
        Singleton<EquipmentContextHUD>.Instance.SetTextRaw(string.Format(text, ammoCount));
    }
    #endregion

    #region Proxy

    public override void UpdateEqippedProxy(float delta, ItemInstance itemInstance, EquippedHandlerProxy handler, int slotNumber,
        bool gearSlot = false)
    {
        // Mirrors the owner's draw curve from the network-set IsDrawing. Here the relaxing also
        // waits on the UpdateCommon gate.
        var state = EquippedState(handler);

        if (!UpdateCommon(state, delta))
        {
            return;
        }

        if (state.IsDrawing)
        {
            state.DrawbackAmount = Mathf.Clamp01(state.DrawbackAmount + delta/_drawTime);
        }
        else if (state.DrawbackAmount > .1f)
        {
            state.DrawbackAmount = Mathf.Clamp01(state.DrawbackAmount - delta/_drawTime*4);
        }

        state.Animator.SetFloat("DrawbackAmount", state.DrawbackAmount);
    }

    public void TriggerFireProxy(EquippedHandlerBase handler)
    {
        // Runs the shared end-of-shot effects: on clients, the animation and sound, and on every
        // side, the reset of the draw state.
        var state = EquippedState(handler);

        TriggerFire(state);
    }

    public void TriggerReloadProxy(EquippedHandlerBase handeler)
    {
    }

    /// <summary>
    /// Reports a clip size of 0; arrows are checked for in storage at fire time, not loaded into a
    /// clip.
    /// </summary>
    public int GetClipSize()
    {
        return 0;
    }

    public IItem GetAmmoType()
    {
        return Singleton<GlobalItemManager>.Instance.GetItem((int) _ammoType);
    }

    public void SetPreloadedProjectileOwner(EquippedHandlerBase handler, IProjectile projectile)
    {
        // On the owner, a projectile the server preloaded is marked and queued, so the owner's
        // queue follows the server's order.
        var state = EquippedState(handler);
        projectile.SetData(true, handler.gameObject);
        state.PreloadedProjectile.Enqueue(projectile);
    }

    /// <summary>
    /// Despite the name, nothing is destroyed here. The server re-announces each queued projectile
    /// in the same order, since dequeue and enqueue keep the order. The owner empties its queue so
    /// the re-sent preload events can fill it again.
    /// </summary>
    public void DestroyProjectileBufferWithTimeout(EquippedHandlerBase handler)
    {
        var state = EquippedState(handler);
        DebugHelper.Dump("Bullet buffer corrupt, refreshing", 2345, DebugLoggingLevel.High);

        // Calls made while TimeTillReady is above zero do nothing. The 0.5 s set at the end
        // therefore limits how often the buffer is rebuilt.
        if (state.TimeTillReady > 0)
        {
            return;
        }

        var buffer = state.PreloadedProjectile;
        if (uLink.Network.isServer)
        {
            var count = buffer.Count;
            for (var i = 0; i < count; i++)
            {
                var projectile = buffer.Dequeue();
                PreloadOwner(projectile.GetGameObject(), handler);
                state.PreloadedProjectile.Enqueue(projectile);
            }
        }

        if (state.IsOwner)
        {
            state.PreloadedProjectile.Clear();
        }

        state.TimeTillReady = 0.5f;
    }

    public float GetShotPower()
    {
        return _shotPower;
    }
    #endregion

    #region Server

    public override void UpdateEquippedServer(float delta, ItemInstance itemInstance, EquippedHandlerServer handler, ref InputControls input,
        int slotNumber, bool gearSlot = false)
    {
        var state = EquippedState(handler);

        // Refills the preload queue before the UpdateCommon gate, at most one projectile per tick,
        // up to four in all.
        if (state.PreloadedProjectile.Count < _preloadBulletAmount)
        {
            var go = Singleton<HNetworkManager>.Instance.NetInstantiate(_projectilePrefab, Vector3.zero, Quaternion.identity,
                GameManager.GetSceneTime());
            var projectile = go.GetComponentByInterface<IProjectile>();
            projectile.SetData(false, handler.gameObject);
            state.PreloadedProjectile.Enqueue(projectile);

            PreloadOwner(go, handler);
        }

        if (!state.IsDrawing && state.DrawbackAmount > .1f)
        {
            state.DrawbackAmount = Mathf.Clamp01(state.DrawbackAmount - delta/_drawTime*4);
        }

        if (!UpdateCommon(state, delta))
        {
            return;
        }

        if (state.IsDrawing)
        {
            state.DrawbackAmount = Mathf.Clamp01(state.DrawbackAmount + delta/_drawTime);
        }

        // The server decides the shot from its own copy of the input, with the same release rule
        // as the owner.
        if (state.DrawbackAmount > _minDrawBackToFire && !input.Primary)
        {
            var item = state.Storage.FindItem((int) _ammoType, 1);
            if (item != null)
            {
                FireServer(handler, state);
            }
        }

        if (input.Secondary)
        {
            if (input.Primary && state.Character.State.SightedAmount > .99f && !state.IsDrawing)
            {
                if (state.Storage.HasItem((int)_ammoType, 1))
                {
                    // The draw-start event is broadcast only after the server has confirmed an
                    // arrow is in storage.
                    handler.AddEquipNetworkEvent(new NetworkEventTriggerBowDraw{ IsDrawing = true }, true);
                    SetDrawing(state, true);
                }
                else if (state.NotifyOnEmpty)
                {
                    // Without ammo, the alert is sent once to the owning player. Further attempts
                    // stay silent until the next server equip sets NotifyOnEmpty again.
                    Singleton<AlertManager>.Instance.GenericTextNotificationServer("Alerts/Out of Ammo", handler.networkView.owner);
                    state.NotifyOnEmpty = false;
                }
            }
        }
        else
        {
            if (state.IsDrawing)
            {
                SetDrawing(state, false);
                // Releasing the aim input sends a stop-draw event only when a draw was in
                // progress.
                handler.AddEquipNetworkEvent(new NetworkEventTriggerBowDraw{ IsDrawing = false }, true);
            }
        }
    }

    #endregion

    #endregion Methods

    #region Bow Item Crap

    #region Bow State

    private void TriggerFire(BowItemEquippedState state)
    {
        // Animation and sound run only on clients. The draw reset below runs on every side.
        if (!uLink.Network.isServer)
        {
            state.Animator.SetTrigger("Fire");
            // The second argument scales with shot power times draw. For example, 40 × 1.0 / 150 ≈
            // 0.27.
            state.AudioManager.PlayGroupRandom(_fireSoundGroup, (_shotPower*state.DrawbackAmount)/150);
            state.Animator.SetFloat("DrawbackAmount", 0);
        }

        state.IsDrawing = false;
        state.DrawbackAmount = 0f;
    }

    public void SetDrawingProxy(EquippedHandlerBase handler, bool isDrawing)
    {
        var state = EquippedState(handler);
        SetDrawing(state, isDrawing);
    }

    private void SetDrawing(BowItemEquippedState state, bool drawing)
    {
        // Acts only on a change of draw state, so repeated network events with the same value play
        // no extra sound.
        if (drawing != state.IsDrawing)
        {
            if (!uLink.Network.isServer)
            {
                if (drawing)
                {
                    state.AudioManager.PlayGroupRandom(_drawSoundGroup);
                }
                else
                {
                    state.AudioManager.PlayGroupRandom(ESoundGroupType.BowUnDraw);
                }
            }

            state.IsDrawing = drawing;
        }
    }

    private void PreloadOwner(GameObject projectile, EquippedHandlerBase handler)
    {
        // Tells the handler's owner which networked projectile was preloaded, using its uLink view
        // id.
        handler.AddEquipNetworkEvent(new NetworkEventPreloadProjectile{ NetworkViewId = projectile.GetComponent<uLink.NetworkView>().viewID },
            true);
    }

    protected override void EquipOwner(EquippedHandlerOwner player, BowItemEquippedState state, bool gearSlot = false)
    {
        state.PreloadedProjectile = new Queue<IProjectile>(_preloadBulletAmount);
        state.Storage = player.GetComponentByInterface<IStorable>();
        // Keeps the crosshair from fading while the bow is held; UnEquipOwner restores this.
        Crosshair crosshair = GameObject.Find("Crosshair").GetComponent<Crosshair>();
        crosshair.DontFade = true;
        InvalidateUI(state.Storage.CountItem(48));
    }

    protected override void OnReady(BowItemEquippedState state, float delta)
    {
        // Sent as a local event for the next tick, so ironsights are enabled only once the weapon
        // is ready.
        state.EntityManager.AddLocalEventNextTick(new NetworkEventEnableIronsight{ Enabled = true });
    }

    private void FireClient(EquippedHandlerOwner handler, BowItemEquippedState state)
    {
        // Shots leave from the camera pivot along its forward direction.
        var direction = state.CamPivot.rotation*Vector3.forward;
        var position = state.CamPivot.position;

        if (state.PreloadedProjectile.Count > 0)
        {
            var projectile = state.PreloadedProjectile.Dequeue();
            // A dequeued projectile whose object is gone ends the shot here. The draw is not
            // reset, so a later tick can fire again.
            if (projectile == null || projectile.GetGameObject() == null)
            {
                return;
            }

            projectile.Launch(position, Quaternion.identity, direction*_shotPower*state.DrawbackAmount, handler.gameObject, true);
            // With the queue empty, no projectile launches, but the sight kick and TriggerFire
            // below still run.
            state.TimeTillReady = _refireTime;
        }

        // Kicks the sighting value down by 4 as recoil on each shot.
        state.Character.State.SightedVelocity += -4;
        TriggerFire(state);
    }

    protected override void UnEquipOwner(EquippedHandlerOwner player, BowItemEquippedState state, bool gearSlot = false)
    {
        Singleton<EquipmentContextHUD>.Instance.SetTextRaw(string.Empty);
        // Clears the sighted-weapon flag; EquipProxy sets it for proxies.
        state.Character.HasSightedWeapon = false;
        state.Animator.SetFloat("DrawbackAmount", 0f);
        Crosshair crosshair = GameObject.Find("Crosshair").GetComponent<Crosshair>();
        crosshair.DontFade = false;
    }

    protected override void EquipProxy(EquippedHandlerProxy player, BowItemEquippedState state, bool gearSlot = false)
    {
        state.Character.HasSightedWeapon = true;
    }

    protected override void UnEquipProxy(EquippedHandlerProxy player, BowItemEquippedState state, bool gearSlot = false)
    {
        state.Character.HasSightedWeapon = false;
        state.Animator.SetFloat("DrawbackAmount", 0f);
    }

    protected override void EquipServer(EquippedHandlerServer player, BowItemEquippedState state, bool gearSlot = false)
    {
        state.PreloadedProjectile = new Queue<IProjectile>(_preloadBulletAmount);
        // The server starts with a 0.7 s delay before the bow is ready.
        state.TimeTillReady = 0.7f;
        state.Storage = player.GetStorage();
        state.NotifyOnEmpty = true;
    }


    private void FireServer(EquippedHandlerServer handler, BowItemEquippedState state)
    {
        var direction = state.CamPivot.rotation*Vector3.forward;
        var position = state.CamPivot.position;

        // Takes the oldest preloaded projectile, the same order the owner's queue follows.
        var projectile = state.PreloadedProjectile.Dequeue();
        var projImpact = projectile.GetImpactBehavior();
        // The item's entity effects go on the projectile's impact, so hits apply them.
        projImpact.EntityEffects = _entityEffects;
        projectile.Launch(position, Quaternion.identity, direction*_shotPower*state.DrawbackAmount, handler.gameObject);
        state.TimeTillReady = _refireTime;
        TriggerFire(state);

        // This event drives TriggerFireProxy on the other sides.
        handler.AddEquipNetworkEvent(new NetworkEventTriggerFire(), true);
    }

    protected override void UnEquipServer(EquippedHandlerServer player, BowItemEquippedState state, bool gearSlot = false)
    {
        state.Character.HasSightedWeapon = false;
        // Every preloaded projectile still queued is destroyed across the network on unequip.
        while (state.PreloadedProjectile.Count > 0)
        {
            Singleton<HNetworkManager>.Instance.NetDestroy(state.PreloadedProjectile.Dequeue().GetGameObject().uLinkNetworkView());
        }
    }

    #endregion Bow State

    #region Construct

    /// <summary>
    /// Each setter returns this, so bow settings can be chained when the item is defined.
    /// </summary>
    public BowItem ShotPower(float power)
    {
        _shotPower = power;
        return this;
    }

    public BowItem DrawTime(float drawTime)
    {
        _drawTime = drawTime;
        return this;
    }

    public BowItem ProjectilePrefab(string prefab)
    {
        _projectilePrefab = prefab;
        return this;
    }

    public BowItem SetFireSoundGroup(ESoundGroupType soundGroup)
    {
        _fireSoundGroup = soundGroup;
        return this;
    }

    public BowItem RefireTime(float time)
    {
        _refireTime = time;
        return this;
    }

    public override string GetClassTag()
    {
        // Returns a localization key, not display text.
        return "Tooltips/Ranged Weapon";
    }

    #endregion Construct

    #endregion Bow Item Crap
}
