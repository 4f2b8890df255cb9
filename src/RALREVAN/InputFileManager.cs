/*
 * Loads the game's data files at startup and hands each one's text out once. LoadAllFiles first
 * runs AcquireSplitConfig to choose a split configuration, which maps every file key, per region
 * and split number, to a variant string. It then resolves each key to one variant file and stores
 * its text. Packaged variants come from Resources only; the others try the local download cache,
 * then the server, then Resources. Callers later fetch text, CSV or JSON by key, and each fetch
 * removes that text from the table. A FileInfo per key records where its text came from, and the
 * non-standard variant descriptors seen are joined into ABGroupList.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using CharFileDict = System.Collections.Generic.Dictionary<string, string>;
using FileNamesToVariantFileText = System.Collections.Generic.Dictionary<string, string>;
using FileInfoList = System.Collections.Generic.List<RALREVAN.InputFileManager.FileInfo>;
using ABGroups = System.Collections.Generic.HashSet<string>;
using UnityEngine;

namespace RALREVAN
{
	/// <summary>
	/// Abstract, so only a subclass can be created. Its constructor registers it as the shared
	/// instance reached through Get, and the finalizer clears that only if it still points here.
	/// </summary>
	public abstract class InputFileManager : GameComponent
    {
        //============================================================================
        static private InputFileManager s_instance;

		/// <summary>
		/// Sorted, comma-separated list of the non-standard variant descriptors found by
		/// LoadAllFiles, or "Standard" when there are none.
		/// </summary>
		private string m_strABGroupList = "Standard";
        private string m_strServerURL_InputFiles;
        private string m_strResources_InputFiles;
		/// <summary>
		/// Root of the on-device cache under Unity's persistent data path. Downloaded input files
		/// go below it inside the build folder; downloaded split configs go directly in it.
		/// </summary>
		private string m_strDownloaded_InputFiles;
		/// <summary>
		/// Folder named after the build timestamp, ending in a slash, which scopes server and
		/// cached input files to this build.
		/// </summary>
		private string m_strBuildDir;
        private JSON_SplitConfig m_jConfig;
        /// <summary>
        /// File key to text. Entries are removed as they are read, and the dictionary is set to
        /// null once the last one is taken.
        /// </summary>
        private FileNamesToVariantFileText m_dct_strFileKey_to_strFileText = new FileNamesToVariantFileText();
        /// <summary>
        /// One entry per file key in the split config, appended by LoadAllFiles whether or not any
        /// text was found.
        /// </summary>
        private FileInfoList m_lst_AllFileInfo = new FileInfoList();

        //============================================================================
        public InputFileManager()
        {
            s_instance = this;
        }
        //============================================================================
        ~InputFileManager()
        {
            if (s_instance == this)
            {
                s_instance = null;
            }
        }

        //============================================================================
        public static InputFileManager Get
        {
            get
            {
                return s_instance;
            }
        }

        public List <FileInfo> AllFileInfo { get { return m_lst_AllFileInfo; } }

        public string ABGroupList { get { return m_strABGroupList; } }

        //============================================================================
        public IEnumerator LoadAllFiles()
        {
			//Build_?/SplitConfigVersion_Deployed.txt
			m_strBuildDir = "Build_" + JSONData.Get.BuildVersion.VersionNumbers.Timestamp + "/";

            // The base URL and local roots are set before AcquireSplitConfig, which builds its own
            // URLs and paths from them. This step, and the build folder above, need JSONData's
            // build version and server settings to be loaded already.
            m_strServerURL_InputFiles	= GetBaseURL_InputFiles();
			m_strResources_InputFiles	= "InputFiles/";
			m_strDownloaded_InputFiles	= Application.persistentDataPath + "/InputFiles/";

            // Waits until the split config is chosen, because every later step reads m_jConfig.
            yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(AcquireSplitConfig())); 

            HashSet<string> set_strNonStandardVariantStringDescriptors = new HashSet<string>();

            // Reset so that a second run starts with an empty text table.
            m_dct_strFileKey_to_strFileText = new FileNamesToVariantFileText();
			string[] ary_strFileKeys = m_jConfig.GetAllFileKeys();
            int iNumFiles = ary_strFileKeys.Length;
            for (int i = 0; i < iNumFiles; i++)
            {
                string strFileKey = ary_strFileKeys[i];

                FileInfo pFileInfo = new FileInfo();
				m_lst_AllFileInfo.Add(pFileInfo);
                pFileInfo.FileKey = strFileKey;

                // Picks this key's variant from the current split region and split number;
                // GetFileVersionString explains how thresholds are matched.
                pFileInfo.VariantString = m_jConfig.GetFileVersionString(strFileKey, SplitSettings.Get.SplitRegion, SplitSettings.Get.SplitNumber);

                string strFileText = null;

                // The variant file sits in a folder named after the key. For example, key
                // "JSON/Base/IAP.txt" with variant V gives "JSON/Base/IAP/IAP_V.txt". The split
                // uses the first period, so the extension is everything from that period on.
                int iIndexPeriod        = strFileKey.IndexOf('.');
				int iIndexLastSlash     = strFileKey.LastIndexOf('/');
                string strExtensionWithPeriod   = strFileKey.Substring(iIndexPeriod);
                string strFileKeyWithoutExtension   = strFileKey.Substring(0, iIndexPeriod);
				string strFinalDirectory = strFileKeyWithoutExtension.Substring(iIndexLastSlash + 1);

                // The shared builder is cleared before each later reuse below.
                StringBuilder pStringBuilder = RALREVAN.Util.Text.GetSharedStringBuilder();
                string strFilePath = pStringBuilder
					.Append(strFileKeyWithoutExtension)
					.Append("/")
					.Append(strFinalDirectory).Append("_")
					.Append(pFileInfo.VariantString)
					.Append(strExtensionWithPeriod)
					.ToString();

                // The descriptor is the part between the first and last underscores of the variant
                // string: "X_Standard_2" yields "Standard" and "X_A_B_2" yields "A_B". A variant
                // string with fewer than two underscores makes the second Substring call throw.
                string strVariantStringDescriptor = pFileInfo.VariantString;
                strVariantStringDescriptor = strVariantStringDescriptor.Substring(strVariantStringDescriptor.IndexOf('_') + 1);
				int iIndexOfLastUnderscore = strVariantStringDescriptor.LastIndexOf('_');

				strVariantStringDescriptor = strVariantStringDescriptor.Substring(0, iIndexOfLastUnderscore);
                if (strVariantStringDescriptor != "Standard")
                {
                    set_strNonStandardVariantStringDescriptors.Add(strVariantStringDescriptor);
                }

                // Packaged variants ship inside the build and are read only from Resources, with
                // no cache or server lookup.
                if (pFileInfo.VariantString.StartsWith("Packaged"))
                {
                    Util.Text.Clear(pStringBuilder);
                    string strFullPath = pStringBuilder
                        .Append(m_strResources_InputFiles)
                        .Append(strFilePath)
                        .ToString();

                    strFileText = GetFileText_FromResources(strFullPath);

                    pFileInfo.SourceType = FileInfo.t_SourceType.Resources_Packaged;
                    pFileInfo.Path = strFullPath;
                }
                else
                {
                    // Other variants try the build-scoped cache first, so a file downloaded on an
                    // earlier run is not fetched again.
                    Util.Text.Clear(pStringBuilder);
					string strCachedPath = pStringBuilder
                        .Append(m_strDownloaded_InputFiles)
						.Append(m_strBuildDir)
                        .Append(strFilePath)
                        .ToString();

                    strFileText = GetFileText_FromDownloadedData(strCachedPath);

                    if (strFileText != null)
                    {
                        pFileInfo.SourceType = FileInfo.t_SourceType.PreviouslyDownloaded;
						pFileInfo.Path = strCachedPath;
                    }
                    else
                    {
                        Util.Text.Clear(pStringBuilder);
						string strServerPath = pStringBuilder
                            .Append(m_strServerURL_InputFiles)
							.Append(m_strBuildDir)
                            .Append(strFilePath)
                            .ToString();

                        // The download writes its text into this holder and caches the file under
                        // the same relative path the cache lookup above reads.
                        ResponseWithText response = new ResponseWithText();
                        yield return RALREVANEngine.Get.StartCoroutine(
                            TrackCoroutine(DownloadAndCacheFile(strServerPath, m_strDownloaded_InputFiles + m_strBuildDir + strFilePath, response)));

                        if (response.Text != null)
                        {
                            strFileText = response.Text;

                            pFileInfo.SourceType = FileInfo.t_SourceType.DownloadedFromServer;
                            pFileInfo.Path = strServerPath;
                        }
                        else
                        {
                            // When both the cache and the server fail, a copy in Resources is the
                            // last resort.
                            Util.Text.Clear(pStringBuilder);
                            string strResourcesPath = pStringBuilder
                                .Append(m_strResources_InputFiles)
                                .Append(strFilePath)
                                .ToString();

                            strFileText = GetFileText_FromResources(strResourcesPath);

                            if (strFileText != null)
                            {
                                pFileInfo.SourceType = FileInfo.t_SourceType.Resources_DeployTest;
                                pFileInfo.Path = strResourcesPath;
                            }
                        }
                    }
                }

                // Text may be null here if every source failed. The FileInfo then keeps its
                // default source type, which is the first enum value, and a null Path.
                m_dct_strFileKey_to_strFileText.Add(strFileKey, strFileText);
            }

            // For example, descriptors {"B", "A"} become "A,B".
            if (set_strNonStandardVariantStringDescriptors.Count > 0)
            {
                List<string> lst = new List<string>(set_strNonStandardVariantStringDescriptors);
                lst.Sort();
                m_strABGroupList = string.Empty;
                int iCount = lst.Count;
                for (int i = 0; i < iCount; i++)
                {
                    m_strABGroupList += lst[ i ];
                    if (i != iCount - 1)
                    {
                        m_strABGroupList += ",";
                    }
                }
            }
            else
            {
                m_strABGroupList = "Standard";
            }
        }
        //============================================================================
        public string GetFileText(string strFileKey)
        {
            // Like every getter here, this consumes the stored text: it is handed out once and
            // then dropped from the table.
            return GetFileTextFromFileKey(strFileKey);
        }
        /// <summary>
        /// Returns null when the key has no text; otherwise Util.CSV.ParseCSV parses the whole text
        /// into a new dictionary.
        /// </summary>
        public Dictionary<string, List<Dictionary<string, string>>> GetCSVData(string strFileKey)
		{
			string strFileText = GetFileTextFromFileKey(strFileKey);
            if (strFileText == null)
            {
                return null;
            }

			Dictionary<string, List<Dictionary<string, string>>> dct = new Dictionary<string, List<Dictionary<string, string>>>();
			Util.CSV.ParseCSV(strFileText, dct);
			return dct;
		}

        /// <summary>
        /// Same flow as GetCSVData, but passes null for the dictionary and has ParseCSV fill a list
        /// of string lists instead.
        /// </summary>
        public List<List<string>> GetCSVDataByRow(string strFileKey)
        {
			string strFileText = GetFileTextFromFileKey(strFileKey);
            if (strFileText == null)
            {
                return null;
            }

            List<List<string>> list_lst = new List<List<string>>();
            Util.CSV.ParseCSV(strFileText, null, list_lst);
            return list_lst;
        }

		/// <summary>
		/// For types built on Util.JSON_BaseSimple with a parameterless constructor.
		/// PostReadOrganize runs right after deserialization, and any exception reaches the caller.
		/// </summary>
		public T GetJSONData_Simple<T>(string strFileKey) where T : Util.JSON_BaseSimple, new()
		{
            try
            {
                string strFileText = GetFileTextFromFileKey(strFileKey);
                if (strFileText == null)
                {
                    return null;
                }

                T p = Util.JSON.DeserializeStringSimple<T>(strFileText);
                p.PostReadOrganize();
                return p;
            }
			catch (Exception e)
			{
                throw e;
			}
		}

		/// <summary>
		/// Same flow as GetJSONData_Simple, but deserializes Util.JSON_Base types through
		/// Util.JSON.DeserializeString.
		/// </summary>
		public T GetJSONData<T>(string strFileKey) where T : Util.JSON_Base
        {
            try
            {
                string strFileText = GetFileTextFromFileKey(strFileKey);
                if (strFileText == null)
                {
                    return null;
                }

                T p = Util.JSON.DeserializeString<T>(strFileText);
                p.PostReadOrganize();
                return p;
            }
			catch (Exception e)
			{
                throw e;
			}
        }

        //============================================================================
        public virtual string GetBaseURL_InputFiles()
        {
            // Chooses a key into ServerSettings.Servers. With no server instance, the branch name
            // is the key. Otherwise dev, tst and prod map to themselves, and rls is joined with
            // the instance, so rls with 002 gives "rls-002". Any other branch or instance leaves
            // the key null. The method is virtual, so a subclass can supply its own URL.
            string strRequest = null;
            if (JSONData.Get.Server.ServerInstance == null)
            {
                strRequest = JSONData.Get.Server.ServerBranch;
            }
            else
            {
                string strBranch = JSONData.Get.Server.ServerBranch;

                switch (strBranch)
                {
                    case "dev":
                        {
                            strRequest = "dev";
                        }
                        break;

                    case "tst":
                        {
                            strRequest = "tst";
                        }
                        break;

                    case "rls":
                        {
                            string strInstance = JSONData.Get.Server.ServerInstance;
                            switch (strInstance)
                            {
                                case "001":
                                    {
                                        strRequest = "rls-001";
                                    }
                                    break;

                                case "002":
                                    {
                                        strRequest = "rls-002";
                                    }
                                    break;
                            }
                        }
                        break;

                    case "prod":
                        {
                            strRequest = "prod";
                        }
                        break;
                }
            }
                
            return JSONData.Get.ServerSettings.Servers[strRequest].URL;
        }

        /// <summary>
        /// Virtual switch read by AcquireSplitConfig; when it returns false, the packaged split
        /// config is used.
        /// </summary>
        public virtual bool ShouldUseFileVersioning ()
        {
            return JSONData.Get.ServerSettings.UseFileVersioning;
        }
		/// <summary>
		/// Sets m_jConfig from the best split config available. With versioning on, a server
		/// version is accepted only if it is at least the version bundled in Resources. A cached
		/// copy is reused when its recorded version is at least the server's; otherwise the
		/// server's file is downloaded, cached and its version saved. Failing all that, the bundled
		/// Deployed config is used, and last of all the Packaged config, version 1.
		/// </summary>
		private IEnumerator AcquireSplitConfig()
        {
			if (ShouldUseFileVersioning ())
			{
                int iCachedVersion = PersistentDataManager.Get.Data.CurrentInputFileVersionForCurrentBuild;

                //pull the version number of the inputfiles that should be used for this build ("Build_?/SplitConfigVersion_Deployed.txt")
				int iServerVersion_CurrentBuild = -1;
				// Both version files hold a plain integer. -1 stands for "not available", and
				// int.Parse throws on any non-numeric text.
				string strURL = m_strServerURL_InputFiles + m_strBuildDir + "SplitConfigVersion_Deployed.txt";
				
				WWW www = new WWW(strURL);
				yield return www;
				
				if (www.error == null)
				{           
					iServerVersion_CurrentBuild = int.Parse(www.text);
				}

				int iLocalVersion_CurrentBuild = -1;
				string strVersionFile = "InputFiles/SplitConfigVersion_Deployed.txt";
				string strVersionText = GetFileText_FromResources(strVersionFile);

				if (strVersionText != null)
				{
					iLocalVersion_CurrentBuild = int.Parse(strVersionText);
				}

              
                m_jConfig = null;
                // For example, with server 5, local 4 and cached 5, the cached file is read; with
                // cached 3 instead, version 5 is downloaded. Server 3 with local 4 skips the
                // server and falls through to bundled version 4.
                if (iServerVersion_CurrentBuild >= 0 && iServerVersion_CurrentBuild >= iLocalVersion_CurrentBuild)
				{
                    if (iCachedVersion >= iServerVersion_CurrentBuild)
                    {
						// Cached split configs sit directly in the download root, not in the build
						// folder. If the file is missing, StreamReader throws.
						string strFilePath = m_strDownloaded_InputFiles + GetSplitConfigFileName("Downloaded", iCachedVersion);
                        StreamReader sr = new StreamReader(strFilePath);
                        m_jConfig = Util.JSON.DeserializeStringSimple<JSON_SplitConfig>(sr.ReadToEnd());
                        sr.Close();
                    }
                    else
                    {
                        ResponseWithText result = new ResponseWithText();
                        yield return RALREVANEngine.Get.StartCoroutine(TrackCoroutine(DownloadAndCacheFile(
                                m_strServerURL_InputFiles + m_strBuildDir + GetSplitConfigFileName("Deployed", iServerVersion_CurrentBuild),
                            m_strDownloaded_InputFiles + GetSplitConfigFileName("Downloaded", iServerVersion_CurrentBuild),
                            result)));

                        if (result.Text != null)
                        {
                            m_jConfig = Util.JSON.DeserializeStringSimple<JSON_SplitConfig>(result.Text);
                            // Recorded and saved at once, so the next start reads this version
                            // from the cache instead of downloading it again.
                            PersistentDataManager.Get.Data.CurrentInputFileVersionForCurrentBuild = iServerVersion_CurrentBuild;
                            PersistentDataManager.Get.ForceImmediateSave();
						}
                    }
                }

                if (m_jConfig == null && iLocalVersion_CurrentBuild >= 0)
				{
					string strSplitConfigFile = m_strResources_InputFiles + GetSplitConfigFileName("Deployed", iLocalVersion_CurrentBuild);
					string strSplitConfigText = GetFileText_FromResources(strSplitConfigFile);
                    m_jConfig = Util.JSON.DeserializeStringSimple<JSON_SplitConfig>(strSplitConfigText);
				}
			}
        
            // Also reached whenever versioning is off.
            if (m_jConfig == null)
            {
                string strSplitConfigFile = m_strResources_InputFiles + GetSplitConfigFileName("Packaged", 1);
                string strSplitConfigText = GetFileText_FromResources(strSplitConfigFile);
                m_jConfig = Util.JSON.DeserializeStringSimple<JSON_SplitConfig>(strSplitConfigText);
            }
        }

        /// <summary>
        /// Resources.Load takes a path without an extension, so everything from the last period is
        /// cut: "InputFiles/a/b.txt" loads "InputFiles/a/b". A path with no period makes Substring
        /// throw. The asset is unloaded once its text is copied, and the method returns null when
        /// no TextAsset is found.
        /// </summary>
        private string GetFileText_FromResources(string strFilePath) //strPath minus extension
        {
            string strResourcePath = strFilePath.Substring(0, strFilePath.LastIndexOf('.'));
            TextAsset pTextAsset = Resources.Load(strResourcePath) as TextAsset;
            if (pTextAsset != null)
            {
                string strText = pTextAsset.text;
                Resources.UnloadAsset(pTextAsset);

                return strText;
            }

            return null;
        }
		//============================================================================
		private string GetFileText_FromDownloadedData(string strPath)
		{
			// A missing file returns null, which LoadAllFiles treats as a cache miss.
			if (File.Exists(strPath))
			{
                StreamReader sr = new StreamReader(strPath);
				string strText = sr.ReadToEnd();
				sr.Close();

                return strText;
			}
			
			return null;
		}
        //============================================================================
        private string GetFileTextFromFileKey(string strFileKey)
        {
            // Texts are handed out once: the entry is removed after reading, so a repeated request
            // for the same key does not get the text again.
            string strFileText = m_dct_strFileKey_to_strFileText.TryGetValueOrReturnDefault(strFileKey);
            if (strFileText == null)
            {
                return null;
            }

            //No longer need the file contents so free them up for garbage collection.
            m_dct_strFileKey_to_strFileText.Remove(strFileKey);

            if (m_dct_strFileKey_to_strFileText.Count == 0)
            {
                m_dct_strFileKey_to_strFileText = null;
            }

            return strFileText;
        }
        //============================================================================
        private string GetSplitConfigFileName(string strType, int iVersion)
        {
			// The version is padded to three digits, so ("Deployed", 7) gives
			// "SplitConfig_Deployed_007.txt".
			return "SplitConfig_" + strType + "_" + iVersion.ToString("000") + ".txt";
        }

        //============================================================================
        private class ResponseWithText
        {
            /// <summary>
            /// Filled by DownloadAndCacheFile. Iterator methods cannot take ref or out parameters,
            /// so the result comes back through this object; null means the request failed.
            /// </summary>
            public string Text;
        }
        private IEnumerator DownloadAndCacheFile(string strURL, string strDownloadedPath, ResponseWithText response)
        {
			WWW www = new WWW(strURL);
			yield return www;
			
            if (www.error != null)
            {
                response.Text = null;
            }
            else
            {
				response.Text = www.text;

                System.IO.FileInfo file = new System.IO.FileInfo(strDownloadedPath);
                file.Directory.Create();
				File.WriteAllText(file.FullName, www.text);
			}		
		}
        //============================================================================
        class JSON_SplitConfig : Util.JSON_BaseSimple
        {
			/// <summary>
			/// File key to region key to a list of split thresholds, kept in the order they appear
			/// in the JSON.
			/// </summary>
			private Dictionary<string, Dictionary<string, List<JSON_SplitThresholdAndPath>>> m_dct_strFileKey_to_strRegionKey_to_lst_pSplitThresholdAndPath;
            //============================================================================
            public override void Deserialize(SimpleJSON.JSONNode jNode)
            {
                // Expects {"InputFiles": {fileKey: {regionKey: {threshold: variantString}}}}. Each
                // threshold key must parse as an integer, or int.Parse throws.
                SimpleJSON.JSONClass jFileTypeKeys = jNode["InputFiles"].AsObject;
                m_dct_strFileKey_to_strRegionKey_to_lst_pSplitThresholdAndPath = new Dictionary<string, Dictionary<string, List<JSON_SplitThresholdAndPath>>>(jFileTypeKeys.Count);
                foreach (KeyValuePair<string, SimpleJSON.JSONNode> kvp_regionKeysOrDefault in jFileTypeKeys)
                {
					string strFilePathPattern = kvp_regionKeysOrDefault.Key;
					
					Dictionary<string, List<JSON_SplitThresholdAndPath>> dct_strRegion_to_lst_pSplitThresholdAndPath = new Dictionary<string, List<JSON_SplitThresholdAndPath>>();
					m_dct_strFileKey_to_strRegionKey_to_lst_pSplitThresholdAndPath.Add(strFilePathPattern, dct_strRegion_to_lst_pSplitThresholdAndPath);
					
					SimpleJSON.JSONClass jRegionKeys = kvp_regionKeysOrDefault.Value.AsObject;
                    foreach (KeyValuePair<string, SimpleJSON.JSONNode> kvp_SplitVersion in jRegionKeys)
					{
						string strRegionKey = kvp_SplitVersion.Key;
						
						List<JSON_SplitThresholdAndPath> lst_pSplitThresholdAndPath = new List<JSON_SplitThresholdAndPath>();
						dct_strRegion_to_lst_pSplitThresholdAndPath.Add(strRegionKey, lst_pSplitThresholdAndPath);

						SimpleJSON.JSONClass jThresholdPaths = kvp_SplitVersion.Value.AsObject;
                        foreach (KeyValuePair<string, SimpleJSON.JSONNode> kvp_Threshold in jThresholdPaths)
						{
							JSON_SplitThresholdAndPath splitThresholdAndPath = new JSON_SplitThresholdAndPath();
							
							splitThresholdAndPath.SplitThreshold = int.Parse(kvp_Threshold.Key);
							splitThresholdAndPath.FileVersionString = kvp_Threshold.Value;
							
							lst_pSplitThresholdAndPath.Add(splitThresholdAndPath);
						}
					}
				}
			}
			//============================================================================
			public string GetFileVersionString(string strFileKey, string strRegionKey, int iSplitNumber)
			{
                // Falls back to the "DefaultRegion" list when the region has none. The list is
                // scanned from the end, and the first threshold not above the split number wins,
                // so thresholds are expected in ascending order. With {0: A, 50: B}, split 70
                // gives B, 30 gives A and -1 gives null.
                Dictionary<string, List<JSON_SplitThresholdAndPath>> dct_strRegion_to_lst_pSplitThresholdAndPath = m_dct_strFileKey_to_strRegionKey_to_lst_pSplitThresholdAndPath.TryGetValueOrReturnDefault(strFileKey);

                List<JSON_SplitThresholdAndPath> splitVersionList = dct_strRegion_to_lst_pSplitThresholdAndPath.TryGetValueOrReturnDefault(strRegionKey);
				if (splitVersionList == null)
				{
					splitVersionList = dct_strRegion_to_lst_pSplitThresholdAndPath.TryGetValueOrReturnDefault("DefaultRegion");
				}
				
				int iCount = splitVersionList.Count;
				for (int i = iCount - 1; i >= 0; --i)
				{
					if (iSplitNumber >= splitVersionList[i].SplitThreshold)
					{
						return splitVersionList[i].FileVersionString;
					}
				}
				return null;
			}

            public string[] GetAllFileKeys()
            {
                // The keys come from a dictionary, so each file key appears once.
                return m_dct_strFileKey_to_strRegionKey_to_lst_pSplitThresholdAndPath.Keys.ToArray();
            }

            //============================================================================
			private class JSON_SplitThresholdAndPath
			{
				public int SplitThreshold;
				public string FileVersionString;
			}
            //============================================================================
        }

        /// <summary>
        /// Records how one file key was resolved: its variant, which source supplied the text, and
        /// the path or URL it was read from.
        /// </summary>
        public class FileInfo
        {
            public string FileKey;
            public string VariantString;
            public t_SourceType SourceType;
            public string Path;

            public enum t_SourceType
            {
                /// <summary>
                /// Read from Resources because the variant is packaged with the build.
                /// </summary>
                Resources_Packaged,
                /// <summary>
                /// A non-packaged variant found in Resources after both the cache and the server
                /// failed.
                /// </summary>
                Resources_DeployTest,
                /// <summary>
                /// Read from this build's folder in the on-device cache.
                /// </summary>
                PreviouslyDownloaded,
                /// <summary>
                /// Fetched from the server during this run and cached on the device.
                /// </summary>
                DownloadedFromServer,
            }
        }
    }
}
