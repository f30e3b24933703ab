/*
 * Supplies a player wind vector.
 */
using UnityEngine;

public interface IWindContributor
{
	Vector3 GetPlayerWind();
}
