/*
 * Plays a random clip from the OnArmedClip sound group when a player or a four-wheel vehicle
 * touches the trap. It relies on the grace period and one-shot rules of TrapTriggerCommon.
 */
using UnityEngine;

public class TrapTriggerClient : TrapTriggerCommon
{
	private AudioSource _source;

	public ESoundGroupType OnArmedClip;

	private void Awake()
	{
		this._source = base.GetComponent<AudioSource>();
	}

	protected override bool Trigger(Collider other)
	{
		PlayerStatManager componentInParent = other.GetComponentInParent<PlayerStatManager>();
		if (componentInParent != null)
		{
			// Returning true latches the base class, so the sound plays only once until the
			// component is re-enabled.
			this._source.PlayOneShot(Singleton<AudioClipManager>.Instance.GetRandomClipFromGroup(this.OnArmedClip));
			return true;
		}
		VehicleController4Wheel componentInParent2 = other.GetComponentInParent<VehicleController4Wheel>();
		if (componentInParent2 != null)
		{
			this._source.PlayOneShot(Singleton<AudioClipManager>.Instance.GetRandomClipFromGroup(this.OnArmedClip));
			return true;
		}
		return false;
	}
}
