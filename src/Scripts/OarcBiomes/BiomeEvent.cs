/*
 * Non-generic UnityEvent with an IBiomeAffectedObject argument, a form Unity can serialize.
 */
using UnityEngine;
using UnityEngine.Events;

public class BiomeEvent : UnityEvent<IBiomeAffectedObject>
{

}
