/*
 * Drives a spear that works both as a melee weapon and as a thrown projectile. The same timed
 * state machine runs on the local owner and on the server, and a reduced version runs on remote
 * proxies to keep raise switching in step. Reload toggles between lowered (stab with a short
 * raycast) and raised (throw). Primary acts after a short windup, and secondary on a lowered spear
 * shoves rigidbodies on the server. The server spawns a networked projectile in advance and sends
 * its view id to the owner, so both sides hold a PreloadedProjectile before a throw; all timing
 * lives in the per-handler SpearItemEquippedState, counted down after UpdateCommon lets an update
 * through.
 */
using Assets.Scripts.Core;
using uLink;
using UnityEngine;

public class SpearItem : WeaponBaseItem<SpearItem, SpearItemEquippedState>, INetSerialiable<EItemStateType>, IItem, IEquipTriggerFire, IProjectileBasedWeapon, IEquipMaterialHit, ITooltipShotpowerProvider
{
	protected ESoundGroupType _fireSoundGroup;

	/// <summary>
	/// Seconds a raise or lower takes; SetRaised reads _lowerTime when raising and _raiseTime when
	/// lowering, and both are 1.5 s by default.
	/// </summary>
	protected float _raiseTime = 1.5f;

	protected float _lowerTime = 1.5f;

	/// <summary>
	/// Throw speed along the aim; launch velocity adds a fixed 5 upward, so the default gives 40
	/// forward plus 5 up.
	/// </summary>
	protected float _shotPower = 40f;

	/// <summary>
	/// Reach of the stab raycast, and also how far GetAntilagCastDir moves the antilag cast origin
	/// ahead of the camera pivot.
	/// </summary>
	protected float _bladelength = 3.5f;

	/// <summary>
	/// Network prefab name the server instantiates for each preloaded projectile.
	/// </summary>
	protected string _projectilePrefab = "SpearProjectile";

	public SpearItem(int itemId, string nameKey, string iconName)
		: base(itemId, nameKey, iconName)
	{
		AddTooltipPanel(EToolTipPanel.Damage);
		AddTooltipPanel(EToolTipPanel.Shotpower);
		SetDescriptionTag("Items/Descriptions/Generic Spear");
	}

	/// <summary>
	/// Plays only the fire animation for the handler's state, with no timing or hit logic.
	/// </summary>
	public void TriggerFireProxy(EquippedHandlerBase handler)
	{
		SpearItemEquippedState state = EquippedState(handler);
		TriggerFire(state);
	}

	protected void TriggerFire(SpearItemEquippedState state)
	{
		state.Animator.SetTrigger("Fire");
	}

	public void SetIsRaisedProxy(EquippedHandlerBase handler, bool isRaised)
	{
		SpearItemEquippedState state = EquippedState(handler);
		SetRaised(state, isRaised);
	}

	public virtual void TriggerReloadProxy(EquippedHandlerBase handler)
	{
		SpearItemEquippedState state = EquippedState(handler);
		TriggerReload(state);
	}

	/// <summary>
	/// One spear per load; GetAmmoType looks the ammo item up in GlobalItemManager by a fixed id.
	/// </summary>
	public int GetClipSize()
	{
		return 1;
	}

	public IItem GetAmmoType()
	{
		return Singleton<GlobalItemManager>.Instance.GetItem(128);
	}

	protected void TriggerReload(SpearItemEquippedState state)
	{
		state.Animator.SetTrigger("SingleLoad");
	}

	/// <summary>
	/// Starts lowered with TimeTillReady at 0.7 s, the same values EquipServer sets, so owner and
	/// server begin in step.
	/// </summary>
	protected override void EquipOwner(EquippedHandlerOwner player, SpearItemEquippedState state, bool gearSlot = false)
	{
		state.Storage = player.GetComponentByInterface<IStorable>();
		state.TimeTillReady = 0.7f;
		state.IsRaised = false;
	}

	protected override void OnReady(SpearItemEquippedState state, float delta)
	{
		state.Character.HasSightedWeapon = false;
	}

	/// <summary>
	/// Only starts a switch: it sets the countdown and the animation trigger, and the update loops
	/// flip IsRaised once TimeTillSwitched reaches zero. Asking for the current state does nothing.
	/// Sprint stays disabled for the switch plus one second, 2.5 s with the defaults.
	/// </summary>
	protected void SetRaised(SpearItemEquippedState state, bool isRaised)
	{
		if (state.IsRaised == isRaised)
		{
			return;
		}
		state.TimeTillSwitched = (isRaised ? _lowerTime : _raiseTime);
		if (state.Animator != null)
		{
			state.Animator.SetTrigger(isRaised ? "RaiseSpear" : "LowerSpear");
		}
		state.Character.DisableSprintTimeout(state.TimeTillSwitched + 1f);
	}

