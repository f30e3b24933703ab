/*
 * A shotgun built on GunItem fires eight pellets per shot and reloads one shell at a time. The
 * owner update fires and runs the reload animation locally. The server update preloads networked
 * projectiles, moves ammo from storage into the clip count (AuxData) and sends reload and fire
 * events. The proxy update only drives the single-load animation after SetReloadingProxy starts
 * it. All sides share a GunItemEquippedState per handler: TimeTillReload counts down a running
 * reload, FirePrevious turns held input into one shot per press, and both fire paths seed Unity's
 * random generator with the entity time before drawing spread.
 */
using System;
using UnityEngine;

public class ShotgunItem : GunItem
{
  /// <summary>
  /// Pellets per shot; each pellet uses up one preloaded projectile.
  /// </summary>
  private int        _pelletCount = 8;
  /// <summary>
  /// Maximum deviation in degrees on each Euler axis, drawn uniformly between -5 and 5.
  /// </summary>
  private float      _spreadAmount = 5f;

  public ShotgunItem(int itemId, string nameKey, string iconName)
    : base(itemId, nameKey, iconName)
  {
    // The server keeps two full volleys of projectiles ready (16 = 2 × 8 pellets).
    _preloadBulletAmount = 16;
    _kickBackAmount = 1.5f;
    _muzzleFlashOffset = new Vector3(0, -.026f, .7017289f);
  }

  /// <summary>
  /// Sets the animator's Reloading bool; the owner, server-driven proxy and reload paths all go
  /// through here.
  /// </summary>
  public void SetReloading(GunItemEquippedState state, bool isReloading)
  {
    state.Animator.SetBool("Reloading", isReloading);
  }

  #region owner

  public override void UpdateEqippedOwner(float delta, ItemInstance itemInstance ,EquippedHandlerOwner handler, ref InputControls input, int slotNumber, bool gearSlot = false)
  {
    var state = EquippedState(handler);

    // When UpdateCommon returns false, the rest of the frame is skipped, including the reload
    // countdown.
    if(!UpdateCommon(state, delta))
    {
      return;
    }

    // While a reload runs, no fire or reload input is handled, and the countdown plays a
    // SingleLoad trigger about every 0.4 s. A two-shell reload lasts 1.6 s: triggers fire near 0.5
    // s and 0.9 s elapsed, and at 1.3 s only 0.3 s remains, so there is no third trigger.
    if(state.TimeTillReload > 0)
    {
      state.TimeTillReload -= delta;
      if(state.TimeTillReload <= 0)
      {
        InvalidateUI(_ammoType.ToString(), itemInstance.AuxData, _clipSize, state.Storage.CountItem((int)_ammoType));
        SetReloading(state, false);
        // Copying the current press stops a trigger held through the reload from firing on the
        // first frame after it.
        state.FirePrevious = input.Primary;
      }
      else if(state.TimeTillReload < .3f )
      {
        // The animation stops 0.3 s early while the countdown keeps running.
        SetReloading(state, false);       
      }
      else
      {
          state.TimeTillNextSingleLoad -= delta;
          if(state.TimeTillNextSingleLoad < 0 && state.TimeTillReload > .4f)
          {
            state.Animator.SetTrigger("SingleLoad");
            state.TimeTillNextSingleLoad = .4f;     
          }
      }

      return;
    }
    
    // The ammo display is filled once per equip, on the first ready frame.
    if(!state.HasInitialized)
    {
      InvalidateUI(_ammoType.ToString(), itemInstance.AuxData, _clipSize, state.Storage.CountItem((int)_ammoType));
      state.HasInitialized = true;
    }

    // An empty clip starts a reload on its own, even without the reload input.
    if(input.Reload || itemInstance.AuxData == 0)
    {
      ReloadClient(itemInstance, state);
    }

      if(input.PrimaryTrigger)
      {
        // Fires only on the frame the trigger goes down; holding it keeps FirePrevious true.
        if(!state.FirePrevious)
        {
          if(itemInstance.AuxData != 0)
          {
            FireClient(handler, state);
              
            // The client lowers its own shell count at once; the server does the same in
            // UpdateEquippedServer.
            itemInstance.AuxData--;
            InvalidateUI(_ammoType.ToString(), itemInstance.AuxData, _clipSize, state.Storage.CountItem((int)_ammoType));

            if(itemInstance.AuxData == 0)
            {
              ReloadClient(itemInstance, state);
            }
          }
          else
          {
            // Dry fire: a one-second wait, a click sound, then a reload attempt.
            state.TimeTillReady = 1;
            state.AudioManager.PlayGroupRandom(ESoundGroupType.DryFire, 1);

            ReloadClient(itemInstance, state);
          }
        }

        state.FirePrevious = true;
      }

      else
      {
        state.FirePrevious = false;
      }
    }

