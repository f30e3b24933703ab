/*
 * UnityEvent that carries a selector button's value as an object when the button is pressed.
 */
using UnityEngine.Events;

public class ConstructionSelectorAction : UnityEvent<object>
{
}
