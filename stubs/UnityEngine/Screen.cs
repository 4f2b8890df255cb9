// Stand-in for the Unity engine: Screen, a fixed-size screen.
namespace UnityEngine
{
    public enum ScreenOrientation
    {
        LandscapeLeft = 3
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString()
        {
            return width + " x " + height + " @ " + refreshRate + "Hz";
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1280 by 720 and the refresh rate at 60 Hz, unlike Unity, which
        /// reports the real display.
        /// </summary>
        private static int s_iWidth = 1280;
        private static int s_iHeight = 720;
        private static ScreenOrientation s_eOrientation = ScreenOrientation.LandscapeLeft;

        public static int width { get { return s_iWidth; } }
        public static int height { get { return s_iHeight; } }

        public static float dpi { get; set; } = 160f;

        public static ScreenOrientation orientation
        {
            get { return s_eOrientation; }
        }

        public static Resolution currentResolution
        {
            get
            {
                Resolution pResolution = new Resolution();
                pResolution.width = s_iWidth;
                pResolution.height = s_iHeight;
                pResolution.refreshRate = 60;
                return pResolution;
            }
        }
    }
}
