// Stand-in for UnityEngine.TextGenerator (Unity engine, absent here): no glyphs are laid out; best fit keeps the set size.
namespace UnityEngine
{
    public sealed class TextGenerator
    {
        public int fontSizeUsedForBestFit { get; set; }
    }
}