	/// <summary>
	/// Owner loop whose phases are checked in order, so only one acts per frame: switching, pending
	/// fire, reload toggle, new primary press, secondary. FireClient runs here for immediate local
	/// feedback, while the server runs the matching loop in UpdateEquippedServer.
	/// </summary>
	public override void UpdateEqippedOwner(float delta, ItemInstance itemInstance, EquippedHandlerOwner handler, ref InputControls input, int slotNumber, bool gearSlot = false)
	{
		SpearItemEquippedState state = EquippedState(handler);
		if (!UpdateCommon(state, delta))
		{
			return;
		}
		// Builds the HUD hint while HasInitialized is false, from the player's current Reload and
		// SecondaryFire bindings; UnEquipOwner clears the text.
		if (!state.HasInitialized)
		{
			string contextFormat = "EquipmentHUD/SpearContext".TryTranslation();
			string translatedMapping = string.Format("UI/InputElements/{0}", Singleton<OptionsManager>.Instance.ControlMappingQuery.GetMapping("Reload")).TryTranslation();
			string translatedMapping2 = string.Format("UI/InputElements/{0}", Singleton<OptionsManager>.Instance.ControlMappingQuery.GetMapping("SecondaryFire")).TryTranslation();
			Singleton<EquipmentContextHUD>.Instance.SetTextRaw(string.Format(contextFormat, translatedMapping, translatedMapping2));
			state.HasInitialized = true;
		}
		// A raised spear keeps sprint off by renewing a 0.5 s timeout every frame.
		if (state.IsRaised)
		{
			state.Character.DisableSprintTimeout(0.5f);
		}
		if (state.TimeTillSwitched > 0f)
		{
			state.TimeTillSwitched -= delta;
			// True only on the frame the countdown crosses 0.5 s, e.g. 0.55 minus delta 0.1 gives
			// 0.45; IsRaised still holds the pre-switch value at this point.
			if (state.TimeTillSwitched < 0.5f && state.TimeTillSwitched + delta > 0.5f)
			{
				state.Animator.SetWeaponType(state.IsRaised ? 11 : 12);
			}
			if (state.TimeTillSwitched <= 0f)
			{
				state.IsRaised = !state.IsRaised;
			}
			// Recording Primary during the switch keeps a press made in that time from counting as
			// a fresh press right after it.
			state.FirePrevious = input.Primary;
			return;
		}
		// Windup before the hit or throw; FireClient runs when it reaches zero, and a throw is
		// then followed by a 1.5 s wait.
		if (state.TimeTillFire > 0f)
		{
			state.TimeTillFire -= delta;
			if (state.TimeTillFire <= 0f)
			{
				FireClient(handler, state);
				if (state.IsRaised)
				{
					state.TimeTillReady = 1.5f;
				}
			}
			state.FirePrevious = input.Primary;
			return;
		}
		if (input.Reload)
		{
			SetRaised(state, !state.IsRaised);
			return;
		}
		if (input.Primary && !state.FirePrevious)
		{
			TriggerFire(state);
			state.FirePrevious = true;
			// Windup is 0.445 s for a stab and 0.15 s for a throw.
			state.TimeTillFire = ((!state.IsRaised) ? 0.445f : 0.15f);
			state.Character.DisableSprintTimeout(state.TimeTillFire);
			return;
		}
		// Secondary on a lowered spear only plays the fire animation here; the shove force is
		// applied in UpdateEquippedServer.
		if (input.Secondary)
		{
			if (!state.IsRaised)
			{
				TriggerFire(state);
				state.TimeTillReady = 1f;
				state.Character.DisableSprintTimeout(state.TimeTillReady);
			}
		}
		state.FirePrevious = false;
	}

