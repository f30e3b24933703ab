/*
 * Re-raises this object's trigger enters as a UnityEvent that other code can subscribe to; the
 * event is created on first access, so the property never returns null.
 */
using UnityEngine;
using UnityEngine.Events;

public class ColliderEvent : UnityEvent<Collider>
{
}

public class OnTriggerEnterProxy : MonoBehaviour
{
    private ColliderEvent _onTriggerEnter;
    
    public ColliderEvent OnTriggerEnterEvent
    {
        get
        {
            if (_onTriggerEnter == null)
            {
                _onTriggerEnter = new ColliderEvent();
            }
            return _onTriggerEnter;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        OnTriggerEnterEvent.Invoke(other);
    }
}
