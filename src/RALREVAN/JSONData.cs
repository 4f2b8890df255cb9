/*
 * Holds the game's parsed JSON configuration behind a shared instance. Build version, server,
 * server settings and save-game data are read from text assets on InputFiles.Get. They must be
 * loaded before InputFileManager.LoadAllFiles, which reads the build version and server settings.
 * IAP, tuning and audio data are then read through InputFileManager, so those loads must come
 * after LoadAllFiles, and each of those file texts can be taken only once.
 */
using UnityEngine;

using JSON_BO_ClassDescriptions      = System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, string>>>;

namespace RALREVAN
{
    /// <summary>
    /// The constructor registers the instance for Get; the finalizer clears it only when it still
    /// points at this object.
    /// </summary>
    public sealed class JSONData : GameComponent
    {
        //============================================================================
        static private JSONData s_instance;

        //============================================================================
        JSON_BuildVersion m_BuildVersion;
        JSON_SaveGame m_SaveGame;
        JSON_Server m_Server;
        JSON_ServerSettings m_ServerSettings;
        JSON_IAP_Base m_IAP_Base;
        JSON_Tuning_Base m_Tuning_Base;
        JSON_MasterAudio m_MasterAudio;

        //============================================================================
        public JSONData()
        {
            s_instance = this;
        }
        //============================================================================
        ~JSONData()
        {
            if (object.ReferenceEquals(s_instance, this))
                s_instance = null;
        }

        //============================================================================
        public static JSONData Get
        {
            get
            {
                return s_instance;
            }
        }

        //============================================================================
        public JSON_BuildVersion BuildVersion { get { return m_BuildVersion; } }
        public JSON_SaveGame SaveGame { get { return m_SaveGame; } }
        public JSON_Server Server { get { return m_Server; } }
        public JSON_ServerSettings ServerSettings { get { return m_ServerSettings; } }
        public JSON_IAP_Base IAP_Base { get { return m_IAP_Base; } }
        public JSON_Tuning_Base Tuning_Base { get { return m_Tuning_Base; } }
        
        public JSON_MasterAudio MasterAudio { get { return m_MasterAudio; } }
        //============================================================================
        public void LoadSaveGameVersion()
        {
            // Save-game data loads on its own, separately from the other bundled files.
            string strFileText = InputFiles.Get.JSON_SaveGame.text;
            Deserialize_NonVersionable(ref m_SaveGame, strFileText);
        }
        //============================================================================
        public void LoadOtherNonVersionableFiles()
        {
            string strFileText = null;

            // None of these go through the split config, so they are available before any input
            // files are resolved.
            strFileText = InputFiles.Get.JSON_BuildVersion.text;
            Deserialize_NonVersionable(ref m_BuildVersion, strFileText);

            strFileText = InputFiles.Get.JSON_Server.text;
            Deserialize_NonVersionable(ref m_Server, strFileText);
            strFileText = InputFiles.Get.JSON_ServerSettings.text;
            Deserialize_NonVersionable(ref m_ServerSettings, strFileText);
        }
        //============================================================================
        public void LoadAllJSONs(string strLanguage)
        {
            // Either call yields null when the file's text is missing or has already been taken.
            m_IAP_Base = InputFileManager.Get.GetJSONData<JSON_IAP_Base>("JSON/Base/IAP.txt");
            m_Tuning_Base = InputFileManager.Get.GetJSONData<JSON_Tuning_Base>("JSON/Base/Tuning.txt");
        }
        //============================================================================
        public void LoadMasterAudioJSON()
        {
            // Goes through the simple JSON path, so JSON_MasterAudio is built on
            // Util.JSON_BaseSimple.
            m_MasterAudio = InputFileManager.Get.GetJSONData_Simple<JSON_MasterAudio>("JSON/Base/MasterAudio.txt");
        }
        //============================================================================
        public static void Deserialize_NonVersionable<T>(ref T pData, string strFileText) where T : RALREVAN.Util.JSON_Base
        {
            // Writes through ref so that one helper can fill any of the private fields;
            // PostReadOrganize runs right after parsing.
            pData = RALREVAN.Util.JSON.DeserializeString<T>(strFileText);
            pData.PostReadOrganize();
        }
    }
}
