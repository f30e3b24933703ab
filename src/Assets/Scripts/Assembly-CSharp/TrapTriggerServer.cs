/*
 * Forwards a player or four-wheel-vehicle contact to the ITrap found on this object or an
 * ancestor, under the timing and one-shot rules of TrapTriggerCommon.
 */
using UnityEngine;

public class TrapTriggerServer : TrapTriggerCommon
{
	private ITrap _trap;

	private void Awake()
	{
		this._trap = base.transform.GetComponentByInterfaceInAncestors<ITrap>();
		if (this._trap == null)
		{
			Debug.LogError("No ITrap found", this);
		}
	}

	protected override bool Trigger(Collider other)
	{
		PlayerStatManager componentInParent = other.GetComponentInParent<PlayerStatManager>();
		if (componentInParent != null)
		{
			// The collider is handed to the trap, not the component that was found.
			this._trap.TriggerTrap(other);
			return true;
		}
		VehicleController4Wheel componentInParent2 = other.GetComponentInParent<VehicleController4Wheel>();
		if (componentInParent2 != null)
		{
			this._trap.TriggerTrap(other);
			return true;
		}
		return false;
	}
}
