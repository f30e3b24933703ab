/*
 * Player spawn point with byte priority from 0 to 255, position, spawn and visibility checks,
 * spawn callback, and marker data.
 */
using UnityEngine;

public interface ISpawnPoint
{
	byte GetSpawnPriority();
	Vector3 GetSpawnPosition();
	bool CanSpawnPlayer(PlayerIdentity identity);
	void OnPlayerSpawned(PlayerIdentity playerIdentity);
	bool IsVisibleTo(PlayerIdentity identity);
	string GetSpawnLabel();
	float GetMarkerPercentage();
	string GetMarkerIconName();
}
