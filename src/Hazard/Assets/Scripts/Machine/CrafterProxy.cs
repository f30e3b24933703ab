/*
 * Client-side mirror of a crafting station. CrafterCommon holds the recipe queue, selected recipe
 * and countdown. CrafterProxy sends user actions to the server by RPC, rebuilds its state from
 * UpdateStateClient and raises Invalidated after each change.
 */
using System.Collections.Generic;
using Assets.Scripts.Core;
using UnityEngine;

/// <summary>
/// What's in common between proxy and actual 
/// </summary>
public abstract class CrafterCommon : HurtMonoBehavior
{
    public bool IsLocal;
    public EWorkbenchRecipeGroup RecipeGroup;
    [System.NonSerialized]
    public List<ushort> ItemQueue; 
    [System.NonSerialized]
    public ushort SelectedRecipeIndex;
    [System.NonSerialized]
    public float TimeTilCompletion;
    [System.NonSerialized]
    public RecipeCollection RecipeDefinitions;

    public float TotalCompletionTime
    {
        get
        {
            // An empty queue gives 0; otherwise this is the craft time of the recipe at the head
            // of the queue.
            if (ItemQueue.Count < 1)
                return 0f;

            return RecipeDefinitions.GetRecipeByIndex(ItemQueue[0]).CraftTime;
        }
    }

    public virtual void Awake()
    {
        ItemQueue = new List<ushort>();
        // RecipeGroup must be set before Awake, since the recipe collection is looked up only
        // here.
        RecipeDefinitions = WorkbenchRecipeBuilder.GetRecipeCollection(RecipeGroup);
    }

    public virtual void OnNetInstantiate()
    {
        ItemQueue.Clear();
        TimeTilCompletion = 0;
    }
}

public class CrafterProxy : CrafterCommon
{
    public VoidEventHandler Invalidated;

    public override void OnNetInstantiate()
    {
        base.OnNetInstantiate();
        Invalidated = null;
    }

    public virtual void Update()
    {
        // Counts down locally between server updates and can end slightly below zero.
        if (TimeTilCompletion > 0)
        {
            TimeTilCompletion -= Time.deltaTime;
        }
    }

    public void ClientRequestUpdate()
    {
        RPC("RPCClientRequestUpdate", uLink.RPCMode.Server);
    }

    public void StartCraftingSelected()
    {
        InvalidateClient();
        RPC("RPCStartCraftingSelected", uLink.RPCMode.Server);
    }

    protected virtual void InvalidateClient()
    {
        if (Invalidated != null)
        {
            Invalidated();
        }
    }

    public void SetRecipeIndex(ushort value)
    {
        SelectedRecipeIndex = value;
        RPC("RPCSetRecipeIndex", uLink.RPCMode.Server, value);
    }

    [uLink.RPC]
    public virtual void UpdateStateClient(uLink.BitStream stream, uLink.NetworkMessageInfo info)
    {
        // The read order is selected index, remaining time, queue count, then one recipe index per
        // queue entry.
        SelectedRecipeIndex = stream.ReadUInt16();
        TimeTilCompletion  = stream.ReadSingle();
        ItemQueue.Clear();
        ushort count = stream.ReadUInt16();
        for (int i = 0; i < count; i++)
        {
            ItemQueue.Add(stream.ReadUInt16());
        }

        InvalidateClient();
    }

    public void ClientCancelItem(int item)
    {
        RPC("RPCCancelItem", uLink.RPCMode.Server, item);
    }
}
