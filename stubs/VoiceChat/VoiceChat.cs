// Stand-in for the voice-chat components (VoiceChatWorker, VoiceChatServer; voice package, absent here): they accept the voice data and play or forward nothing.
using UnityEngine;

public class VoiceChatWorker : MonoBehaviour
{
    public void ReceiveFromServer(uLink.BitStream stream, uLink.NetworkMessageInfo info)
    {
    }
}

public class VoiceChatServer : MonoBehaviour
{
    public void SendToServer(uLink.BitStream stream, uLink.NetworkMessageInfo info)
    {
    }
}
