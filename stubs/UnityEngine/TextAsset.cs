// Stand-in for the Unity engine: TextAsset, the contents of a text or binary file under Resources.
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private byte[] m_ary_byBytes;

        public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text ?? string.Empty))
        {
        }

        internal TextAsset(byte[] ary_byBytes)
        {
            m_ary_byBytes = ary_byBytes;
        }

        public byte[] bytes
        {
            get { return m_ary_byBytes; }
        }

        /// <summary>The bytes read as UTF-8 (a byte order mark is dropped).</summary>
        public string text
        {
            get
            {
                int iStart = m_ary_byBytes.Length >= 3 && m_ary_byBytes[0] == 0xEF && m_ary_byBytes[1] == 0xBB && m_ary_byBytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_ary_byBytes, iStart, m_ary_byBytes.Length - iStart);
            }
        }

        public override string ToString()
        {
            return text;
        }
    }
}