	/// <summary>
	/// Raised: launches the preloaded projectile and drops the reference so it cannot launch twice,
	/// leaving the server to supply another. Lowered: casts up to _bladelength, plays hit feedback,
	/// claims antilag for hitboxes that need it and applies effects to an EntityStats found above
	/// the hit.
	/// </summary>
	protected virtual void FireClient(EquippedHandlerOwner handler, SpearItemEquippedState state)
	{
		Vector3 direction = state.OwnerMovement.ActualFireRotation * Vector3.forward;
		Vector3 origin = state.OwnerMovement.ActualFirePosition;
		if (state.IsRaised)
		{
			if (state.PreloadedProjectile != null)
			{
				IProjectile preloadedProjectile = state.PreloadedProjectile;
				if (preloadedProjectile == null || preloadedProjectile.GetGameObject() == null)
				{
					return;
				}
				preloadedProjectile.Launch(origin, Quaternion.LookRotation(direction), direction * _shotPower + Vector3.up * 5f, handler.gameObject, true, 0f);
				state.PreloadedProjectile = null;
			}
			state.Character.DisableSprintTimeout(0.5f);
			return;
		}
		RaycastHit? raycastHit = RaycastScene(state, origin, direction, _bladelength);
		if (!raycastHit.HasValue)
		{
			return;
		}
		RaycastHit hit = raycastHit.Value;
		EMaterialType type;
		bool isGood = false;
		// A structure attachment takes priority over MaterialConfig; with neither, the hit is
		// treated as Dirt. isGood is set only when the MinableEffect found is Damage.
		AttachmentData attachment = StructureManager.GetAttachment(new HitInfo(hit));
		if (attachment != null)
		{
			type = attachment.Prefab.GetMaterialType();
			if (attachment.Prefab.MinableEffect == EEntityFluidEffectType.Damage)
			{
				isGood = true;
			}
		}
		else
		{
			MaterialConfig materialConfig = hit.collider.transform.GetComponentInAncestors<MaterialConfig>();
			if (materialConfig == null)
			{
				type = EMaterialType.Dirt;
			}
			else
			{
				type = materialConfig.Material;
				if (materialConfig.MinableEffect == EEntityFluidEffectType.Damage)
				{
					isGood = true;
				}
			}
		}
		// The puff direction is the aim reflected off the surface normal.
		HitMaterial(handler, type, hit.point, Vector3.Reflect(direction, hit.normal), isGood);
		HitboxIdentifier hitbox = raycastHit.Value.transform.GetComponent<HitboxIdentifier>();
		// Hitboxes that need antilag are sent as a claim; damage for them arrives through
		// AntilagHitGrantedServer on the server.
		if (hitbox != null && hitbox.RequiresAntilag)
		{
			ClaimAntilagHit(handler, state, hitbox);
		}
		EntityStats entityStats = raycastHit.Value.transform.GetComponentInAncestors<EntityStats>();
		if (entityStats != null)
		{
			ApplyEffects(handler, entityStats, hit.point, hit.normal, direction, EHitboxItem.None);
		}
		// Marks the windup as spent and adds a 0.2 s recovery before the next action.
		state.TimeTillFire = -1f;
		state.TimeTillReady = 0.2f;
		state.Character.DisableSprintTimeout(state.TimeTillReady);
	}

	/// <summary>
	/// The antilag cast starts _bladelength ahead of the camera pivot along its forward, 3.5 units
	/// by default.
	/// </summary>
	protected override void GetAntilagCastDir(EquippedHandlerBase handler, out Vector3 bulletDir, out Vector3 origin)
	{
		SpearItemEquippedState state = EquippedState(handler);
		bulletDir = state.CamPivot.rotation * Vector3.forward;
		origin = state.CamPivot.position + bulletDir * _bladelength;
	}

	/// <summary>
	/// Feedback only: an impact sound chosen by material and isGood, a puff effect, and a good or
	/// bad swing animation.
	/// </summary>
	public void HitMaterial(EquippedHandlerBase handler, EMaterialType type, Vector3 position, Vector3 normal, bool isGood)
	{
		SpearItemEquippedState state = EquippedState(handler);
		AudioClip meleImpactSound = Singleton<AudioClipManager>.Instance.GetMeleImpactSound(type, isGood);
		state.AudioManager.ImpactSource.PlayOneShot(meleImpactSound);
		EffectManager.StandardPuff(type, position, normal);
		state.Animator.SetTrigger(isGood ? "SwingHitGood" : "SwingHitBad");
	}

	protected override void UnEquipOwner(EquippedHandlerOwner player, SpearItemEquippedState state, bool gearSlot = false)
	{
		state.Character.HasSightedWeapon = false;
		Singleton<EquipmentContextHUD>.Instance.SetTextRaw(string.Empty);
	}

