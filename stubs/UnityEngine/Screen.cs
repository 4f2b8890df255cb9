// Stand-in for the Unity engine: Screen, a fixed-size screen.
namespace UnityEngine
{
    public enum ScreenOrientation
    {
        Unknown = 0,
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        AutoRotation = 5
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
        private static int s_iWidth = 1280;
        private static int s_iHeight = 720;
        private static ScreenOrientation s_eOrientation = ScreenOrientation.LandscapeLeft;

        public static int width { get { return s_iWidth; } }
        public static int height { get { return s_iHeight; } }

        public static float dpi { get; set; } = 160f;

        public static ScreenOrientation orientation
        {
            get { return s_eOrientation; }
            set
            {
                // Turning between portrait and landscape swaps the two sides.
                bool bWasPortrait = s_iHeight > s_iWidth;
                bool bPortrait = value == ScreenOrientation.Portrait || value == ScreenOrientation.PortraitUpsideDown;
                if (value != ScreenOrientation.AutoRotation && value != ScreenOrientation.Unknown)
                {
                    if (bPortrait != bWasPortrait)
                    {
                        int iSwap = s_iWidth;
                        s_iWidth = s_iHeight;
                        s_iHeight = iSwap;
                    }
                    s_eOrientation = value;
                }
            }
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
