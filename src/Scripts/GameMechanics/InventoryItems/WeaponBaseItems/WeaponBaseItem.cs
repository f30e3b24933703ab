/*
 * Shared base for equippable weapon items. Each public equip and unequip entry point for owner,
 * proxy and server runs common setup or teardown on a per-handler equipped state and the animator,
 * then dispatches to the matching abstract role hook. UpdateCommon holds back per-frame updates
 * behind a short ready delay and fires OnReady once when it ends. The class also supplies scene
 * ray and sphere casts that skip the wielder, the antilag claim-and-verify flow that applies the
 * item's entity effects, cached effects text, profile stream serialization, and fluent
 * configuration that returns the leaf type.
 */
using System.Text;
using UnityEngine;
using System.Collections.Generic;
using Assets.Scripts.Core;

public abstract partial class WeaponBaseItem<TLeafClass, TEquippedState> : BaseItem<TLeafClass, TEquippedState>, IWeaponBaseItem
    where TEquippedState : ItemBaseEquippedState, new()
    where TLeafClass : WeaponBaseItem<TLeafClass, TEquippedState>
{
    /// <summary>
    /// Mesh attachment shown on equip and hidden on unequip; None skips both.
    /// </summary>
    protected ECharacterMeshAttachment alm = ECharacterMeshAttachment.None;
    protected int _animationWeaponType;
    /// <summary>
    /// Applied in list order on each granted hit, and listed in the effects string.
    /// </summary>
    protected List<IEntityEffect> _entityEffects = new List<IEntityEffect>();
    protected LocalizedComplexString _effectsString;

    /// <summary>
    /// Reused by every ApplyEffects call, so its fields hold only the latest hit.
    /// </summary>
    private readonly EntityEffectSourceData _effectSourceData = new EntityEffectSourceData();
    private string _description;

    protected abstract void EquipOwner(EquippedHandlerOwner player, TEquippedState state, bool gearSlot = false);
    public abstract void UpdateEqippedOwner(float delta, ItemInstance itemInstance, EquippedHandlerOwner handler, ref InputControls input, int slotNumber, bool gearSlot = false);
    protected abstract void UnEquipOwner(EquippedHandlerOwner player, TEquippedState state, bool gearSlot = false);
    protected abstract void EquipProxy(EquippedHandlerProxy player, TEquippedState state, bool gearSlot = false);
    public abstract void UpdateEqippedProxy(float delta, ItemInstance itemInstance, EquippedHandlerProxy handler, int slotNumber, bool gearSlot = false);
    protected abstract void UnEquipProxy(EquippedHandlerProxy player, TEquippedState state, bool gearSlot = false);
    protected abstract void EquipServer(EquippedHandlerServer player, TEquippedState state, bool gearSlot = false);
    public abstract void UpdateEquippedServer(float delta, ItemInstance itemInstance, EquippedHandlerServer handler, ref InputControls input, int slotNumber, bool gearSlot = false);
    protected abstract void UnEquipServer(EquippedHandlerServer player, TEquippedState state, bool gearSlot = false);

    /// <summary>
    /// Minimum entity-time gap between hits granted by ClaimHit.
    /// </summary>
    private int _maxAttackSpeed = 10;
    /// <summary>
    /// Maximum distance for ClaimHit, compared squared: 4 gives 16.
    /// </summary>
    private float _maxRange = 4f;

    public WeaponBaseItem(int itemId, string nameKey, string iconName) : base(itemId, nameKey, iconName)
    {
    }

    public void EquipOwner(EquippedHandlerOwner player, int slotNumber, bool gearSlot = false)
    {
        // Common setup runs first, so the role hook receives a filled-in state.
        TEquippedState state = EquipCommon(player);
        state.OwnerMovement = player.GetComponent<NetMovementClientOwner>();
        state.IsOwner = true;
        EquipOwner(player, state, gearSlot);
    }

    /// <summary>
    /// Builds a fresh state from the player's components. CamPivot and CamPosition children must
    /// exist, because their transforms are read without null checks.
    /// </summary>
    private TEquippedState EquipCommon(EquippedHandlerBase player)
    {
        TEquippedState state = CreateEquippedState(player);
        state.Character = player.GetComponent<CharacterMotorSimple>();
        state.Animator = player.GetComponent<CharacterAnimationInputs>();
        state.CamPivot = player.GetComponentInChildren<CamPivot>().gameObject.transform;
        state.PlayerStats = player.GetComponent<EntityStats>();
        state.EntityManager = player.GetComponent<NetworkEntityManagerBase>();
        state.AudioManager = player.GetComponent<PlayerAudioManager>();
        state.ThirdPersonCamPos = player.GetComponentInChildren<CamPosition>().transform;
        // 0.3 s must pass before UpdateCommon lets updates run.
        state.TimeTillReady = 0.3f;
        state.TimeTillGet = 0f;
        if (state.Animator != null)
        {
            state.Animator.SetWeaponType(_animationWeaponType);
            state.Animator.SetTrigger("EquipGeneral");
            if (alm != ECharacterMeshAttachment.None)
            {
                state.Animator.SetAttachmentVisible(alm, true);
            }
        }
        return state;
    }

    /// <summary>
    /// The role hook runs before the state is destroyed, so it can still read the state.
    /// </summary>
    public void UnEquipOwner(EquippedHandlerOwner player, int slotNumber, bool gearSlot = false)
    {
        TEquippedState state = UnEquipCommon(player);
        UnEquipOwner(player, state, gearSlot);
        DestroyEquippedState(player);
    }

    /// <summary>
    /// Reverses EquipCommon's animator changes and sets weapon type back to 0.
    /// </summary>
    private TEquippedState UnEquipCommon(EquippedHandlerBase player)
    {
        var state = EquippedState(player);
        if(state.Animator != null)
        {
            if (alm != ECharacterMeshAttachment.None)
                state.Animator.SetAttachmentVisible(alm, false);
            state.Animator.SetBool("Reloading", false);
            state.Animator.SetTrigger("EquipGeneral");
            state.Animator.SetWeaponType(0);
        }
        return state;
    }

    public void EquipProxy(EquippedHandlerProxy player, int slotNumber, bool gearSlot = false)
    {
        TEquippedState state = EquipCommon(player);
        EquipProxy(player, state, gearSlot);
    }

    public void UnEquipProxy(EquippedHandlerProxy player, int slotNumber, bool gearSlot = false)
    {
        TEquippedState state = UnEquipCommon(player);
        UnEquipProxy(player, state, gearSlot);
        DestroyEquippedState(player);
    }

    public void EquipServer(EquippedHandlerServer player, int slotNumber, bool gearSlot = false)
    {
        TEquippedState state = EquipCommon(player);
        EquipServer(player, state, gearSlot);
    }

    public void UnEquipServer(EquippedHandlerServer player, int slotNumber, bool gearSlot = false)
    {
        TEquippedState state = UnEquipCommon(player);
        UnEquipServer(player, state, gearSlot);
        DestroyEquippedState(player);
    }

    public string GetWorldPrefabName()
    {
        return GroundPrefabName;
    }

    public override bool IsUnique()
    {
        return false;
    }

    /// <summary>
    /// Only the Profile type carries data: name key, icon and ground prefab, in that order.
    /// ReadFromStream reads the same order.
    /// </summary>
    public void WriteToStream(uLink.BitStream stream, EItemStateType type)
    {
        if (type == EItemStateType.Profile)
        {
            stream.Write<string>(NameKey);
            stream.Write<string>(IconName);
            stream.Write<string>(GroundPrefabName);
        }
    }

    public void ReadFromStream(uLink.BitStream stream, EItemStateType type)
    {
        if (type == EItemStateType.Profile)
        {
            NameKey = stream.Read<string>();
            IconName = stream.Read<string>();
            GroundPrefabName = stream.Read<string>();
        }
    }

    /// <summary>
    /// Returns the nearest hit on the weapon-hit mask, or null if none. It skips colliders under
    /// the wielder's own EntityStats, and trigger colliders without a HitboxIdentifier unless they
    /// are on layer 23.
    /// </summary>
    protected virtual RaycastHit? RaycastScene(ItemBaseEquippedState state, Vector3 origin, Vector3 vector, float distance)
    {
        RaycastHit[] hits = Physics.RaycastAll(origin, vector, distance, (int) LayerMaskManager.WeaponHit);
        RaycastHit? bestHit = null;
        double bestDist = double.MaxValue;
        for (int i = 0; i < hits.Length; i++)
        {
            EntityStats hitStats = hits[i].transform.GetComponentInAncestors<EntityStats>();
            HitboxIdentifier hitInfo = hits[i].transform.GetComponent<HitboxIdentifier>();

            // && binds tighter than ||, so each clause is a separate skip condition.
            if (hitStats != null && hitStats == state.PlayerStats ||
                hitInfo == null && hits[i].collider.isTrigger && hits[i].collider.gameObject.layer != 23) continue;
            if (hits[i].distance < bestDist)
            {
                bestHit = hits[i];
                bestDist = hits[i].distance;
            }
        }

        return bestHit;
    }

    /// <summary>
    /// Same nearest-hit choice, but the sphere cast covers all layers, and every non-hitbox trigger
    /// is skipped with no layer exception.
    /// </summary>
    protected virtual RaycastHit? SphereCastScene(ItemBaseEquippedState state, Vector3 origin, Vector3 vector, float distance, float radius)
    {
        RaycastHit[] hits = Physics.SphereCastAll(origin, radius, vector, distance);
        RaycastHit? bestHit = null;
        double bestDist = double.MaxValue;
        for (int i = 0; i < hits.Length; i++)
        {
            EntityStats hitStats = hits[i].transform.GetComponentInAncestors<EntityStats>();
            HitboxIdentifier hitInfo = hits[i].transform.GetComponent<HitboxIdentifier>();

            if (hitStats != null && hitStats == state.PlayerStats ||
                hitInfo == null && hits[i].collider.isTrigger) continue;
            if (hits[i].distance < bestDist)
            {
                bestHit = hits[i];
                bestDist = hits[i].distance;
            }
        }

        return bestHit;
    }

    /// <summary>
    /// Sends a hit claim carrying the hitbox, the target's entity time, this entity's time and the
    /// target's view ID.
    /// </summary>
    protected virtual void ClaimAntilagHit(EquippedHandlerBase handler, ItemBaseEquippedState state, HitboxIdentifier hitInfo)
    {
        uLink.NetworkViewBase nv = hitInfo.transform.GetComponent<HitboxIdentifier>().NetworkView;

        handler.AddEquipNetworkEvent(new NetworkEventClaimAntilagHit
        {
            Hitbox = hitInfo.Item,
            HitTime = nv.GetComponent<NetworkEntityManagerBase>().EntityTime,
            ExecutionTime = state.EntityManager.EntityTime,
            Target = nv.viewID
        }, false);
    }

    /// <summary>
    /// The default cast starts at the camera pivot and points along its forward axis; overrides may
    /// change both.
    /// </summary>
    protected virtual void GetAntilagCastDir(EquippedHandlerBase handler, out Vector3 bulletDir, out Vector3 origin)
    {
        TEquippedState state = EquippedState(handler);
        bulletDir = state.CamPivot.rotation * Vector3.forward;
        origin = state.CamPivot.position;
    }

    protected virtual void AntilagHitGrantedServer(EquippedHandlerBase handler, HitInfo raycastHit, Vector3 nowOffset, EntityStats hitStats, EHitboxItem hitbox, Vector3 bulletDir)
    {
        // Effects land at the verified point shifted by nowOffset.
        ApplyEffects(handler, hitStats, raycastHit.Point + nowOffset, raycastHit.Normal, bulletDir, hitbox);
    }

    /// <summary>
    /// Server-side check of a claimed hit. It rejects targets beyond _maxRange and claims arriving
    /// sooner than _maxAttackSpeed after the last granted hit. It then verifies the claimed hitbox
    /// against hitbox history and falls back to any hitbox along the ray.
    /// </summary>
    public virtual void ClaimHit(EquippedHandlerBase handler, uLink.NetworkView target, EHitboxItem hitbox, int targetHitTime, int playerTime)
    {
        TEquippedState state = EquippedState(handler);
        Vector3 origin;
        Vector3 bulletDir;
        GetAntilagCastDir(handler, out bulletDir, out origin);
        HitboxHistoryManager hitbox2 = target.GetComponent<HitboxHistoryManager>();
        EntityStats stats = target.transform.GetComponentInAncestors<EntityStats>();
        // With the defaults, a target 5 units away gives 25 > 16 and is rejected. A claim 7 time
        // units after the last hit is also rejected, since 7 < 10.
        if ((hitbox2.transform.position - handler.transform.position).sqrMagnitude > _maxRange * _maxRange || 
            state.EntityManager.EntityTime - state.LastHitTime < _maxAttackSpeed)
        {
            return;
        }
        HitInfo raycastHit;
        Vector3 vector2;
        if (hitbox2.VerifyHit(targetHitTime, hitbox, origin, bulletDir, out raycastHit, out vector2))
        {
            AntilagHitGrantedServer(handler, raycastHit, vector2, stats, hitbox, bulletDir);
            state.LastHitTime = state.EntityManager.EntityTime;
        }
        else if (hitbox2.VerifyHitAny(targetHitTime, origin, bulletDir, out raycastHit, out vector2, out hitbox))
        {
            AntilagHitGrantedServer(handler, raycastHit, vector2, stats, hitbox, bulletDir);
            state.LastHitTime = state.EntityManager.EntityTime;
        }
    }

    /// <summary>
    /// Returns false while the delay runs, including the frame it expires, when OnReady fires once.
    /// For example, with a 0.3 delay and 0.2 s frames: frame 1 leaves 0.1, frame 2 reaches -0.1 and
    /// fires OnReady, and frame 3 returns true.
    /// </summary>
    protected bool UpdateCommon(ItemBaseEquippedState state, float delta)
    {
        if (state.TimeTillReady > 0)
        {
            state.TimeTillReady -= delta;
            if (state.TimeTillReady <= 0)
            {
                OnReady((TEquippedState) state, delta);
            }
            return false;
        }
        return true;
    }

    protected virtual void OnReady(TEquippedState state, float delta)
    {
    }

    protected virtual void ApplyEffects(EquippedHandlerBase handler, EntityStats target, Vector3 hitPoint, Vector3 normal, Vector3 velocity, EHitboxItem hitbox = EHitboxItem.None, float weight = 1f)
    {
        // The shared source data is filled first, then each effect receives the same hitbox and
        // weight.
        _effectSourceData.EntitySource = handler.gameObject;
        _effectSourceData.HasLocation = true;
        _effectSourceData.Hitbox = hitbox;
        _effectSourceData.Location = hitPoint;
        _effectSourceData.Normal = normal;
        _effectSourceData.Velocity = velocity;
        for (int i = 0; i < _entityEffects.Count; i++)
        {
            _entityEffects[i].Apply(target, _effectSourceData, hitbox, weight);
        }
    }

    public override string GetNameKey()
    {
        return NameKey;
    }

    public override string GetIconName()
    {
        return IconName;
    }

    public override EEquipType GetEquipType()
    {
        return EEquipType.Equipable;
    }

    /// <summary>
    /// Built from each effect's description, one per line with a trailing newline. It is rebuilt
    /// while the cache is invalid or empty, so with no effects it rebuilds on every call.
    /// </summary>
    public override string GetEffectsString()
    {
        if (!_effectsString.Valid || string.IsNullOrEmpty(_effectsString.String))
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < _entityEffects.Count; i++)
            {
                sb.AppendFormat("{0}\n", _entityEffects[i].GetDescriptionString());
            }
            _effectsString = new LocalizedComplexString(sb.ToString());
        }
        return _effectsString.String;
    }

    /// <summary>
    /// The cast succeeds when the subclass names itself as TLeafClass, as ThrowableItem does.
    /// </summary>
    public TLeafClass AddEffect(IEntityEffect effect)
    {
        _entityEffects.Add(effect);
        return (TLeafClass) this;
    }

    public List<IEntityEffect> GetEffects()
    {
        // Returns the live list, not a copy.
        return _entityEffects;
    }

    public TLeafClass AnimationWeaponType(int type)
    {
        _animationWeaponType = type;
        return (TLeafClass) this;
    }

    public TLeafClass MeshAttachment(ECharacterMeshAttachment attachment)
    {
        alm = attachment;
        return (TLeafClass)this;
    }

    /// <summary>
    /// Explicit IItem members forward to the base class members.
    /// </summary>
    bool IItem.IsSlotType(ESlotType type)
    {
        return IsSlotType(type);
    }

    List<EToolTipPanel> IItem.GetToolTipLayout()
    {
        return GetToolTipLayout();
    }

    float IItem.GetWeight()
    {
        return GetWeight();
    }

    string IItem.GetDescriptionTag()
    {
        return GetDescriptionTag();
    }

    int IItem.ItemId
    {
        get { return ItemId; }
        set { ItemId = value; }
    }

    int IItem.MaxStackSize
    {
        get { return MaxStackSize; }
    }

    List<EntityStatResourceTransition> IItem.ResourceTransitions
    {
        get { return ResourceTransitions; }
        set { ResourceTransitions = value; }
    }

    List<EntityStatEventTransition> IItem.EventTransitions
    {
        get { return EventTransitions; }
        set { EventTransitions = value; }
    }

    bool IItem.WillDropOnDeath { get { return this.WillDropOnDeath; } }
}
