/*
 * On the server, watches the machine on the same object, and once that machine has been powered
 * and later loses power, drops any inventory contents and destroys the object over the network.
 * The first tick after NetworkStart is skipped, and after the destroy the update returns a longer
 * delay.
 */
using uLink;
using UnityEngine;

public class DestroyWhenUnpowered : SlowUpdater
{
	private IMachine _machine;		// powersrc
	private bool _firstTick;

	private bool _hasBeenPowered;

	private IStorable _inventory;

	private void Awake()
	{
		_machine = base.gameObject.GetComponentByInterface<IMachine>();
		_inventory = base.gameObject.GetComponentByInterface<IStorable>();
	}

	public override void NetworkStart() {
		_firstTick = false;
		_hasBeenPowered = false;
	}

	public override float SlowUpdate(float tickSizes) {
		if (!_firstTick) {
			_firstTick = true;
			return 0f;
		}

		if (!Network.isServer)
		{
			return 0f;
		}

		if (!_machine.GetPowered())
		{
			if (_hasBeenPowered)
			{
				if (_inventory != null)
				{
					_inventory.DropAll();
				}
				Singleton<HNetworkManager>.Instance.NetDestroy(networkView);
				return 5f;
			}
		}
		else
		{
			_hasBeenPowered = true;
		}

		return 0.01f;
	}
}
