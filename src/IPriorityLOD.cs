/*
 * LOD contract: priority from relative position, and LOD chosen from budget and queue data.
 */
using UnityEngine;

public interface IPriorityLOD
{
	int GetPriority(Vector3 relativePosition);

	int SetLOD(int budgetSpent, int totalBudget, float highLODRatio, int queueIndex, int queueSize);
}
