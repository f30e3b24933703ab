/*
 * Non-generic UnityEvent<int> subtype that carries the selected index; Unity needs a concrete type
 * like this to serialize the event.
 */
using UnityEngine.Events;

public class EnumFieldUpdateEvent : UnityEvent<int>
{
}
