/*
 * A UnityEvent carrying one float, used for slider value changes.
 */
using UnityEngine.Events;

public class FloatEvent : UnityEvent<float>
{

}
