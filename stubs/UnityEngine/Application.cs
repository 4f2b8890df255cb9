// Stand-in for the Unity engine: Application, the app's folders and settings; the host sets the persistent data folder.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        private static string s_strPersistentDataPath = Path.Combine(AppContext.BaseDirectory, "PersistentData");
        private static string s_strDataPath = AppContext.BaseDirectory.TrimEnd('/', '\\');

        /// Folder of the files the app keeps between runs; the host sets it.
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(s_strPersistentDataPath);
                return s_strPersistentDataPath;
            }
            set { s_strPersistentDataPath = value.TrimEnd('/', '\\'); }
        }

        /// Folder of the game data: the program's folder.
        public static string dataPath
        {
            get { return s_strDataPath; }
        }

        public static string streamingAssetsPath
        {
            get { return s_strDataPath + "/StreamingAssets"; }
        }

        public static string bundleIdentifier { get; set; } = string.Empty;

        public static bool isPlaying { get; set; } = true;

        public static int targetFrameRate { get; set; } = -1;

        /// Raised by Quit; the host ends its frame loop.
        public static event Action quitting;

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            if (quitting != null)
            {
                quitting();
            }
        }

        // There is no browser: the address is written to the log.
        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
        }
    }
}
