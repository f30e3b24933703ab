// Stand-in for UnityEngine.UI.CanvasScaler (Unity UI, absent here): holds the scale factor.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class CanvasScaler : UIBehaviour
    {
        public float scaleFactor { get; set; } = 1f;
    }
}
