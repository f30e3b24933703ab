/// <summary>
/// Callback for published entity events; the source data argument defaults to null when omitted.
/// </summary>
public delegate void EventPublished(EntityEventData eventData, EntityEffectSourceData sourceData = null);
