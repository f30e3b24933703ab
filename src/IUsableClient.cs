/*
 * Client-side usable object: display data, touch and use start and end, hold mode, close and
 * active check.
 */
using UnityEngine;

public interface IUsableClient
{
	InteractionDisplayData GetDisplayData();

	void StartTouchClient();

	void EndTouchClient();

	void StartUse(WorldItemInteractClient usedBy);

	void EndUse(WorldItemInteractClient usedBy);

	Vector3 GetPosition();

	bool HoldToUse();

	void ClientCloseInteraction();
	bool IsActive();
}
