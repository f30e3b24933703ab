// Stand-in for UnityEngine.CanvasGroup (Unity engine, absent here): holds alpha and interaction flags.
namespace UnityEngine
{
    public sealed class CanvasGroup : Component
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }
}
