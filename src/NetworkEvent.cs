/*
 * Base for timed events sent over a BitStream: a shared header of ExecuteLate, ExecutionTime and
 * SessionId is written and read in one fixed order, and each subclass then adds its own payload.
 */
using UnityEngine;
using uLink;

public abstract class NetworkEvent
{
    public int ExecutionTime;

    public ENetworkEvent EventType;

    public bool HasExecuted;

    public bool ExecuteLate = true;
    public ENetworkEventRecipients Recipients;

    public byte SessionId;

    protected NetworkEvent()
    {
        
    }

    /// <summary>
    /// The order here must match ReadStream exactly, because the stream carries no field tags.
    /// </summary>
    public void WriteStream(BitStream stream)
    {
        stream.Write<bool>(ExecuteLate);
        stream.Write<int>((ExecutionTime));
        stream.WriteByte((SessionId));
        WriteLocalStream(stream);
    }

    public void ReadStream(BitStream stream)
    {
        ExecuteLate = stream.ReadBoolean();
        ExecutionTime = stream.ReadInt32();
        SessionId = stream.ReadByte();
        ReadLocalStream(stream);
    }



    public abstract void Execute(GameObject target, EEventExecutionSource soruce, ENetworkEventExecutionTiming timing);


    protected abstract void WriteLocalStream(BitStream stream);

    protected abstract void ReadLocalStream(BitStream stream);
}
