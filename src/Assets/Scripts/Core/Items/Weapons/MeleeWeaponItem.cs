/*
 * Runs a melee swing on the owning client and on the server with the same timeline. A trigger
 * starts a countdown, and inside a hit window a ray of blade length is cast on each update. The
 * first hit picks a surface material, plays or broadcasts the impact and applies entity effects.
 * The hit counts as good when the struck surface's minable effect matches PrimaryEffectType, which
 * selects the shorter reset. Hitboxes that need antilag are claimed by the owner and resolved on
 * the server in AntilagHitGrantedServer. Proxies start only the swing timer and animation through
 * TriggerFireProxy.
 */
using UnityEngine;

/// <summary>
/// melee weapons
/// </summary>
public class MeleeWeaponItem : WeaponBaseItem<MeleeWeaponItem, MeleeWeaponEquippedState>, IEquipMaterialHit
{
    #region variables
    /// <summary>
    /// Extra delay added to every reset time; it stays 0 unless AddSwingDelay sets it.
    /// </summary>
    private float _swindDelay;
    [SerializeField]
    private float _pointOfImpact = 0.2f;
    [SerializeField]
    private float _resetTimer = 0.5f;
    [SerializeField]
    private float _useTime = 0.6f;
    [SerializeField]
    private float _bladeLength = 3f;

    /// <summary>
    /// Reset after a good hit; _badResetTime applies after any other hit.
    /// </summary>
    [SerializeField]
    private float _goodResetTime = 0.3f;
    [SerializeField]
    private float _badResetTime = 1f;
    [SerializeField]
    private float _pointOfPastHit = .1f;

    /// <summary>
    /// Compared with the minable effect of the struck attachment or MaterialConfig to decide a good
    /// hit.
    /// </summary>
    protected EEntityFluidEffectType PrimaryEffectType = EEntityFluidEffectType.MineHealth;
    #endregion
    /// <summary>
    /// Invoked with the hit stats and the handler after effects are applied, on both the owner and
    /// the server.
    /// </summary>
    public EntityStatsEvent OnStatsHit = new EntityStatsEvent();
    #region Setup
    public MeleeWeaponItem(int itemId, string nameKey, string iconName) : base(itemId, nameKey, iconName)
    {
        AddTooltipPanel(EToolTipPanel.Damage);
        SetDescriptionTag("Items/Descriptions/Generic Melee Item");
    }
    /// <summary>
    /// adds minable decal effects if this material hits certain blocks
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public MeleeWeaponItem SetPrimaryEffect(EEntityFluidEffectType type)
    {
        PrimaryEffectType = type;
        return this;
    }
    #endregion
    #region AbstractImplementations
    //client
    #region owner
    protected override void EquipOwner(EquippedHandlerOwner player, MeleeWeaponEquippedState state, bool gearSlot = false)
    {
    }
    protected override void OnReady(MeleeWeaponEquippedState state, float delta)
    {
    }
    public override void UpdateEqippedOwner(float delta, ItemInstance itemInstance, EquippedHandlerOwner handler, ref InputControls input, int slotNumber, bool gearSlot = false)
    {
        var state = EquippedState(handler);
        if (!UpdateCommon(state, delta))
            return;
        //Primary should really be named trigger
        if (input.Primary && state.TimeTillUse <= 0)
            TriggerSwing(state);
        // The countdown runs only while a swing is active; a hit sets it to -1, which stops this
        // branch.
        if (state.TimeTillUse > 0)
        {
            state.TimeTillUse -= delta;
            // No hit before the countdown ran out: reset with _resetTimer plus the swing delay.
            if (state.TimeTillUse <= 0)
                state.TimeTillReady = _resetTimer + _swindDelay;
            else if (state.TimeTillUse < _pointOfImpact && state.TimeTillUse > _pointOfPastHit)
            {
                var pos = state.OwnerMovement.ActualFirePosition;
                var rot = state.OwnerMovement.ActualFireRotation * Vector3.forward;
                var raycast = RaycastScene(state, pos, rot, _bladeLength);
                if (raycast != null)
                {
                    var ray = raycast.Value;
                    EMaterialType material;
                    var isGood = false;

                    // A structure attachment decides the material first; otherwise the nearest
                    // MaterialConfig up the hierarchy does, and with neither the material is Dirt.
                    var bin = StructureManager.GetAttachment(new HitInfo(ray));
                    if (bin != null)
                    {
                        material = bin.Prefab.GetMaterialType();
                        if (bin.Prefab.MinableEffect == PrimaryEffectType)
                            isGood = true;
                    }
                    else
                    {

                        var config = ray.collider.transform.GetComponentInAncestors<MaterialConfig>();
                        if (config == null)
                        {
                            material = EMaterialType.Dirt; //Default Hit
                        }
                        else
                        {
                            material = config.Material;
                            if (config.MinableEffect == PrimaryEffectType)
                                isGood = true;
                        }
                    }
                    // The impact is shown locally, using the aim direction reflected about the
                    // surface normal.
                    HitMaterial(handler, material, ray.point, Vector3.Reflect(rot, ray.normal), isGood);
                    var hitBox = raycast.Value.transform.GetComponent<HitboxIdentifier>();
                    // Hitboxes that need antilag are claimed for the server to check.
                    if (hitBox != null && hitBox.RequiresAntilag)
                        ClaimAntilagHit(handler, state, hitBox);
                    // The owner also applies effects locally to any EntityStats found up the
                    // hierarchy.
                    var stats = raycast.Value.transform.GetComponentInAncestors<EntityStats>();
                    if (stats != null)
                    {
                        ApplyEffects(handler, stats, ray.point, ray.normal, rot);
                        OnStatsHit.Invoke(stats, handler);
                    }
                    // Example of the reset: with no swing delay, a good hit waits 0.3 and a bad
                    // one 1. Sprint stays disabled for the same time.
                    state.TimeTillUse = -1f;
                    state.TimeTillReady = _swindDelay + (isGood ? _goodResetTime : _badResetTime);
                    state.Character.DisableSprintTimeout(state.TimeTillReady);
                }
            }
        }
    }

