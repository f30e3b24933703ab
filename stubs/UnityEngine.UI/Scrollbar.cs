// Stand-in for UnityEngine.UI.Scrollbar (Unity UI, absent here): holds its value (0..1) and handle size.
namespace UnityEngine.UI
{
    public class Scrollbar : Selectable
    {
        private float _value;
        private float _size = 0.2f;

        public float value
        {
            get { return _value; }
            set { _value = Mathf.Clamp01(value); }
        }

        public float size
        {
            get { return _size; }
            set { _size = Mathf.Clamp01(value); }
        }
    }
}
