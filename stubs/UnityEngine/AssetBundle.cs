// Stand-in for the Unity engine: AssetBundle, AssetBundleRequest and AssetBundleManifest.
// A bundle here is a zip archive whose entries are asset files, read as Resources reads its folder (text files
// give TextAssets, other known kinds blank placeholders). A manifest bundle holds an entry named AssetBundleManifest
// (any extension) of plain lines "<bundle name> <32 hex digit hash>". A ".asset" entry is a script-defined asset:
// JSON naming its class ("m_Script") and setting its public fields; a field holding an engine object names another
// entry of the bundle (a Spine SkeletonDataAsset: { "m_Script": "Spine.Unity.SkeletonDataAsset", "skeletonJSON": "Chest" }).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class AssetBundleRequest : AsyncOperation
    {
        internal Object m_pAsset;

        public Object asset
        {
            get { return m_pAsset; }
        }
    }

    public class AssetBundleManifest : Object
    {
        private readonly Dictionary<string, Hash128> m_dct_strBundle_to_Hash = new Dictionary<string, Hash128>();

        internal AssetBundleManifest(string strText)
        {
            foreach (string strLine in strText.Split('\n'))
            {
                string[] ary_strParts = strLine.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (ary_strParts.Length >= 2 && !ary_strParts[0].StartsWith("#"))
                    m_dct_strBundle_to_Hash[ary_strParts[0]] = Hash128.Parse(ary_strParts[1]);
            }
        }

        /// <summary>The listed hash of a bundle; an invalid hash for a bundle not listed.</summary>
        public Hash128 GetAssetBundleHash(string assetBundleName)
        {
            Hash128 hash;
            return m_dct_strBundle_to_Hash.TryGetValue(assetBundleName, out hash) ? hash : new Hash128();
        }
    }

    public class AssetBundle : Object
    {
        private readonly Dictionary<string, byte[]> m_dct_strEntry_to_ary_byData = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

        private AssetBundle()
        {
        }

        /// <summary>A bundle from the bytes of a zip archive; null when the bytes are not one.</summary>
        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            try
            {
                AssetBundle pBundle = new AssetBundle();
                using (ZipArchive pArchive = new ZipArchive(new MemoryStream(binary), ZipArchiveMode.Read))
                {
                    foreach (ZipArchiveEntry pEntry in pArchive.Entries)
                    {
                        if (pEntry.Name.Length == 0)
                            continue;
                        using (Stream pStream = pEntry.Open())
                        using (MemoryStream pCopy = new MemoryStream())
                        {
                            pStream.CopyTo(pCopy);
                            pBundle.m_dct_strEntry_to_ary_byData[pEntry.FullName.Replace('\\', '/')] = pCopy.ToArray();
                        }
                    }
                }
                return pBundle;
            }
            catch (InvalidDataException)
            {
                Debug.LogError("Failed to decompress data for the AssetBundle 'Memory'.");
                return null;
            }
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return (T)LoadAsset(name, typeof(T));
        }

        /// <summary>The asset whose entry has that name or path (extension optional), if of the type.</summary>
        public Object LoadAsset(string name, Type type)
        {
            string strWanted = name.Replace('\\', '/');
            foreach (KeyValuePair<string, byte[]> pEntry in m_dct_strEntry_to_ary_byData)
            {
                string strWithoutExtension = pEntry.Key.Substring(0, pEntry.Key.Length - Path.GetExtension(pEntry.Key).Length);
                bool bMatch = string.Equals(pEntry.Key, strWanted, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(strWithoutExtension, strWanted, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(Path.GetFileNameWithoutExtension(pEntry.Key), strWanted, StringComparison.OrdinalIgnoreCase);
                if (!bMatch)
                    continue;
                Object pAsset;
                if (Path.GetFileNameWithoutExtension(pEntry.Key) == "AssetBundleManifest")
                    pAsset = new AssetBundleManifest(System.Text.Encoding.UTF8.GetString(pEntry.Value));
                else if (string.Equals(Path.GetExtension(pEntry.Key), ".asset", StringComparison.OrdinalIgnoreCase))
                    pAsset = LoadScriptableObject(pEntry.Value);
                else
                    pAsset = Resources.AssetFromBytes(pEntry.Key, pEntry.Value);
                if (pAsset != null && type.IsInstanceOfType(pAsset))
                {
                    pAsset.name = Path.GetFileNameWithoutExtension(pEntry.Key);
                    return pAsset;
                }
            }
            return null;
        }

        // The script-defined asset an entry describes; null, with an error, when its class is not loaded.
        private Object LoadScriptableObject(byte[] ary_byData)
        {
            using (JsonDocument pDoc = JsonDocument.Parse(ary_byData))
            {
                string strScript = pDoc.RootElement.GetProperty("m_Script").GetString();
                Type pType = null;
                foreach (Assembly pAssembly in AppDomain.CurrentDomain.GetAssemblies())
                    pType = pType ?? pAssembly.GetType(strScript);
                if (pType == null || !typeof(ScriptableObject).IsAssignableFrom(pType))
                {
                    Debug.LogError("The referenced script (" + strScript + ") of the asset is missing.");
                    return null;
                }
                Object pAsset = (Object)Activator.CreateInstance(pType, true);
                foreach (JsonProperty pProperty in pDoc.RootElement.EnumerateObject())
                {
                    FieldInfo pField = pType.GetField(pProperty.Name);
                    if (pField == null)
                        continue;
                    pField.SetValue(pAsset, typeof(Object).IsAssignableFrom(pField.FieldType)
                        ? LoadAsset(pProperty.Value.GetString(), pField.FieldType)
                        : pProperty.Value.Deserialize(pField.FieldType));
                }
                return pAsset;
            }
        }

        /// <summary>Loads at once; the request is done when returned.</summary>
        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
        {
            AssetBundleRequest pRequest = new AssetBundleRequest();
            pRequest.m_pAsset = LoadAsset(name, typeof(T));
            pRequest.Complete();
            return pRequest;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            m_dct_strEntry_to_ary_byData.Clear();
            m_bDestroyed = true;
        }
    }
}
