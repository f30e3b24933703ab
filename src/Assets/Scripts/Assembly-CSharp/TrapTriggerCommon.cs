/*
 * Base for trap triggers. Unity collider callbacks must first pass a grace period and the chosen
 * Enter or Exit mode before reaching DoTrigger. DoTrigger then calls the subclass Trigger at most
 * once until OnEnable re-arms it.
 */
using UnityEngine;

public abstract class TrapTriggerCommon : MonoBehaviour
{
	public enum TriggerType
	{
		Enter,
		Exit
	}

	public TrapTriggerCommon.TriggerType TriggerOn;

	public float InitialWaitTime = 1f;

	protected float _timeAlive;

	private bool _triggered;

	protected abstract bool Trigger(Collider other);

	private void Update()
	{
		this._timeAlive += Time.deltaTime;
	}

	public void OnEnable()
	{
		this._triggered = false;
	}

	protected void OnTriggerExit(Collider other)
	{
		// _timeAlive is summed in Update, so with InitialWaitTime 1 no contact counts during the
		// first second of updates.
		if (this._timeAlive < this.InitialWaitTime)
		{
			return;
		}
		if (this.TriggerOn != TrapTriggerCommon.TriggerType.Exit)
		{
			return;
		}
		this.DoTrigger(other);
	}

	protected void OnTriggerEnter(Collider other)
	{
		if (this._timeAlive < this.InitialWaitTime)
		{
			return;
		}
		if (this.TriggerOn != TrapTriggerCommon.TriggerType.Enter)
		{
			return;
		}
		this.DoTrigger(other);
	}

	private void DoTrigger(Collider other)
	{
		if (this._triggered)
		{
			return;
		}
		// Only a true result latches, so colliders that the subclass ignores leave the trap armed.
		bool flag = this.Trigger(other);
		this._triggered = flag;
	}
}