    protected override void FireClient(EquippedHandlerOwner handler, GunItemEquippedState state)
    {

    var originRot = state.OwnerMovement.ActualFireRotation * Vector3.forward;
    var firePos = state.OwnerMovement.ActualFirePosition;

    // Both fire paths seed from EntityTime, so for the same entity time the client and the server
    // draw the same sequence of spread values.
    UnityEngine.Random.seed = state.EntityManager.EntityTime;

    // Pellets are taken only while the queue holds any. A null projectile, or one whose GameObject
    // is gone, returns at once and skips the remaining pellets, the kick-back and TriggerFire.
    for (int i = 0; i < _pelletCount; i++)
    {
      if(state.PreloadedProjectile.Count > 0)
      {
        var projectile = state.PreloadedProjectile.Dequeue(); 
        
        if (projectile == null || projectile.GetGameObject() == null)
        {
          return;
        }

        // Random pitch, yaw and roll offsets rotate the aim direction, and the result is scaled by
        // _shotPower to give the launch velocity.
        var spread = Quaternion.Euler(UnityEngine.Random.Range(-_spreadAmount, _spreadAmount),
                  UnityEngine.Random.Range(-_spreadAmount, _spreadAmount), UnityEngine.Random.Range(-_spreadAmount, _spreadAmount)) * originRot;     
        projectile.Launch(firePos, Quaternion.identity, spread * _shotPower, handler.gameObject, true, 0);
        state.TimeTillReady = _refireTime;

        state.Character.DisableSprintTimeout(state.TimeTillReady);
      }
    }
    
      // Kick-back is applied once per shot, not once per pellet.
      state.Character.State.SightedVelocity += -_kickBackAmount;

      TriggerFire(state);
    }

    protected override void ReloadClient(ItemInstance itemInstance, GunItemEquippedState state)
    {
      // Shells to load are capped by both the ammo in storage and the free clip space. For
      // example, with a clip of 6, 2 loaded and 10 in storage, target is 4.
      var target = Mathf.Min(state.Storage.CountItem((int)_ammoType), _clipSize - itemInstance.AuxData);

      if (itemInstance.AuxData != _clipSize && target > 0)
      {
        state.Animator.SetBool("Reloading", true);
        // 0.8 s base plus 0.4 s per shell, so 4 shells take 2.4 s. TimeTillNextSingleLoad of 0.5
        // delays the first SingleLoad trigger.
        state.TimeTillReload = .8f + target * .4f;
        state.TimeTillNextSingleLoad = .5f;

        state.Character.DisableSprintTimeout(state.TimeTillReload);

        // -1 marks the gun as not ready while reloading; a full clip or no ammo sets a one-second
        // wait instead.
        state.TimeTillReady = -1;
      }
      else
      {
        state.TimeTillReady = 1;
      }
    }

  #endregion

  #region Server

