/*
 * Singleton that caches the EventSystem on its own GameObject in Awake and enables or disables it,
 * switching UI event processing on or off.
 */
using UnityEngine.EventSystems;

public class EventSystemManager : Singleton<EventSystemManager>
{
    private EventSystem _eventSystem;

    public override void Awake()
    {
        base.Awake();
        _eventSystem = GetComponent<EventSystem>();
    }

    public void SetActive(bool active)
    {
        _eventSystem.enabled = active;
    }
}
