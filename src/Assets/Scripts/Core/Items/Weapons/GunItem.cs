/*
 * Runs a projectile gun for the owning client, for remote proxies and for the server, and each
 * side's update reads the wielder's equipped state from the handler. The server keeps a queue of
 * network-instantiated projectiles for each wielder and announces every one to the owner, so the
 * owner fills a matching queue in the same order. When firing, the owner launches its queued copy
 * locally and the server launches its own. Both sides count rounds in the item instance's AuxData,
 * let an inaccuracy value decay and grow, and start timed reloads, but only the server moves
 * ammunition from storage into the clip.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Item used to fire Hitscan weapons
/// </summary>
public class GunItem : WeaponBaseItem<GunItem, GunItemEquippedState>, IProjectileBasedWeapon, ITooltipShotpowerProvider
{
    #region Variables
    protected float _refireTime;
    protected float _kickBackAmount;
    protected ESoundGroupType _fireSoundGroup;
    /// <summary>
    /// Multiplies the unit aim direction at launch, so the launch velocity has this length: the
    /// default 40 gives a velocity of magnitude 40 before the inaccuracy rotation, which does not
    /// change length.
    /// </summary>
    protected float _shotPower = 40;
    /// <summary>
    /// Target size of the server's projectile queue. The server adds at most one projectile per
    /// update until the queue holds this many, so the default fills it in four updates.
    /// </summary>
    protected int _preloadBulletAmount = 4;
    /// <summary>
    /// Prefab name passed to NetInstantiate for each preloaded projectile.
    /// </summary>
    protected string _projectilePrefab = "BulletProjectile";

    protected Vector3 _muzzleFpsFlashOffset = new Vector3(0.0f, 0, 0);
    protected Vector3 _muzzleFlashOffset = new Vector3(0.0f, 0, 0);

    /// <summary>
    /// Per-second decay of the state's InacuracyAmount, which both updates clamp to 0..1.
    /// </summary>
    protected float _inacuracyFalloff;
    /// <summary>
    /// Added to InacuracyAmount for each shot and clamped on the next update.
    /// </summary>
    protected float _inacuracyIncreasePerShot;
    /// <summary>
    /// Angle range in degrees reached when InacuracyAmount is 1; see GetInacuracyDirection.
    /// </summary>
    protected float _inacuracyRangeFromRapidfire;
    /// <summary>
    /// Extra angle range reached at horizontal speed 6 or more, or whenever the character is not
    /// grounded.
    /// </summary>
    protected float _inacuracyRangeFromMovement;

    /// <summary>
    /// Rounds per full clip; the current count is kept in the item instance's AuxData.
    /// </summary>
    protected int _clipSize = 5;
    protected float _reloadTime = 3f;
    protected EItemCode _ammoType = EItemCode.Bullet;
    #endregion
    #region Setup

    public GunItem(int itemId, string nameKey, string iconName) : base(itemId, nameKey, iconName)
    {
        AddTooltipPanel(EToolTipPanel.Damage);
        AddTooltipPanel(EToolTipPanel.Shotpower);
        AddTooltipPanel(EToolTipPanel.Ammunition);
        SetDescriptionTag("Items/Descriptions/Generic Gun");
    }
    #endregion
    #region Triggers

    /// <summary>
    /// Plays only the fire animation, muzzle flash and fire sound for the handler's state; it
    /// touches neither ammo nor projectiles.
    /// </summary>
    public void TriggerFireProxy(EquippedHandlerBase handler)
    {
        var state = EquippedState(handler);
        TriggerFire(state);
    }
    /// <summary>
    /// Setters here and in the Setters region return this so configuration calls can be chained.
    /// </summary>
    public GunItem SetMuzzleFlashOffset(float x, float y, float z)
    {
        _muzzleFlashOffset.x = x;
        _muzzleFlashOffset.y = y;
        _muzzleFlashOffset.z = z;
        return this;
    }
    public GunItem SetMuzzleFpsFlashOffset(float x, float y, float z)
    {
        _muzzleFpsFlashOffset.x = x;
        _muzzleFpsFlashOffset.y = y;
        _muzzleFpsFlashOffset.z = z;
        return this;
    }
    /// <summary>
    /// Cosmetic part of a shot, shared by the owner's FireClient and by TriggerFireProxy.
    /// </summary>
    protected void TriggerFire(GunItemEquippedState state)
    {
        state.Animator.SetTrigger("Fire");
        state.Animator.TriggerMuzzleFlash(_muzzleFlashOffset, _muzzleFpsFlashOffset);
        state.AudioManager.PlayGroupRandom(_fireSoundGroup);
    }
    /// <summary>
    /// Plays only the reload animation; no timers or ammo change.
    /// </summary>
    public virtual void TriggerReloadProxy(EquippedHandlerBase handler)
    {
        var state = EquippedState(handler);
        TriggerReload(state);
    }

    public int GetClipSize()
    {
        return _clipSize;
    }

    /// <summary>
    /// Looks up the ammo item by the integer value of the EItemCode.
    /// </summary>
    public IItem GetAmmoType()
    {
        return Singleton<GlobalItemManager>.Instance.GetItem((int)_ammoType);
    }

    public GunItem SetAmmoType(EItemCode item)
    {
        _ammoType = item;
        return this;
    }

    protected void TriggerReload(GunItemEquippedState state)
    {
        state.Animator.SetTrigger("SingleLoad");
    }

    #endregion
    #region Server Management
    /// <summary>
    /// Sends the owner a NetworkEventPreloadProjectile carrying the projectile's uLink view ID, so
    /// the owner can queue the same object.
    /// </summary>
    protected void PreloadOwner(GameObject projectile, EquippedHandlerBase handler)
    {
        handler.AddEquipNetworkEvent(
            new NetworkEventPreloadProjectile {
                NetworkViewId = projectile.GetComponent<uLink.NetworkView>().viewID
            },
            true
        );
    }
    /// <summary>
    /// Owner-side counterpart of PreloadOwner: marks the projectile with SetData(true, wielder) and
    /// appends it, keeping the owner's queue in the server's order.
    /// </summary>
    public void SetPreloadedProjectileOwner(EquippedHandlerBase handler, IProjectile projectile)
    {

        var state = EquippedState(handler);
        projectile.SetData(true, handler.gameObject);
        state.PreloadedProjectile.Enqueue(projectile);
    }
    public void DestroyProjectileBufferWithTimeout(EquippedHandlerBase handler)
    {
        var state = EquippedState(handler);
        DebugHelper.Dump("Bullet buffer corrupt, refreshing", 2345, DebugLoggingLevel.High);
        // Returns early while TimeTillReady is positive, so repeated calls within the 0.5 set
        // below do nothing.
        if (state.TimeTillReady > 0)
            return;
        var queue = state.PreloadedProjectile;
        if (uLink.Network.isServer)
        {
            // Each pass dequeues one projectile and enqueues it again, so queue.Count stays fixed
            // and every projectile is visited once, in order, while its preload event is sent
            // again.
            for (int i = 0; i < queue.Count; i++)
            {
                var item = queue.Dequeue();
                PreloadOwner(item.GetGameObject(), handler);
                state.PreloadedProjectile.Enqueue(item);
            }
        }
        // The owner drops its queue so the resent preload events can rebuild it.
        if (state.IsOwner)
            state.PreloadedProjectile.Clear();
        state.TimeTillReady = 0.5f;

    }
    #endregion
    #region AbstractImplementations
    //client
    #region Owner
    protected override void EquipOwner(EquippedHandlerOwner player, GunItemEquippedState state, bool gearSlot = false)
    {

        // A new queue is made on each equip; the owner's queue fills only from preload events.
        state.PreloadedProjectile = new Queue<IProjectile>(_preloadBulletAmount);
        state.Storage = player.GetComponentByInterface<IStorable>();
        // Blocks use for 0.7 after equipping; EquipServer uses the same value.
        state.TimeTillReady = 0.7f;
    }
    protected override void OnReady(GunItemEquippedState state, float delta)
    {
        // Marks the character as holding a sighted weapon once the item becomes ready.
        state.Character.HasSightedWeapon = true;
    }
    public override void UpdateEqippedOwner(float delta, ItemInstance itemInstance, EquippedHandlerOwner handler, ref InputControls input, int slotNumber, bool gearSlot = false)
    {
        var state = EquippedState(handler);
        // Inaccuracy decay, reloading and firing run only when UpdateCommon returns true.
        if (!UpdateCommon(state, delta))
            return;
        //InaccuracyManagement
        state.InacuracyAmount = state.InacuracyAmount - _inacuracyFalloff * delta;
        // Example: amount 0.3, falloff 0.5, delta 0.1 gives 0.25; a negative result is clamped to
        // 0.
        state.InacuracyAmount = Mathf.Clamp(state.InacuracyAmount, 0, 1f);
        //Inacuracy events


        if (state.TimeTillReload <= 0)
        {
            // Fills the HUD once, on the first update that is not inside a reload.
            if (!state.HasInitialized)
            {
                InvalidateUI(_ammoType.ToString(), itemInstance.AuxData, _clipSize, state.Storage.CountItem((int)_ammoType));
                state.HasInitialized = true;
            }
            // Starts a reload on request or as soon as the clip is empty.
            if (input.Reload || itemInstance.AuxData == 0)
                ReloadClient(itemInstance, state);
            if (input.PrimaryTrigger)
            {
                //raycast test for when the shot hits 
                if (itemInstance.AuxData != 0)
                {
                    // The owner lowers its own AuxData here; UpdateEquippedServer lowers its own
                    // copy independently.
                    FireClient(handler, state);
                    itemInstance.AuxData--;
                    state.InacuracyAmount = state.InacuracyAmount + _inacuracyIncreasePerShot;
                    InvalidateUI(_ammoType.ToString(), itemInstance.AuxData, _clipSize, state.Storage.CountItem((int)_ammoType));
                    if (itemInstance.AuxData == 0)
                        ReloadClient(itemInstance, state);
                }
                else
                {
                    // Dry fire with an empty clip: waits 1.0, plays the dry-fire sound and tries
                    // to reload.
                    state.TimeTillReady = 1.0f;
                    state.AudioManager.PlayGroupRandom(ESoundGroupType.DryFire);
                    ReloadClient(itemInstance, state);
                }
            }
        }
        else
        {
            // The owner only counts the reload down and then shows the AuxData value of that
            // moment; it never moves ammo from storage.
            state.TimeTillReload -= delta;
            if (state.TimeTillReload <= 0)
            {
                InvalidateUI(_ammoType.ToString(), itemInstance.AuxData, _clipSize, state.Storage.CountItem((int)_ammoType));
                return;
            }
        }
    }

    /// <summary>
    /// Reloads only when the clip is not full and storage holds at least one round of the ammo
    /// type. Otherwise it just sets a 1.0 wait, so a full clip or no reserve aborts the reload.
    /// </summary>
    protected virtual void ReloadClient(ItemInstance itemInstance, GunItemEquippedState state)
    {
        if (itemInstance.AuxData != _clipSize && state.Storage.HasItem((int)_ammoType, 1))
        {
            TriggerReload(state);
            state.TimeTillReload = _reloadTime;
            state.Character.DisableSprintTimeout(_reloadTime);
            // TimeTillReady is set to -1 while the reload timer runs.
            state.TimeTillReady = -1;
        }
        else//abort
        {
            state.TimeTillReady = 1.0f;
        }
    }
    /// <summary>
    /// Aims from the owner movement's fire position and rotation and uses the next preloaded
    /// projectile. With an empty queue, or a queued projectile whose object is gone, nothing is
    /// launched and no refire delay is set.
    /// </summary>
    protected virtual void FireClient(EquippedHandlerOwner handler, GunItemEquippedState state)
    {
        var dir = state.OwnerMovement.ActualFireRotation * Vector3.forward;
        var pos = state.OwnerMovement.ActualFirePosition;
        if (state.PreloadedProjectile.Count > 0)
        {
            var projectile = state.PreloadedProjectile.Dequeue();
            if (projectile == null || projectile.GetGameObject() == null)
                return;

            var quat = GetInacuracyDirection(state);
            projectile.Launch(pos, Quaternion.identity, quat * dir * _shotPower, handler.gameObject, true);
            state.TimeTillReady = _refireTime;
            state.Character.DisableSprintTimeout(_refireTime);
            // Kickback lowers the character's SightedVelocity by _kickBackAmount on each shot.
            state.Character.State.SightedVelocity += -_kickBackAmount;
            TriggerFire(state);
        }
    }

    /// <summary>
    /// Example: InacuracyAmount 0.5, rapid-fire range 4, movement range 2, horizontal speed 3,
    /// grounded, SightedAmount 0. forceInacuracy is 2, InverseLerp(0, 6, 3) is 0.5, movement term
    /// is 1, so the unsighted value is 1 + 2 + 0.5 = 3.5. With SightedAmount 1 the result drops to
    /// forceInacuracy, 2.
    /// </summary>
    private Quaternion GetInacuracyDirection(GunItemEquippedState state)
    {
        var forceInacuracy = Mathf.Lerp(0, _inacuracyRangeFromRapidfire, state.InacuracyAmount);
        var movementBase = 0;
        var movementTarget = _inacuracyRangeFromMovement;
        var lowVelocity = 0;
        var highVelocity = 6;
        var velocity = state.Character.CurrentVelocity.xz().x0z().magnitude;
        //mix in missing speed as inacuracy if falling
        float verticalComponent = 0;
        // Adding 6 while airborne pushes InverseLerp to 1, so the full movement range applies even
        // when standing still in the air.
        if (!state.Character.IsGrounded)
            verticalComponent = highVelocity;
        var behaviourInacuracy = Mathf.Lerp(Mathf.Lerp(
            movementBase , movementTarget, Mathf.InverseLerp(lowVelocity, highVelocity, velocity + verticalComponent)) + forceInacuracy + .5f,
            forceInacuracy, state.Character.State.SightedAmount);
        // Each Euler axis gets its own uniform random angle within plus or minus the range, in
        // degrees.
        return Quaternion.Euler(UnityEngine.Random.Range(-behaviourInacuracy, behaviourInacuracy), UnityEngine.Random.Range(-behaviourInacuracy, behaviourInacuracy), UnityEngine.Random.Range(-behaviourInacuracy, behaviourInacuracy));
    }
    /// <summary>
    /// Fills the localized gun format with four arguments in this order: the translated ammo-type
    /// tag, the rounds in the clip, the clip size and the reserve count.
    /// </summary>
    protected void InvalidateUI(string ammoType, int ammoCount, int clipSize, int reserveCount)
    {
        var formatter = LocalizationUtilities.TryTranslation("EquipmentHUD/Gun Context Format");
        var preTag = LocalizationUtilities.TryTranslation(string.Format("AmmoType/{0}", ammoType));
        Singleton<EquipmentContextHUD>.Instance.SetTextRaw(string.Format(formatter, preTag, ammoCount, clipSize, reserveCount));
    }
    /// <summary>
    /// Clears the sighted flag and empties the equipment HUD text.
    /// </summary>
    protected override void UnEquipOwner(EquippedHandlerOwner player, GunItemEquippedState state, bool gearSlot = false)
    {
        state.Character.HasSightedWeapon = false;
        Singleton<EquipmentContextHUD>.Instance.SetTextRaw(string.Empty);
    }
    #endregion
    #region Proxy
    protected override void EquipProxy(EquippedHandlerProxy player, GunItemEquippedState state, bool gearSlot = false)
    {
        state.Character.HasSightedWeapon = true;
    }
    /// <summary>
    /// Proxies run only the shared UpdateCommon step; their fire and reload visuals come from the
    /// Trigger methods.
    /// </summary>
    public override void UpdateEqippedProxy(float delta, ItemInstance itemInstance, EquippedHandlerProxy handler, int slotNumber, bool gearSlot = false)
    {
        var state = EquippedState(handler);
        UpdateCommon(state, delta);

    }
    protected override void UnEquipProxy(EquippedHandlerProxy player, GunItemEquippedState state, bool gearSlot = false)
    {
        state.Character.HasSightedWeapon = false;
    }
    #endregion
    //Server
    #region Server
    protected override void EquipServer(EquippedHandlerServer player, GunItemEquippedState state, bool gearSlot = false)
    {
        state.PreloadedProjectile = new Queue<IProjectile>(_preloadBulletAmount);
        state.Storage = player.GetStorage();
        state.TimeTillReady = 0.7f;
        // Lets the first failed reload raise an out-of-ammo alert.
        state.NotifyOnEmpty = true;
    }
    public override void UpdateEquippedServer(float delta, ItemInstance itemInstance, EquippedHandlerServer handler, ref InputControls input, int slotNumber, bool gearSlot = false)
    {
        var state = EquippedState(handler);
        // Top-up runs before the UpdateCommon check, so the queue refills even when the rest of
        // the update is skipped. Projectiles spawn at the origin and are marked with
        // SetData(false, wielder), unlike the owner's true.
        if (state.PreloadedProjectile.Count < _preloadBulletAmount)
        {
            var obj = Singleton<HNetworkManager>.Instance.NetInstantiate(_projectilePrefab, Vector3.zero, Quaternion.identity, GameManager.GetSceneTime());
            var proj = obj.GetComponentByInterface<IProjectile>();
            proj.SetData(false, handler.gameObject);
            state.PreloadedProjectile.Enqueue(proj);
            PreloadOwner(obj, handler);
        }
        if (!UpdateCommon(state, delta))
            return;
        //InaccuracyManagement
        state.InacuracyAmount -= _inacuracyFalloff * delta;
        state.InacuracyAmount = Mathf.Clamp(state.InacuracyAmount, 0, 1f);

        // A positive TimeTillReload means a reload is in progress.
        if (state.TimeTillReload > 0) //reloading
        {
            state.TimeTillReload -= delta;
            if (state.TimeTillReload <= 0)
                return;
            else if (state.TimeTillReload < _reloadTime * 0.2f && !state.HasReloaded)
            {
                state.HasReloaded = true;
                state.Storage.SuspendSync();
                // Asks storage for the missing rounds: clip size 5 with 2 loaded asks for 3. The
                // StackSize of the returned item is then added to the clip.
                var source = state.Storage.FindItem((int)_ammoType, _clipSize - itemInstance.AuxData);
                if (source != null)
                {
                    itemInstance.AuxData += (byte)source.StackSize;
                }
                state.Storage.ResumeSync();
                handler.AuxSync();
            }
        }
        else//not reloading
        {
            if (input.Reload || itemInstance.AuxData == 0)
            {
                // A manual reload request turns the out-of-ammo alert back on; an automatic reload
                // on empty keeps the flag as it was.
                state.NotifyOnEmpty = state.NotifyOnEmpty || input.Reload;
                ReloadServer(handler, itemInstance, state);
            }
            if (input.PrimaryTrigger)
            {
                // Fires only when the trigger was not held on the previous server update, so
                // holding it gives one shot per press.
                if (!state.FirePrevious)
                {
                    if (itemInstance.AuxData != 0)
                    {
                        FireServer(handler, state);
                        state.InacuracyAmount += _inacuracyIncreasePerShot;
                        itemInstance.AuxData--;
                        // Tells clients to play the fire effects for this shot.
                        handler.AddEquipNetworkEvent(new NetworkEventTriggerFire(), true);
                        if (itemInstance.AuxData == 0)
                            ReloadServer(handler, itemInstance, state);
                    }
                    else
                    {
                        ReloadServer(handler, itemInstance, state);
                    }
                }
                state.FirePrevious = true;
            }
            else
            {
                state.FirePrevious = false;
            }
        }
    }
    /// <summary>
    /// Starts a reload when the clip is not full and storage holds at least one round, and
    /// broadcasts a reload event. HasReloaded is cleared so the single ammo transfer can happen.
    /// </summary>
    protected virtual void ReloadServer(EquippedHandlerServer handler, ItemInstance instance, GunItemEquippedState state)
    {
        if (instance.AuxData != _clipSize && state.Storage.HasItem((int)_ammoType, 1))
        {
            handler.AddEquipNetworkEvent(new NetworkEventTriggerReload(), true);
            state.TimeTillReload = _reloadTime;
            state.Character.DisableSprintTimeout(_reloadTime);
            state.HasReloaded = false;
            state.TimeTillReady = -1;
            return;
        }
        // When no reload is possible and the clip is not full, the alert is sent to the wielder
        // once. It is sent again only after FireServer or a manual reload sets NotifyOnEmpty.
        if (instance.AuxData != _clipSize && state.NotifyOnEmpty)
        {
            Singleton<AlertManager>.Instance.GenericTextNotificationServer("Alerts/Out of Ammo", handler.networkView.owner);
            state.NotifyOnEmpty = false;
        }
        state.TimeTillReady = 1;
    }
    /// <summary>
    /// Aims from the camera pivot instead of the owner movement values. It gives the projectile's
    /// impact behaviour this weapon's entity effects, and it re-enables the out-of-ammo alert.
    /// </summary>
    protected virtual void FireServer(EquippedHandlerServer handler, GunItemEquippedState state)
    {
        var dir = state.CamPivot.rotation * Vector3.forward;
        var pos = state.CamPivot.position;
        var projectile = state.PreloadedProjectile.Dequeue();
        projectile.GetImpactBehavior().EntityEffects = _entityEffects;
        var quat = GetInacuracyDirection(state);
        projectile.Launch(pos, Quaternion.identity, quat * dir * _shotPower, handler.gameObject);
        state.TimeTillReady = _refireTime;
        state.Character.DisableSprintTimeout(_refireTime);
        state.NotifyOnEmpty = true;
    }

    /// <summary>
    /// Drains the whole queue. Each projectile is net-destroyed only when the network manager
    /// exists and the projectile is a MonoBehaviour whose game object is still present.
    /// </summary>
    protected override void UnEquipServer(EquippedHandlerServer player, GunItemEquippedState state, bool gearSlot = false)
    {
        state.Character.HasSightedWeapon = false;
        while (state.PreloadedProjectile.Count > 0)
        {
            var item = state.PreloadedProjectile.Dequeue();
            if (Singleton<HNetworkManager>.HasInstance() &&
                item as MonoBehaviour != null &&
                ((MonoBehaviour)item).gameObject != null
                )
                Singleton<HNetworkManager>.Instance.NetDestroy(((MonoBehaviour)item).gameObject.uLinkNetworkView());
        }
    }
    #endregion

    #endregion
    #region Setters
    public GunItem ShotPower(float power)
    {
        _shotPower = power;
        return this;
    }
    /// <summary>
    /// Read by the shot-power tooltip panel through ITooltipShotpowerProvider.
    /// </summary>
    public float GetShotPower()
    {
        return _shotPower;
    }
    public GunItem ProjectilePrefab(string prefab)
    {
        _projectilePrefab = prefab;
        return this;
    }
    public GunItem SetFireSoundGroup(ESoundGroupType soundGroup)
    {

        _fireSoundGroup = soundGroup;
        return this;
    }
    public GunItem RefireTime(float time)
    {

        _refireTime = time;
        return this;
    }
    public GunItem KickbackAmount(float amount)
    {

        _kickBackAmount = amount;
        return this;
    }
    public GunItem ClipSize(int size)
    {
        _clipSize = size;
        return this;
    }
    public GunItem ReloadTime(float reloadTime)
    {
        _reloadTime = reloadTime;
        return this;
    }
    #endregion
    /// <summary>
    /// Localization key for the tooltip class label.
    /// </summary>
    public override string GetClassTag()
    {
        return "Tooltips/Ranged Weapon";
    }
}
