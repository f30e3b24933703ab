// Stand-in for small UnityEngine enums of the object model (Unity engine, absent here): SendMessageOptions.
namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }
}
