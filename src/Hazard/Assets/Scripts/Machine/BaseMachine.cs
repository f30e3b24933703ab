/*
 * Shared base for placed machines. Awake caches the entity's stats, storage, usable and attachment
 * components. On each slow tick the machine picks a think rate from its power state, then hands
 * off to the subclass's Think. Items and liquids that arrive through resource ports go into that
 * storage or into the stats' fluid effects. A client calls Initialize so the server re-sends
 * machine and storage state, and HasAuthority makes the server-side permission checks.
 */
using System;
using Assets.Scripts.Core;
using UnityEngine;
using uLink;

public abstract class BaseMachine<T> : SlowUpdaterRefTracked<T>, IResourcePortEndHandler, IResourcePortStartHandler, IComponentSerializable, IMachine where T : SlowUpdaterRefTracked<T>
{
    protected EntityStats Stats;
    protected IStorable Storage;
    protected StaticConstructionAttachment Attachment;
    protected IUsable Usable;

    public float UnpoweredThinkCoefficient = 0.25f;

    protected BaseMachine()
    {
    }

    public virtual void Awake()
    {
        Stats = GetComponent<EntityStats>();
        Storage = gameObject.GetComponentByInterface<IStorable>();
        Usable = gameObject.GetComponentByInterface<IUsable>();
        Attachment = GetComponent<StaticConstructionAttachment>();
    }

    protected abstract float Think(float tickSize);

    public override float SlowUpdate(float tickSizes)
    {
        // A powered machine gets a coefficient of 1 and an unpowered one gets
        // UnpoweredThinkCoefficient, which is 0.25 by default. The value is also copied into Stats
        // when Stats is present.
        ThinkCoefficient = GetPowered() ? 1f : UnpoweredThinkCoefficient;

        if (Stats)
        {
            Stats.ThinkCoefficient = ThinkCoefficient;
        }

        return Think(tickSizes);
    }

    public abstract bool GetPowered();

    /// <summary>
    /// Returns whatever was not taken: the item itself when storage refuses it within the port's
    /// slot range, otherwise null. It also returns null when there is no storage.
    /// </summary>
    public virtual ItemInstance AcceptItem(ResourcePortData portData, ItemInstance item)
    {
        if (Storage != null && !Storage.GiveItemServer(item, portData.MinItemSlot, portData.MaxItemSlot))
        {
            return item;
        }
        return null;
    }

    public virtual float AcceptLiquid(ResourcePortData portData, LiquidPacket packet)
    {
        if (Stats == null)
        {
            Debug.Log("Stats is null");
        }

        var effect = Stats.GetFluidEffect(packet.Type);
        if (effect == null)
            return 0.0f;

        // Clamps to the effect's maximum and returns the amount actually added. For example, with
        // value 8, max 10 and a packet of 5, it adds and returns 2.
        if (effect.GetValue() + packet.Amount > effect.GetMaxValue())
        {
            float amount = effect.GetMaxValue() - effect.GetValue();
            effect.AddValue(amount);
            return amount;
        }

        effect.AddValue(packet.Amount);
        return packet.Amount;
    }

    public virtual LiquidPacket GetLiquidPacket(ResourcePortData portData)
    {
        return null;
    }

    public virtual void RemoveLiquidPacket(ResourcePortData portData, LiquidPacket packet)
    {

    }

    public void Initialize()
    {
        // Asks the server to run RequestInit, which pushes fresh machine and storage state.
        RPC("RequestInit", uLink.RPCMode.Server);
    }

    [uLink.RPC]
    public void RequestInit(uLink.NetworkMessageInfo info)
    {
        // Validate any local info
        InvalidateServer();

        if (Storage != null)
        {
            Storage.Invalidate(false);
        }
    }

    // Requires a server call to do any validation for the UI
    public virtual void InvalidateServer()
    {
    }

    public abstract void SetPoweredClient(bool powered);

    public abstract void SetPoweredServer(bool powered);

    protected virtual bool HasAuthority(uLink.NetworkPlayer player)
    {
        // Dead players are refused first and the network owner is allowed next. Anyone else needs
        // the usable's permission for their interaction.
        var go = GameManagerUtilities.GetPlayerEntity(player);
        var playerStats = go.GetComponent<PlayerStatManager>();

        if (playerStats.Dead)
            return false;

        if (networkView.owner == player)
            return true;

        if (Usable == null)
        {
            Debug.LogError("User trying to get permissions on storage without usable");
            return false;
        }

        return Usable.IsAllowed(playerStats.InteractServer);
    }

    public abstract VoidEventHandler Invalidated { get; set; }

    public void Serialize(uLink.BitStream stream)
    {
        // The power flag is the only field written here. DeSerialize reads it back in the same
        // order and applies it through SetPoweredServer.
        stream.WriteBoolean(GetPowered());
    }

    public void DeSerialize(uLink.BitStream stream, String legacyClass = "")
    {
        SetPoweredServer(stream.ReadBoolean());
    }
}