	/// <summary>
	/// Proxies start lowered, matching the owner and server equip.
	/// </summary>
	protected override void EquipProxy(EquippedHandlerProxy player, SpearItemEquippedState state, bool gearSlot = false)
	{
		state.Character.HasSightedWeapon = true;
		state.IsRaised = false;
	}

	/// <summary>
	/// Proxies only follow raise switching, with the same 0.5 s weapon-type change and final flip
	/// as the owner loop.
	/// </summary>
	public override void UpdateEqippedProxy(float delta, ItemInstance itemInstance, EquippedHandlerProxy handler, int slotNumber, bool gearSlot = false)
	{
		SpearItemEquippedState state = EquippedState(handler);
		if (UpdateCommon(state, delta) && state.TimeTillSwitched > 0f)
		{
			state.TimeTillSwitched -= delta;
			if (state.TimeTillSwitched < 0.5f && state.TimeTillSwitched + delta > 0.5f)
			{
				state.Animator.SetWeaponType(state.IsRaised ? 11 : 12);
			}
			if (state.TimeTillSwitched <= 0f)
			{
				state.IsRaised = !state.IsRaised;
			}
		}
	}

	protected override void UnEquipProxy(EquippedHandlerProxy player, SpearItemEquippedState state, bool gearSlot = false)
	{
		state.Character.HasSightedWeapon = false;
	}

	/// <summary>
	/// Adds nowOffset to the recorded hit point before applying effects.
	/// </summary>
	protected override void AntilagHitGrantedServer(EquippedHandlerBase handler, HitInfo raycastHit, Vector3 nowOffset, EntityStats hitStats, EHitboxItem hitbox, Vector3 bulletDir)
	{
		ApplyEffects(handler, hitStats, raycastHit.Point + nowOffset, raycastHit.Normal, bulletDir, hitbox, 0.3f);
	}

	protected override void EquipServer(EquippedHandlerServer player, SpearItemEquippedState state, bool gearSlot = false)
	{
		state.Storage = player.GetStorage();
		state.TimeTillReady = 0.7f;
		state.IsRaised = false;
	}

	/// <summary>
	/// Server loop mirroring UpdateEqippedOwner without HUD or animation, adding projectile
	/// preloading, ammo use, network events for remote players and the rigidbody shove.
	/// </summary>
	public override void UpdateEquippedServer(float delta, ItemInstance itemInstance, EquippedHandlerServer handler, ref InputControls input, int slotNumber, bool gearSlot = false)
	{
		SpearItemEquippedState state = EquippedState(handler);
		if (!UpdateCommon(state, delta))
		{
			return;
		}
		// Keeps a projectile ready: after a throw clears it, the next update that passes
		// UpdateCommon spawns another and sends its view id to the owner through PreloadOwner.
		if (state.PreloadedProjectile == null)
		{
			GameObject projectileObject = Singleton<HNetworkManager>.Instance.NetInstantiate(_projectilePrefab, Vector3.zero, Quaternion.identity, GameManager.GetSceneTime());
			IProjectile projectile = projectileObject.GetComponentByInterface<IProjectile>();
			ReclaimableProjectileImpactBehavior reclaimBehavior = projectileObject.GetComponent<ReclaimableProjectileImpactBehavior>();
			// Stores the spear item on the projectile's ReclaimableProjectileImpactBehavior.
			reclaimBehavior.ReclaimItem = itemInstance.Item;
			// false marks the server copy; the owner calls SetData with true in
			// SetPreloadedProjectileOwner.
			projectile.SetData(false, handler.gameObject);
			state.PreloadedProjectile = projectile;
			PreloadOwner(projectileObject, handler);
		}
		if (!state.HasInitialized)
		{
			state.HasInitialized = true;
		}
		if (state.IsRaised)
		{
			state.Character.DisableSprintTimeout(0.5f);
		}
		if (state.TimeTillSwitched > 0f)
		{
			state.TimeTillSwitched -= delta;
			if (state.TimeTillSwitched <= 0f)
			{
				state.IsRaised = !state.IsRaised;
			}
			state.FirePrevious = input.Primary;
			return;
		}
		if (state.TimeTillFire > 0f)
		{
			state.TimeTillFire -= delta;
			if (state.TimeTillFire <= 0f)
			{
				FireServer(handler, state);
				// A throw takes one item off the stack and invalidates storage; the 1.5 s here
				// replaces the 1 s that FireServer set.
				if (state.IsRaised)
				{
					itemInstance.ReduceStackSize(1);
					state.Storage.Invalidate();
					state.TimeTillReady = 1.5f;
				}
			}
			state.FirePrevious = input.Primary;
			return;
		}
		if (input.Reload)
		{
			// Broadcasts the target raise state before the local switch starts.
			handler.AddEquipNetworkEvent(new NetworkEventTriggerSpearRaise
			{
				IsRaised = !state.IsRaised
			});
			SetRaised(state, !state.IsRaised);
			return;
		}
		if (input.Primary && !state.FirePrevious)
		{
			state.FirePrevious = true;
			state.TimeTillFire = ((!state.IsRaised) ? 0.445f : 0.15f);
			handler.AddEquipNetworkEvent(new NetworkEventTriggerFire());
			state.Character.DisableSprintTimeout(state.TimeTillFire);
			return;
		}
		if (input.Secondary)
		{
			if (!state.IsRaised)
			{
				handler.AddEquipNetworkEvent(new NetworkEventTriggerFire());
				Vector3 direction = state.CamPivot.rotation * Vector3.forward;
				Vector3 origin = state.CamPivot.position;
				// Shove ray is 3 units on the rigidbody layer; if the body found is kinematic and
				// the collider has a parent, the search runs again starting from that parent.
				if (Physics.Raycast(origin, direction, out var hitInfo, 3f, (int)LayerMaskManager.Rigidbodies))
				{
					Rigidbody rigidbody = hitInfo.collider.transform.GetComponentInAncestors<Rigidbody>();
					if (rigidbody != null && hitInfo.collider.transform.parent != null && rigidbody.isKinematic)
					{
						rigidbody = hitInfo.collider.transform.parent.GetComponentInAncestors<Rigidbody>();
					}
					if (rigidbody != null)
					{
						float baseForce = 300f;
						float massForce = rigidbody.mass * 2f;
						// The impulse follows the look direction tilted up by 0.4 and grows with
						// mass: a 50 kg body gets 300 + 100 = 400.
						Vector3 force = (direction + Vector3.up / 2.5f).normalized * (baseForce + massForce);
						rigidbody.AddForceAtPosition(force, hitInfo.point, ForceMode.Impulse);
					}
				}
				// 1 s recovery after a shove attempt, whether or not anything was hit.
				state.TimeTillReady = 1f;
			}
		}
		state.FirePrevious = false;
	}

