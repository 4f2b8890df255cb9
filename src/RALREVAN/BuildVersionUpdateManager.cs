/*
 * Checks a remote server for a newer build and calls one of two callbacks, one for an optional
 * update and one for a required update. CheckForUpdates stores the callbacks and starts a single
 * tracked coroutine, cancelling any check already running. The coroutine downloads two files in
 * turn, waits for the store region, picks that region's version entry, and compares versions after
 * stripping the dots. Debug options can force either callback without any download.
 */
using RALREVAN.Util;
using System;
using System.Collections.Generic;
using UnityEngine;
using static RALREVAN.GameLogic;

namespace RALREVAN
{
    public class BuildVersionUpdateManager : GameComponent
    {
        /// <summary>
        /// Deserialized from the downloaded version text; BuildVersions is keyed by store region,
        /// with a "DefaultRegion" entry used as the fallback.
        /// </summary>
        public class JSON_Config : JSON_Base
        {
            public class JSON_VersionInfo
            {
                public string LatestVersion;
                public string OldestCompatibleVersion;
            }

            public Dictionary<string, JSON_VersionInfo> BuildVersions;
        }

        #region Fields
        private static BuildVersionUpdateManager s_instance = null;
        private Action<PromptForUpdateContext> m_fnRequiredUpdate;
        private Action m_fnOptionalUpdate;
        #endregion //Fields
        #region Constructors
        public BuildVersionUpdateManager()
            : base()
        {
            s_instance = this;
        }

        #endregion //Constructors
        #region Destructors
        ~BuildVersionUpdateManager()
        {
            if (ReferenceEquals(s_instance, this))
            {
                s_instance = null;
            }
        }

        #endregion //Destructors
        #region Properties
        public static BuildVersionUpdateManager Get
        {
            get
            {
                return s_instance;
            }
        }

        #endregion //Properties
        #region Functions
        #region Interface
        public void CheckForUpdates(Action<PromptForUpdateContext> fnRequiredUpdate, Action fnOptionalUpdate)
        {
            StopAllTrackedCoroutines();
            m_fnRequiredUpdate = fnRequiredUpdate;
            m_fnOptionalUpdate = fnOptionalUpdate;
            RALREVANEngine.Get.StartCoroutine(TrackCoroutine(CheckForUpdatesImpl()));
        }

        public void Shutdown()
        {
            StopAllTrackedCoroutines();
        }
        #endregion //Interface
        #region Helpers
        private System.Collections.IEnumerator CheckForUpdatesImpl()
        {
            // Both paths are relative to the input-file base URL and are placed under "Android/".
            string strVersionVersionPath = "BuildVersionUpdatesVersion.txt";
            string strVersionPath = "BuildVersionUpdates.txt";
            strVersionVersionPath = "Android/" + strVersionVersionPath;
            strVersionPath = "Android/" + strVersionPath;

            if (DebugOptions.Get.PromptForRequiredUpdate)
            {
                m_fnRequiredUpdate(PromptForUpdateContext.ServerForced_Hard);
                yield break;
            }
            else if (DebugOptions.Get.PromptForOptionalUpdate)
            {
                m_fnOptionalUpdate();
                yield break;
            }

            // The first download only has to succeed; its text is not read, and an error ends the
            // check without calling either callback.
            WWW www = new WWW(InputFileManager.Get.GetBaseURL_InputFiles() + strVersionVersionPath);
            yield return www;
            if (www.error != null)
            {
                yield break;
            }

            www = new WWW(InputFileManager.Get.GetBaseURL_InputFiles() + strVersionPath);
            yield return www;
            if (www.error != null)
            {
                yield break;
            }

            // Waits one frame at a time until the store region is known, since the version entry
            // is chosen by region.
            while (MTXManager.Get.StoreRegion == null)
            {
                yield return CoroutineCaches.NextFrame;
            }
            string strRegion = MTXManager.Get.StoreRegion;
            JSON_Config jConfig = JSON.DeserializeString<JSON_Config>(www.text);
            JSON_Config.JSON_VersionInfo jVersionInfo = jConfig.BuildVersions.TryGetValueOrReturnDefault(strRegion);
            if (jVersionInfo == null)
            {
                //Fallback to default
                jVersionInfo = jConfig.BuildVersions.TryGetValueOrReturnDefault("DefaultRegion");
                if (jVersionInfo == null)
                {
                    yield break;
                }
            }
            // Removing the dots turns each version into one number. Example: latest "1.2.5"
            // becomes 125 and oldest "1.2.0" becomes 120. A current build of 122 gets the optional
            // update and 119 gets the required one.
            long iLatestVersion = long.Parse(jVersionInfo.LatestVersion.Replace(".", string.Empty));
            long iOldestCompatibleVersion = long.Parse(jVersionInfo.OldestCompatibleVersion.Replace(".", string.Empty));
            long iCurrentVersion = long.Parse(JSONData.Get.BuildVersion.VersionNumbers.Timestamp.Replace(".", string.Empty));


            // When the current build is equal to or newer than the latest, neither callback is
            // called.
            if (iLatestVersion > iCurrentVersion)
            {
                if (iCurrentVersion >= iOldestCompatibleVersion)
                {
                    //Optional Update
                    m_fnOptionalUpdate?.Invoke();
                }
                else
                {
                    //Required Update
                    m_fnRequiredUpdate?.Invoke(PromptForUpdateContext.ServerForced_Hard);
                }
            }
            yield break;
        }
        #endregion //Helpers
        #endregion //Functions
    }
}
