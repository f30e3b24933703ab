// Stand-in for UnityEngine.UI.Image (Unity UI, absent here): holds its sprite and fill, draws nothing.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        private float _fillAmount = 1f;

        public Sprite sprite { get; set; }

        public float fillAmount
        {
            get { return _fillAmount; }
            set { _fillAmount = Mathf.Clamp01(value); }
        }

        // Sprites carry no pixel size here, so the rectangle keeps its size.
        public void SetNativeSize()
        {
        }
    }
}