	/// <summary>
	/// Raised: gives the projectile this item's _entityEffects for its impact, then launches it.
	/// Lowered: resolves the material like FireClient, broadcasts it as NetworkEventMaterialHit and
	/// applies damage where no antilag claim is needed.
	/// </summary>
	protected virtual void FireServer(EquippedHandlerServer handler, SpearItemEquippedState state)
	{
		Vector3 direction = state.CamPivot.rotation * Vector3.forward;
		Vector3 origin = state.CamPivot.position;
		if (state.IsRaised)
		{
			IProjectile preloadedProjectile = state.PreloadedProjectile;
			preloadedProjectile.GetImpactBehavior().EntityEffects = _entityEffects;
			preloadedProjectile.Launch(origin, Quaternion.LookRotation(direction), direction * _shotPower + Vector3.up * 5f, handler.gameObject);
			state.PreloadedProjectile = null;
			state.TimeTillReady = 1f;
			state.Character.DisableSprintTimeout(0.5f);
			return;
		}
		RaycastHit? raycastHit = RaycastScene(state, origin, direction, _bladelength);
		if (!raycastHit.HasValue)
		{
			return;
		}
		RaycastHit hit = raycastHit.Value;
		MaterialConfig materialConfig = hit.collider.transform.GetComponentInAncestors<MaterialConfig>();
		EMaterialType type;
		bool isGood;
		if (materialConfig == null)
		{
			type = EMaterialType.Dirt;
			isGood = false;
		}
		else
		{
			type = materialConfig.Material;
			isGood = false;
			if (materialConfig.MinableEffect == EEntityFluidEffectType.Damage)
			{
				isGood = true;
			}
		}
		// The attachment result overrides MaterialConfig, giving the same precedence as
		// FireClient.
		AttachmentData attachment = StructureManager.GetAttachment(new HitInfo(hit));
		if (attachment != null)
		{
			type = attachment.Prefab.GetMaterialType();
			isGood = attachment.Prefab.MinableEffect == EEntityFluidEffectType.Damage;
		}
		handler.AddEquipNetworkEvent(new NetworkEventMaterialHit
		{
			Material = type,
			Position = hit.point,
			Normal = Vector3.Reflect(direction, hit.normal),
			IsGood = isGood
		});
		Transform transform = hit.transform;
		HitboxIdentifier hitbox = transform.GetComponent<HitboxIdentifier>();
		EntityStats entityStats = transform.GetComponentInAncestors<EntityStats>();
		// Hitboxes that need antilag get no damage here; that path goes through the owner's claim
		// and AntilagHitGrantedServer.
		if (hitbox != null)
		{
			if (!hitbox.RequiresAntilag && entityStats != null)
			{
				ApplyEffects(handler, entityStats, hit.point, hit.normal, direction, EHitboxItem.None);
			}
		}
		else if (entityStats != null)
		{
			ApplyEffects(handler, entityStats, hit.point, hit.normal, direction, EHitboxItem.None);
			// An entity hit without a hitbox also gets an ArrowHit sound through its footstep
			// source, if it has a PlayerAudioManagerServer.
			PlayerAudioManagerServer audioManager = entityStats.GetComponent<PlayerAudioManagerServer>();
			if (audioManager != null)
			{
				audioManager.PlaySoundServerFootstepSource(ESoundGroupType.ArrowHit);
			}
		}
		state.TimeTillFire = -1f;
		state.TimeTillReady = 0.2f;
		state.Character.DisableSprintTimeout(state.TimeTillReady);
	}

