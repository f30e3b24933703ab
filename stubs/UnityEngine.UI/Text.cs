// Stand-in for UnityEngine.UI.Text (Unity UI, absent here): holds its string and font settings, draws nothing.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        private string _text = "";
        private TextGenerator _generator;

        public virtual string text
        {
            get { return _text; }
            set { _text = value ?? ""; }
        }

        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public HorizontalWrapMode horizontalOverflow { get; set; }
        public bool resizeTextForBestFit { get; set; }
        public int resizeTextMaxSize { get; set; } = 40;

        public TextGenerator cachedTextGenerator
        {
            get
            {
                if (_generator == null)
                {
                    _generator = new TextGenerator();
                }
                // Unity reports the size best fit actually chose; this stub always gives fontSize.
                _generator.fontSizeUsedForBestFit = fontSize;
                return _generator;
            }
        }
    }
}
