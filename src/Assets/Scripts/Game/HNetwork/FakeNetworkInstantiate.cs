/*
 * Sends OnNetInstantiate on Start as if the server had network-instantiated this object.
 */
using uLink;
using UnityEngine;
using Assets.Scripts.Core;

public class FakeNetworkInstantiate : HurtMonoBehavior {

	// Use this for initialization
	public void Start ()
	{
	    this.SendMessage("OnNetInstantiate",
	        new NetworkMessageInfo(NetworkPlayer.server, 0, 0, 0, null));
	}

}
