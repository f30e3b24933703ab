/*
 * Builds and stacks the focused player's stat bars. On every game-state change it destroys the
 * existing bars and unsubscribes from the old stats. On ClientReady it creates one bar per
 * displayable fluid effect and subscribes to the player's events. Each frame it sorts the bars
 * with StatBarComparer, stacks the active ones and places the chat panel after them. Alert events
 * are forwarded to the bar whose effect type matches the event's source.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class StatBarManager : SlowUpdater
{
    private readonly List<StatBar> _bars;

    /// <summary>
    /// Routes events by effect type; it is built with a custom comparer for the enum key.
    /// </summary>
    private readonly Dictionary<EEntityFluidEffectType, StatBar> _barMap;

    public GameObject StatBar;

    public GameObject HealthBarPrefab;

    private EntityStats _stats;

    public bool IsAlertBox;

    public GameObject ChatBarPanel;

    private StatBarComparer _comparer;

    private RectTransform _chatTransform;

    private RectTransform _rectTransform;

    public StatBarManager()
    {
        _bars = new List<StatBar>();
        _barMap = new Dictionary<EEntityFluidEffectType, StatBar>(new EEntityFluidEffectTypeComparer());
        _comparer = new StatBarComparer();
    }

    public void Awake()
    {
        _rectTransform = GetComponent<RectTransform>();
        Singleton<GameManager>.Instance.OnGameStateChange += OnGameStateChange;
        _chatTransform = ChatBarPanel.GetComponent<RectTransform>();
        _chatTransform.anchoredPosition = new Vector2(0f, 0f);
    }

    private void OnGameStateChange(EGameState oldState, EGameState newState)
    {
        // Clearing first means every state change removes the bars, and reaching ClientReady
        // rebuilds them for whichever player is then focused.
        ClearBars();
        if (newState == EGameState.ClientReady)
        {
            _stats = Singleton<GameManager>.Instance.FocusedPlayer.GetComponent<EntityStats>();
            RefreshBars();
        }
    }

    private void ClearBars()
    {
        if (_stats != null)
        {
            _stats.OnEventPublished -= StatsOnEventPublished;
        }
        foreach (var current in _bars)
        {
            Destroy(current.gameObject);
        }
        _bars.Clear();
        _barMap.Clear();
    }

    public override float SlowUpdate(float tickSizes)
    {
        // Returns a constant 40 and does no other work.
        return 40f;
    }

    public void Update()
    {
        InvalidatePanel();
    }

    private void InvalidatePanel()
    {
        _bars.Sort(_comparer);
        // Running y offset: active rows of height 30, 60 and 30 land at 0, 30 and 90, and the chat
        // panel lands at 120. Inactive bars take no space.
        float num = 0f;
        for (int i = 0; i < _bars.Count; i++)
        {
            if (_bars[i].isActiveAndEnabled)
            {
                var statBar = _bars[i];
                statBar.RectTransform.anchoredPosition = new Vector2(0f, num);
                // Width follows the panel; height is the row's minimum height, set by the bar's
                // open or compact state.
                statBar.RectTransform.sizeDelta = new Vector2(_rectTransform.rect.width, statBar.LayoutElement.minHeight);
                num += statBar.LayoutElement.minHeight;
            }
        }
        _chatTransform.anchoredPosition = new Vector2(0f, num);
    }

    private void RefreshBars()
    {
        var fluidEffects = _stats.GetFluidEffects();
        foreach (var current in fluidEffects)
        {
            var entityFluidEffect = current.Value;
            var effectType = entityFluidEffect.GetEffectType();
            var fluidEffectStatBar = entityFluidEffect as IFluidEffectStatBar;
            if (fluidEffectStatBar != null)
            {
                if (fluidEffectStatBar.DoesDisplayStatBar())
                {
                    // Health uses its own prefab; every other effect uses the generic bar prefab.
                    var statBar = UnityEngine.Object.Instantiate(effectType == EEntityFluidEffectType.Health ? HealthBarPrefab : StatBar).GetComponent<StatBar>();
                    statBar.SetBar(fluidEffectStatBar, effectType, IsAlertBox);
                    statBar.transform.SetParent(transform);
                    _bars.Add(statBar);
                    // A second effect of the same type would replace this map entry while both
                    // bars stay in the list.
                    _barMap[effectType] = statBar;
                    // Only the health bar starts active; the others start inactive and marked
                    // stored in DisabledTransformStore.
                    statBar.gameObject.SetActive(effectType == EEntityFluidEffectType.Health);
                    Singleton<DisabledTransformStore>.Instance.SetStored(statBar.transform, !(effectType == EEntityFluidEffectType.Health));
                }
            }
        }
        // Subscribing after the loop means no event is routed while the map is still filling.
        _stats.OnEventPublished += StatsOnEventPublished;
    }

    private void StatsOnEventPublished(EntityEventData eventData, EntityEffectSourceData sourceData = null)
    {
        if (eventData.EventType == EEntityEventType.SetAlertLevel || eventData.EventType == EEntityEventType.AttentionRequired)
        {
            StatBar statBar;
            // Events without source data, or for a type with no bar, are dropped.
            if (sourceData != null && _barMap.TryGetValue(sourceData.LastEffectSource, out statBar))
            {
                statBar.StatsOnEventPublished(eventData, sourceData);
            }
        }
    }
}
