/*
 * Shows one display item per active binary effect type, keyed by EEntityBinaryEffectType in
 * _mapping. AddEffect refreshes the item already assigned to a type, or else takes one from the
 * _cachedDisplayItems queue and instantiates a new one only when that queue is empty. RemoveEffect
 * and Clear return items to the queue, deactivate them and clear them. The bar's own GameObject is
 * shown on every AddEffect and hidden when RemoveEffect empties the mapping. Any game state change
 * clears all items.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BinaryEffectBar : Singleton<BinaryEffectBar>
{
    public GameObject BinaryEffectDisplayPrefab;

    /// <summary>
    /// Inactive items waiting to be reused by AddEffect.
    /// </summary>
    private Queue<BinaryEffectDisplayItem> _cachedDisplayItems;
    /// <summary>
    /// Holds at most one item per effect type.
    /// </summary>
    private Dictionary<EEntityBinaryEffectType, BinaryEffectDisplayItem> _mapping;

    public override void Awake()
    {
        base.Awake();

        this._cachedDisplayItems = new Queue<BinaryEffectDisplayItem>();
        this._mapping = new Dictionary<EEntityBinaryEffectType, BinaryEffectDisplayItem>();

        // The bar starts hidden until the first AddEffect.
        this.gameObject.SetActive(false);
        Singleton<GameManager>.Instance.OnGameStateChange += OnGameStateChange;
    }

    private void OnGameStateChange(EGameState oldState, EGameState newState)
    {
        this.Clear();
    }

    public void Initialise(GameObject player)
    {
    }

    public void AddEffect(BinaryEffectInstance effect)
    {

        // Adding a type that is already present replaces the data on its existing item instead of
        // creating a second item.
        if (this._mapping.ContainsKey(effect.Type))
        {
            this._mapping[effect.Type].SetData(effect);
        }
        else
        {
            BinaryEffectDisplayItem item;

            if (this._cachedDisplayItems.Count > 0)
            {
                item = this._cachedDisplayItems.Dequeue();
            }
            else
            {
                var instance = Instantiate(this.BinaryEffectDisplayPrefab);
                instance.transform.SetParent(this.transform);
                item = instance.GetComponent<BinaryEffectDisplayItem>();
            }

            item.gameObject.SetActive(true);
            this._mapping[effect.Type] = item;
            item.SetData(effect);
        }
        this.gameObject.SetActive(true);
    }

    public void RemoveEffect(EEntityBinaryEffectType removedItem)
    {
        if (!this._mapping.ContainsKey(removedItem))
        {
            Debug.LogError("Tried to remove binary effect but it wasn't there: " + removedItem);
            return;
        }

        var item = this._mapping[removedItem];

        this._mapping.Remove(removedItem);

        // The item is queued for reuse, deactivated and then cleared. Clearing nulls its effect
        // and sets its timer to negative infinity.
        this._cachedDisplayItems.Enqueue(item);
        item.gameObject.SetActive(false);
        item.Clear();

        // Removing the last effect hides the whole bar.
        if (this._mapping.Count == 0)
            this.gameObject.SetActive(false);
    }

    public void Clear()
    {
        // Unlike RemoveEffect, Clear leaves the bar's own active state unchanged.
        foreach (KeyValuePair<EEntityBinaryEffectType, BinaryEffectDisplayItem> entry in this._mapping)
        {
            this._cachedDisplayItems.Enqueue(entry.Value);
            entry.Value.gameObject.SetActive(false);
            entry.Value.Clear();

        }
        this._mapping.Clear();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        this.Clear();
    }
}