    protected override void UnEquipOwner(EquippedHandlerOwner player, MeleeWeaponEquippedState state, bool gearSlot = false)
    {
    }
    #endregion
    #region proxy
    protected override void EquipProxy(EquippedHandlerProxy player, MeleeWeaponEquippedState state, bool gearSlot = false)
    {
    }
    /// <summary>
    /// Proxies run only the shared UpdateCommon step.
    /// </summary>
    public override void UpdateEqippedProxy(float delta, ItemInstance itemInstance, EquippedHandlerProxy handler, int slotNumber, bool gearSlot = false)
    {
        var state = EquippedState(handler);
        if (!UpdateCommon(state, delta))
            return;
    }
    protected override void UnEquipProxy(EquippedHandlerProxy player, MeleeWeaponEquippedState state, bool gearSlot = false)
    {
    }
    #endregion
    // server
    #region server
    protected override void EquipServer(EquippedHandlerServer player, MeleeWeaponEquippedState state, bool gearSlot = false)
    {
    }
    public override void UpdateEquippedServer(float delta, ItemInstance itemInstance, EquippedHandlerServer handler, ref InputControls input, int slotNumber, bool gearSlot = false)
    {
        var state = EquippedState(handler);
        if (!UpdateCommon(state, delta))
            return;
        //Primary should really be named trigger
        if (input.Primary && state.TimeTillUse <= 0)
        {
            TriggerSwing(state);
            // Broadcasts the swing so clients start the same animation.
            handler.AddEquipNetworkEvent(new NetworkEventTriggerFire(), true);
        }
        if (state.TimeTillUse > 0)
        {
            state.TimeTillUse -= delta;
            if (state.TimeTillUse <= 0)
                state.TimeTillReady = _resetTimer + _swindDelay;
            else if (state.TimeTillUse < _pointOfImpact && state.TimeTillUse > _pointOfPastHit)
            {
                var pos = state.CamPivot.position;
                var rot = state.CamPivot.rotation * Vector3.forward;
                var raycast = RaycastScene(state, pos, rot, _bladeLength);
                if (raycast != null)
                {
                    var ray = raycast.Value;
                    // The MaterialConfig is read first and a structure attachment overrides it,
                    // which gives the same priority as on the owner.
                    var config = ray.collider.transform.GetComponentInAncestors<MaterialConfig>();
                    EMaterialType material;
                    var isGood = false;
                    if (config == null)
                    {
                        material = EMaterialType.Dirt; //Default Hit
                    }
                    else
                    {
                        material = config.Material;
                        if (config.MinableEffect == PrimaryEffectType)
                            isGood = true;
                    }
                    var bin = StructureManager.GetAttachment(new HitInfo(ray));
                    if (bin != null)
                    {
                        material = bin.Prefab.GetMaterialType();
                        isGood = bin.Prefab.MinableEffect == PrimaryEffectType;
                    }
                    // Clients show the impact from this event.
                    handler.AddEquipNetworkEvent(new NetworkEventMaterialHit()
                    {
                        Material = material,
                        Position = ray.point,
                        Normal = Vector3.Reflect(rot, ray.normal),
                        IsGood = isGood
                    }, true);
                    var tx = ray.transform;
                    //apply effect
                    var hitBox = tx.GetComponent<HitboxIdentifier>();
                    var stats = tx.GetComponentInAncestors<EntityStats>();
                    // Hits on antilag hitboxes are skipped here and handled in
                    // AntilagHitGrantedServer.
                    if (hitBox != null)
                    {
                        if (!hitBox.RequiresAntilag && stats != null)
                        {
                            ApplyEffects(handler, stats, ray.point, ray.normal, rot);
                            OnStatsHit.Invoke(stats, handler);
                        }
                    }
                    else if (stats != null)
                    {
                        ApplyEffects(handler, stats, ray.point, ray.normal, rot);
                        OnStatsHit.Invoke(stats, handler);
                        // A struck entity with server audio plays the ArrowHit sound group.
                        var audio = stats.GetComponent<PlayerAudioManagerServer>();
                        if (audio != null)
                            audio.PlaySoundServerFootstepSource(ESoundGroupType.ArrowHit);
                    }
                    state.TimeTillUse = -1f;
                    state.TimeTillReady = _swindDelay + (isGood ? _goodResetTime : _badResetTime);
                    state.Character.DisableSprintTimeout(state.TimeTillReady);
                }
            }
        }
    }
    /// <summary>
    /// Applies effects at the rewound hit point moved by nowOffset, passing the hitbox that was
    /// struck.
    /// </summary>
    protected override void AntilagHitGrantedServer(EquippedHandlerBase handler, HitInfo raycastHit, Vector3 nowOffset, EntityStats hitStats, EHitboxItem hitbox, Vector3 bulletDir)
    {
        ApplyEffects(handler, hitStats, raycastHit.Point + nowOffset, raycastHit.Normal, bulletDir, hitbox);
        OnStatsHit.Invoke(hitStats, handler);
    }
    /// <summary>
    /// Casts along the camera pivot's forward direction from a point one blade length ahead: with a
    /// blade length of 3 the origin is 3 units in front of the pivot.
    /// </summary>
    protected override void GetAntilagCastDir(EquippedHandlerBase handler, out Vector3 bulletDir, out Vector3 origin)
    {
        var state = EquippedState(handler);
        bulletDir = state.CamPivot.rotation * Vector3.forward;
        origin = state.CamPivot.position + bulletDir * _bladeLength;
    }
    protected override void UnEquipServer(EquippedHandlerServer player, MeleeWeaponEquippedState state, bool gearSlot = false)
    {
    }
    #endregion

