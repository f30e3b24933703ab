// Stand-in for UnityEngine.TextAsset (Unity engine, absent here): the text and bytes of a text file asset.
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private byte[] m_Bytes = new byte[0];

        public TextAsset()
        {
        }

        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(m_Bytes); }
            internal set { m_Bytes = Encoding.UTF8.GetBytes(value ?? ""); }
        }

        public byte[] bytes
        {
            get { return m_Bytes; }
            internal set { m_Bytes = value ?? new byte[0]; }
        }

        public override string ToString()
        {
            return text;
        }
    }
}
