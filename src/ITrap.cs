/*
 * Trap triggered by a Collider.
 */
using UnityEngine;

public interface ITrap
{
	void TriggerTrap(Collider other);
}
