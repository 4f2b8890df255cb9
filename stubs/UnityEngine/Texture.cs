// Stand-in for the Unity engine: Texture and Texture2D, which keep their size and pixels and draw nothing.
using System.IO;

namespace UnityEngine
{
    public class Texture : Object
    {
        internal int m_iWidth;
        internal int m_iHeight;

        public virtual int width
        {
            get { return m_iWidth; }
            set { m_iWidth = value; }
        }

        public virtual int height
        {
            get { return m_iHeight; }
            set { m_iHeight = value; }
        }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            m_iWidth = width;
            m_iHeight = height;
        }

        // A texture read from an image file: the size comes from a PNG header; the pixels are not decoded.
        internal static Texture2D FromImageFile(string strFile)
        {
            Texture2D pTexture = new Texture2D(0, 0);
            byte[] ary_byHeader = new byte[24];
            using (FileStream pStream = File.OpenRead(strFile))
            {
                if (pStream.Read(ary_byHeader, 0, 24) == 24 && ary_byHeader[0] == 0x89 && ary_byHeader[1] == (byte)'P' && ary_byHeader[2] == (byte)'N' && ary_byHeader[3] == (byte)'G')
                {
                    pTexture.m_iWidth = (ary_byHeader[16] << 24) | (ary_byHeader[17] << 16) | (ary_byHeader[18] << 8) | ary_byHeader[19];
                    pTexture.m_iHeight = (ary_byHeader[20] << 24) | (ary_byHeader[21] << 16) | (ary_byHeader[22] << 8) | ary_byHeader[23];
                }
            }
            return pTexture;
        }
    }
}
