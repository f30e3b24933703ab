/*
 * On the server, sends other peers a view rotation to snap to.
 */
using UnityEngine;

public class FPSInputControllerServer : HurtMonoBehavior
{
    public void ResetViewAngleServer(Quaternion rotataion)
    {
        RPC("RPCResetViewAngle", uLink.RPCMode.Others, rotataion);
    }
}
