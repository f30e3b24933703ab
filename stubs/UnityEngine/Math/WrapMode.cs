// Stand-in for UnityEngine.WrapMode (Unity engine, absent here): how curves and animations repeat.
namespace UnityEngine
{
    public enum WrapMode
    {
        Once = 1,
        Loop = 2,
        PingPong = 4,
        Default = 0,
        ClampForever = 8,
        Clamp = 1
    }
}
