// Stand-in for the Unity engine: Texture and Texture2D, which keep their size and draw nothing.
namespace UnityEngine
{
    public class Texture : Object
    {
        internal int m_iWidth;
        internal int m_iHeight;

        public TextureWrapMode wrapMode;
        public int anisoLevel = 1;

        public virtual int width
        {
            get { return m_iWidth; }
        }

        public virtual int height
        {
            get { return m_iHeight; }
        }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            m_iWidth = width;
            m_iHeight = height;
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height)
        {
        }

        /// <summary>Takes a PNG image (its size is read); false for other data.</summary>
        public bool LoadImage(byte[] data)
        {
            Texture2D pRead = FromImageBytes(data);
            if (pRead.m_iWidth == 0)
                return false;
            m_iWidth = pRead.m_iWidth;
            m_iHeight = pRead.m_iHeight;
            return true;
        }

        // A texture from an image file's bytes: the size comes from a PNG header; the pixels are not decoded.
        internal static Texture2D FromImageBytes(byte[] ary_byData)
        {
            Texture2D pTexture = new Texture2D(0, 0);
            if (ary_byData.Length >= 24 && ary_byData[0] == 0x89 && ary_byData[1] == (byte)'P' && ary_byData[2] == (byte)'N' && ary_byData[3] == (byte)'G')
            {
                pTexture.m_iWidth = (ary_byData[16] << 24) | (ary_byData[17] << 16) | (ary_byData[18] << 8) | ary_byData[19];
                pTexture.m_iHeight = (ary_byData[20] << 24) | (ary_byData[21] << 16) | (ary_byData[22] << 8) | ary_byData[23];
            }
            return pTexture;
        }
    }
}
