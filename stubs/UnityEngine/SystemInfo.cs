// Stand-in for the Unity engine: SystemInfo, facts about the machine the game runs on (a desktop without a graphics device).
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum DeviceType
    {
        Desktop = 3
    }

    public static class SystemInfo
    {
        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }

        public static string deviceName { get { return Environment.MachineName; } }

        public static string deviceModel { get { return RuntimeInformation.OSArchitecture + " " + RuntimeInformation.FrameworkDescription; } }

        public static DeviceType deviceType { get { return DeviceType.Desktop; } }

        /// Memory of the machine in megabytes.
        public static int systemMemorySize
        {
            get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
        }

        // No graphics device: nothing is drawn.
        public static int graphicsMemorySize { get { return 0; } }

        public static string graphicsDeviceVersion { get { return "Null"; } }

        /// The formats a desktop reads: uncompressed ones and DXT.
        public static bool SupportsTextureFormat(TextureFormat format)
        {
            switch (format)
            {
                case TextureFormat.Alpha8:
                case TextureFormat.ARGB4444:
                case TextureFormat.RGB24:
                case TextureFormat.RGBA32:
                case TextureFormat.ARGB32:
                case TextureFormat.RGB565:
                case TextureFormat.DXT1:
                case TextureFormat.DXT5:
                    return true;
                default:
                    return false;
            }
        }
    }
}
