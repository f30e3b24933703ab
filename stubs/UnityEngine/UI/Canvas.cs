// Stand-in for UnityEngine.Canvas (Unity engine, absent here): holds its settings, draws nothing.
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public bool pixelPerfect { get; set; }
        public Camera worldCamera { get; set; }

        public Rect pixelRect
        {
            get { return new Rect(0f, 0f, Screen.width, Screen.height); }
        }
    }
}
