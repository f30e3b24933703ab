/*
 * Switches a vehicle between two sets of game objects under a shared cost budget. Update caches
 * the world position each frame, and GetPriority turns it into a squared distance. SetLOD takes
 * the budget already spent and the vehicle's place in a queue, picks high or low detail, and
 * returns the cost it used.
 */
using UnityEngine;

public class SimpleVehicleLOD : RefTrackedBehavior<SimpleVehicleLOD>, IPriorityLOD
{
	public GameObject[] HighLOD;
	public GameObject[] LowLOD;
	public int HighLODCost = 10;
	public int LowLODCost = 1;

	private Vector3 _position;
	private bool _isHigh;
	private bool _initialised;

	public void Update()
	{
		_position = transform.position;
	}

	public int GetPriority(Vector3 relativePosition)
	{
		// Returns the squared distance truncated to int, so no square root is taken.
		return (int)(_position - relativePosition).sqrMagnitude;
	}

	public int SetLOD(int budgetSpent, int totalBudget, float highLODRatio, int queueIndex, int queueSize)
	{
		// High detail is kept if its cost still fits the budget, or if the vehicle is in the first
		// highLODRatio share of the queue. For example, a ratio of 0.25 with a queue of 8 keeps
		// indexes 0 and 1 high.
		bool high = budgetSpent + HighLODCost <= totalBudget || queueIndex < highLODRatio * queueSize;
		// _initialised forces the first call to set both arrays, even when the choice matches the
		// default false.
		if (!_initialised || high != _isHigh)
		{
			_initialised = true;
			_isHigh = high;
			SetActive(HighLOD, high);
			SetActive(LowLOD, !high);
		}
		return high ? HighLODCost : LowLODCost;
	}

	private static void SetActive(GameObject[] objects, bool active)
	{
		if (objects == null)
		{
			return;
		}

		for (int i = 0; i < objects.Length; i++)
		{
			if (objects[i] != null)
			{
				objects[i].SetActive(active);
			}
		}
	}
}
