/*
 * Server-side usable object: hold mode, touch start and end, permission check and position.
 */
using UnityEngine;

public interface IUsable
{
	bool HoldToUse();

	void StartTouch(WorldItemInteractServer usedBy);

	void EndTouch(WorldItemInteractServer usedBy);

	bool IsAllowed(WorldItemInteractServer player);

	Vector3 GetPosition();
}