    #endregion

    #region Triggers
    public void TriggerFireProxy(EquippedHandlerBase handler)
    {
        var state = EquippedState(handler);
        TriggerSwing(state);
    }
    /// <summary>
    /// Starts the swing countdown at _useTime and disables sprint for the same time.
    /// </summary>
    private void TriggerSwing(MeleeWeaponEquippedState state)
    {
        state.TimeTillUse = _useTime;
        state.Character.DisableSprintTimeout(state.TimeTillUse);
        //if the ai is using a gun, it has no animator
        if (state.Animator != null)
            state.Animator.SetTrigger("Fire");
    }
    /// <summary>
    /// Plays the melee impact sound for the material and good flag, spawns a puff and triggers the
    /// good or bad swing-hit animation.
    /// </summary>
    public void HitMaterial(EquippedHandlerBase handler, EMaterialType type, Vector3 position, Vector3 normal, bool isGood)
    {
        var state = EquippedState(handler);
        state.AudioManager.ImpactSource.PlayOneShot(Singleton<AudioClipManager>.Instance.GetMeleImpactSound(type, isGood));
        EffectManager.StandardPuff(type, position, normal);
        state.Animator.SetTrigger(isGood ? "SwingHitGood" : "SwingHitBad");
    }
    #endregion
    #region Setters
    /// <summary>
    /// Sets the extra delay added to every reset; returns this for chaining.
    /// </summary>
    public MeleeWeaponItem AddSwingDelay(float delay)
    {
        _swindDelay = delay;
        return this;
    }
    #endregion
    /// <summary>
    /// Localization key for the tooltip class label.
    /// </summary>
    public override string GetClassTag()
    {
        return "Tooltips/Melee Weapon";
    }
}