  public override void UpdateEquippedServer(float delta, ItemInstance itemInstance, EquippedHandlerServer handler, ref InputControls input, int slotNumber, bool gearSlot = false)
  {
    GunItemEquippedState state = EquippedState(handler);

    // pre-instantiate
    if (state.PreloadedProjectile.Count < _preloadBulletAmount)
    {
      var projectileGo = Singleton<HNetworkManager>.Instance.NetInstantiate(_projectilePrefab, Vector3.zero, Quaternion.identity, GameManager.GetSceneTime());
      var projectile = projectileGo.GetComponentByInterface<IProjectile>();
      projectile.SetData(false, handler.gameObject);
      state.PreloadedProjectile.Enqueue(projectile);

      PreloadOwner(projectileGo, handler);
    }


    if (!UpdateCommon(state, delta))
    {
      return;
    }

    // The server timer uses the same duration formula as the client's, so both countdowns run the
    // same length.
    if (state.TimeTillReload > 0)
    {
      state.TimeTillReload -= delta;

      if (state.TimeTillReload <= 0)
      {
        return;
      }
      else if (state.TimeTillReload < _reloadTime * .2f && !state.HasReloaded)
      {
        state.HasReloaded = true;
        state.Storage.SuspendSync();

        var item = state.Storage.FindItem((int)_ammoType, _clipSize - itemInstance.AuxData);

        if(item != null)
        {
          // AuxData grows by the returned stack size. AuxSync then sends the new count, and
          // proxies receive IsReloading = false to stop their animation.
          itemInstance.AuxData += (byte)item.StackSize;
        }

        state.Storage.ResumeSync();

        handler.AuxSync();
       
        handler.AddEquipNetworkEvent(new NetworkEventShotgunSetReloading { IsReloading = false }, true);
      }
      return;
    }
    

    if (input.Reload || itemInstance.AuxData == 0)
    {
      // The out-of-ammo alert stays armed once a shot was fired or reload was pressed;
      // ReloadServer disarms it after sending one alert.
      state.NotifyOnEmpty = state.NotifyOnEmpty || input.Reload;
      ReloadServer(handler, itemInstance, state);
    }

    // The server reads input.Primary here, where the owner reads PrimaryTrigger.
    if(input.Primary)
    {
      if(!state.FirePrevious)
      {
        if (itemInstance.AuxData != 0)
        {

          FireServer(handler, state);
          
          itemInstance.AuxData--;

          // Announces the shot with NetworkEventTriggerFire after the volley has launched.
          handler.AddEquipNetworkEvent(new NetworkEventTriggerFire(), true);

          if(itemInstance.AuxData == 0)
          {
            ReloadServer(handler, itemInstance, state);
          }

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

  protected override void FireServer(EquippedHandlerServer handler, GunItemEquippedState state)
  {
    // Aim comes from the camera pivot here, where the client uses the movement fire rotation.
    var originRot = state.CamPivot.rotation * Vector3.forward;
    var firePos = state.CamPivot.position;


    UnityEngine.Random.seed = state.EntityManager.EntityTime;

    for (int i = 0; i < _pelletCount; i++)
    {
      // Dequeues one preloaded projectile per pellet, eight per shot.
      var projectile = state.PreloadedProjectile.Dequeue();

      var spread = Quaternion.Euler(UnityEngine.Random.Range(-_spreadAmount, _spreadAmount),
                  UnityEngine.Random.Range(-_spreadAmount, _spreadAmount), UnityEngine.Random.Range(-_spreadAmount, _spreadAmount)) * originRot;
      // Every pellet carries the gun's entity effects into its impact behavior.
      projectile.GetImpactBehavior().EntityEffects = _entityEffects;

      projectile.Launch(firePos, Quaternion.identity, spread * _shotPower, handler.gameObject, false, 0);

      state.TimeTillReady = _refireTime;
      state.NotifyOnEmpty = true;
      state.Character.DisableSprintTimeout(state.TimeTillReady);
    }


    

    
  }

    protected override void ReloadServer(EquippedHandlerServer handler, ItemInstance instance, GunItemEquippedState state)
    {
    
      var target = Mathf.Min(state.Storage.CountItem((int)_ammoType), _clipSize - instance.AuxData);
      if (instance.AuxData != _clipSize && target > 0)
      {
        // Uses the same duration formula as ReloadClient. HasReloaded is cleared so the ammo
        // transfer can run once during this reload.
        state.TimeTillReload = .8f + target * .4f;

        state.Character.DisableSprintTimeout(state.TimeTillReload);
        state.HasReloaded = false;

        state.TimeTillReady = -1;

        //set is reloading for animator
        handler.AddEquipNetworkEvent(new NetworkEventShotgunSetReloading { IsReloading = true }, true);
      }
      else
      {
        // The alert is sent only when the clip is not full, so a reload on a full clip stays
        // silent. It goes to the handler's network owner.
        if (instance.AuxData != _clipSize && state.NotifyOnEmpty)
        {
          Singleton<AlertManager>.Instance.GenericTextNotificationServer("Alerts/Out of Ammo", handler.networkView.owner);
          state.NotifyOnEmpty = false;
        }
        state.TimeTillReady = 1;
      }

    
  }

  #endregion

  #region proxy

  public void SetReloadingProxy(EquippedHandlerBase handler, bool isReloading)
  {
    var state = EquippedState(handler);

    SetReloading(state, isReloading);
    // The proxy event carries only a flag, so a long 20 s timer keeps the single-load animation
    // going until the stop event sets the timer to -1.
    state.TimeTillReload = isReloading ? 20 : -1;
    state.TimeTillNextSingleLoad = isReloading ? .5f : -1;
  }

  public override void UpdateEqippedProxy(float delta, ItemInstance itemInstance, EquippedHandlerProxy handler, int slotNumber, bool gearSlot = false)
  {
    GunItemEquippedState state = EquippedState(handler);

    if (!UpdateCommon(state, delta))
    {
      return;
    }

    if (state.TimeTillReload > 0)
    {
      state.TimeTillReload -= delta;

      // Both branches stop the animation; SingleLoad triggers continue only in the last branch.
      if (state.TimeTillReload <= 0)
      {
        SetReloading(state, false);
      }
      else if (state.TimeTillReload < .3f)
      {
        SetReloading(state, false);
      }
      else
      {
           state.TimeTillNextSingleLoad -= delta;
            if (state.TimeTillNextSingleLoad < 0 && state.TimeTillReload > .4f)
            {
              state.Animator.SetTrigger("SingleLoad");
              state.TimeTillNextSingleLoad = .4f;
            }
      }

      return;
    }
  }

  #endregion
}
