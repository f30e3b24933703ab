// Stand-in for UnityEngine.ICanvasRaycastFilter (Unity engine, absent here).
namespace UnityEngine
{
    public interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }
}
