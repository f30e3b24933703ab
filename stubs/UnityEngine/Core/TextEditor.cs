// Stand-in for UnityEngine.TextEditor (Unity engine, absent here): the copy goes to a process-wide clipboard string.
namespace UnityEngine
{
    public class TextEditor
    {
        public static string clipboard;
        public string text;
        private bool _selected;

        public void SelectAll()
        {
            _selected = true;
        }

        public void Copy()
        {
            if (_selected)
            {
                clipboard = text;
            }
        }
    }
}
