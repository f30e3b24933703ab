/*
 * Gives a network component lazy access to the NetworkEntityManagerBase on its own GameObject,
 * fetched on first use of networkManager or in OnNetInstantiate, which then runs the NetworkStart
 * hook.
 */
using uLink;
using UnityEngine;

public class NetworkEntityComponentBase : HurtMonoBehavior
{
	private NetworkEntityManagerBase _networkManager;
	protected bool Initialized;


	protected NetworkEntityManagerBase networkManager
	{
		get
		{
			if (!Initialized)
			{
				Initialize();
			}

			return _networkManager;
		}
	}

	public virtual void OnNetInstantiate()
	{
		if (!Initialized)
		{
			Initialize();
		}

		NetworkStart();
	}

	private void Initialize()
	{
		_networkManager = GetComponent<NetworkEntityManagerBase>();

		Initialized = true;
	}


	protected virtual void NetworkStart()
	{
	}
}
