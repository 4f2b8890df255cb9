// Stand-in for the Unity engine: Resources, reading the files under src/Resources as the engine reads Assets/Resources.
// Text files give TextAssets; images, materials, sounds and the like give blank placeholder assets; no file gives null.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class ResourceRequest : AsyncOperation
    {
        internal Object m_pAsset;

        public Object asset
        {
            get { return m_pAsset; }
        }
    }

    public static class Resources
    {
        private static string s_strRootFolder;
        private static readonly Dictionary<string, Object> s_dct_strKey_to_pAsset = new Dictionary<string, Object>();

        internal static string RootFolder
        {
            get
            {
                if (s_strRootFolder == null)
                    s_strRootFolder = FindDefaultRoot();
                return s_strRootFolder;
            }
        }

        // The nearest src/Resources upward from the current folder or from the program's folder.
        private static string FindDefaultRoot()
        {
            foreach (string strStart in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (DirectoryInfo pDir = new DirectoryInfo(strStart); pDir != null; pDir = pDir.Parent)
                {
                    string strCandidate = Path.Combine(pDir.FullName, "src", "Resources");
                    if (Directory.Exists(strCandidate))
                        return strCandidate;
                }
            }
            return Path.Combine(Directory.GetCurrentDirectory(), "src", "Resources");
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        /// <summary>The asset at path (no extension, relative to the Resources folder) of the type, or null.</summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null)
                return null;
            string strKey = path.Replace('\\', '/').Trim('/') + "|" + systemTypeInstance.FullName;
            Object pAsset;
            if (s_dct_strKey_to_pAsset.TryGetValue(strKey, out pAsset) && pAsset != null)
                return pAsset;
            pAsset = null;
            // Paths are matched without regard to case, as the engine matches them.
            string[] ary_strParts = path.Replace('\\', '/').Trim('/').Split('/');
            string strDirectory = RootFolder;
            for (int i = 0; i < ary_strParts.Length - 1 && strDirectory != null; ++i)
                strDirectory = FindEntry(Directory.Exists(strDirectory) ? Directory.GetDirectories(strDirectory) : new string[0], ary_strParts[i]);
            if (strDirectory != null && Directory.Exists(strDirectory))
            {
                string strBaseName = ary_strParts[ary_strParts.Length - 1];
                string[] ary_strFiles = Directory.GetFiles(strDirectory);
                Array.Sort(ary_strFiles, StringComparer.Ordinal);
                foreach (string strFile in ary_strFiles)
                {
                    if (!string.Equals(Path.GetFileNameWithoutExtension(strFile), strBaseName, StringComparison.OrdinalIgnoreCase))
                        continue;
                    pAsset = LoadFile(strFile, systemTypeInstance);
                    if (pAsset != null)
                        break;
                }
            }
            if (pAsset != null)
                s_dct_strKey_to_pAsset[strKey] = pAsset;
            return pAsset;
        }

        // The entry of that name, the one of exactly that case first.
        private static string FindEntry(string[] ary_strEntries, string strName)
        {
            string strFound = null;
            foreach (string strEntry in ary_strEntries)
            {
                string strEntryName = Path.GetFileName(strEntry);
                if (strEntryName == strName)
                    return strEntry;
                if (strFound == null && string.Equals(strEntryName, strName, StringComparison.OrdinalIgnoreCase))
                    strFound = strEntry;
            }
            return strFound;
        }

        /// <summary>Loads at once; the request is done when returned.</summary>
        public static ResourceRequest LoadAsync(string path)
        {
            ResourceRequest pRequest = new ResourceRequest();
            pRequest.m_pAsset = Load(path);
            pRequest.Complete();
            return pRequest;
        }

        /// <summary>Drops the asset from the loaded set; a later Load reads the file again.</summary>
        public static void UnloadAsset(Object assetToUnload)
        {
            if (ReferenceEquals(assetToUnload, null))
                return;
            foreach (KeyValuePair<string, Object> pPair in new List<KeyValuePair<string, Object>>(s_dct_strKey_to_pAsset))
            {
                if (ReferenceEquals(pPair.Value, assetToUnload))
                    s_dct_strKey_to_pAsset.Remove(pPair.Key);
            }
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation pOperation = new AsyncOperation();
            pOperation.Complete();
            return pOperation;
        }

        // The asset a file gives, if it is of the asked type.
        private static Object LoadFile(string strFile, Type pType)
        {
            Object pAsset = AssetFromBytes(strFile, File.ReadAllBytes(strFile));
            return pAsset != null && pType.IsInstanceOfType(pAsset) ? pAsset : null;
        }

        // The asset that a file's contents give by its extension; null for a kind the engine would not load.
        internal static Object AssetFromBytes(string strFile, byte[] ary_byData)
        {
            string strName = Path.GetFileNameWithoutExtension(strFile);
            Object pAsset;
            switch (Path.GetExtension(strFile).ToLowerInvariant())
            {
                case ".txt":
                case ".json":
                case ".bytes":
                case ".csv":
                case ".xml":
                case ".html":
                case ".htm":
                case ".yaml":
                case ".fnt":
                    pAsset = new TextAsset(ary_byData);
                    break;
                case ".png":
                case ".jpg":
                case ".jpeg":
                case ".tga":
                case ".psd":
                case ".gif":
                case ".bmp":
                    pAsset = Texture2D.FromImageBytes(ary_byData);
                    break;
                case ".mat":
                    pAsset = new Material((Shader)null);
                    break;
                case ".shader":
                    pAsset = Shader.Find(strName);
                    break;
                case ".wav":
                case ".mp3":
                case ".ogg":
                case ".aif":
                case ".aiff":
                    pAsset = new AudioClip();
                    break;
                case ".ttf":
                case ".otf":
                    pAsset = new Font();
                    break;
                case ".prefab":
                    pAsset = HostLoop.CreatePrefab(strName);
                    break;
                default:
                    return null;
            }
            pAsset.name = strName;
            return pAsset;
        }
    }
}
