/*
 * Server-only network test behaviour. Each frame it moves its view into group 1231 and sends one
 * buffered RPC to the other peers once. Whenever TestRPC is set, it also sends an unbuffered
 * timestamp RPC and clears the flag. The two RPC handlers log what the peers receive.
 */
using UnityEngine;

public class NetworkGroupTest : HurtMonoBehavior 
{
    public int Group;

    private bool HasBuffered;
    public bool TestRPC;

	// Use this for initialization
	public new void Start () 
    {
        this.Group = 1231;
	}
	
	// Update is called once per frame
	public new void Update () 
    {
        if (!uLink.Network.isServer)
            return;

        HNetworkManager.Instance.SetObjectGroup(this.networkView, Group);

        if (!HasBuffered)
        {
            this.RPC(nameof(TestBuffered), uLink.RPCMode.OthersBuffered, "Buffering stuff");
            HasBuffered = true;
        }

        if (TestRPC)
        {
            this.RPC(nameof(Test), uLink.RPCMode.Others, Time.time);
            TestRPC = false;
        }

	}

    [uLink.RPC]
    public void Test(float time)
    {
        Debug.Log("Tested " + time);
    }

    [uLink.RPC]
    public void TestBuffered(string value)
    {
        Debug.Log("Tested Buffered " + value + " " + Time.time);
    }
}
