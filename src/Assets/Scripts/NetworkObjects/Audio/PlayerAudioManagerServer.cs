/*
 * Sends player sound requests from the server. Effect codes go to every other peer as FX. Gunshot
 * and footstep-source groups go only to the owning client as PS and PF, and are skipped when this
 * peer owns the view. All values travel as a single byte.
 */
using UnityEngine;
using uLink;

public class PlayerAudioManagerServer : HurtMonoBehavior
{
    public void FXEventServer(EPlayerEffectEvent code)
    {
        RPC("FX", uLink.RPCMode.Others, (byte)code);
    }

    public void PlayGunshotServer(ESoundGroupType type)
    {
        if (networkView.isMine)
        {
            return;
        }

        RPC("PS", networkView.owner, (byte)type);
    }

    public void PlaySoundServerFootstepSource(ESoundGroupType type)
    {
        if (networkView.isMine)
        {
            return;
        }

        RPC("PF", networkView.owner, (byte)type);
    }
}
