// Stand-in for UnityEngine.CanvasRenderer (Unity engine, absent here): holds the colour and alpha it would draw with.
namespace UnityEngine
{
    public sealed class CanvasRenderer : Component
    {
        private Color _color = Color.white;

        public void SetColor(Color color)
        {
            _color = color;
        }

        public Color GetColor()
        {
            return _color;
        }

        public void SetAlpha(float alpha)
        {
            _color.a = alpha;
        }

        public float GetAlpha()
        {
            return _color.a;
        }
    }
}