	/// <summary>
	/// Destroys the unlaunched projectile over the network, but only while the network manager
	/// instance still exists.
	/// </summary>
	protected override void UnEquipServer(EquippedHandlerServer player, SpearItemEquippedState state, bool gearSlot = false)
	{
		state.Character.HasSightedWeapon = false;
		if (state.PreloadedProjectile != null)
		{
			UnityEngine.MonoBehaviour projectile = (UnityEngine.MonoBehaviour)state.PreloadedProjectile;
			if (Singleton<HNetworkManager>.HasInstance() && projectile != null && projectile.gameObject != null)
			{
				Singleton<HNetworkManager>.Instance.NetDestroy(projectile.gameObject.uLinkNetworkView());
			}
		}
	}

	/// <summary>
	/// Builder-style setters return this so item definitions can chain them.
	/// </summary>
	public SpearItem ShotPower(float power)
	{
		_shotPower = power;
		return this;
	}

	public float GetShotPower()
	{
		return _shotPower;
	}

	public SpearItem ProjectilePrefab(string prefab)
	{
		_projectilePrefab = prefab;
		return this;
	}

	public SpearItem SetFireSoundGroup(ESoundGroupType soundGroup)
	{
		_fireSoundGroup = soundGroup;
		return this;
	}

	/// <summary>
	/// Sends the projectile's network view id as an equip event for the owner to pick up the same
	/// object.
	/// </summary>
	protected void PreloadOwner(GameObject projectile, EquippedHandlerBase handler)
	{
		handler.AddEquipNetworkEvent(new NetworkEventPreloadProjectile
		{
			NetworkViewId = projectile.GetComponent<global::uLink.NetworkView>().viewID
		});
	}

	/// <summary>
	/// Owner side of preloading: marks the projectile as the owner's copy and stores it for
	/// FireClient to launch.
	/// </summary>
	public void SetPreloadedProjectileOwner(EquippedHandlerBase handler, IProjectile projectile)
	{
		SpearItemEquippedState state = EquippedState(handler);
		projectile.SetData(true, handler.gameObject);
		state.PreloadedProjectile = projectile;
	}

	/// <summary>
	/// Resets a broken projectile buffer at most once per 0.5 s. Only when TimeTillReady has run
	/// out does the server re-send the current projectile id and the owner drop its reference, and
	/// setting TimeTillReady then blocks repeats.
	/// </summary>
	public void DestroyProjectileBufferWithTimeout(EquippedHandlerBase handler)
	{
		SpearItemEquippedState state = EquippedState(handler);
		DebugHelper.Dump("Bullet buffer corrupt, refreshing", 2345, DebugLoggingLevel.High);
		if (!(state.TimeTillReady > 0f))
		{
			if (global::uLink.Network.isServer)
			{
				PreloadOwner(state.PreloadedProjectile.GetGameObject(), handler);
			}
			if (state.IsOwner)
			{
				state.PreloadedProjectile = null;
			}
			state.TimeTillReady = 0.5f;
		}
	}
}
