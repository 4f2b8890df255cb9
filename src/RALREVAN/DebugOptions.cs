/*
 * Holds inspector-set debug switches in a scene singleton reached through Get. Most members are
 * plain public fields that other code reads, and this class never acts on them itself. Nested
 * serializable types group related settings: per-device resolution overrides, save-game overrides,
 * extra debug actions, fake Facebook friends, and per-server-call error and timeout toggles.
 * GetSaveGameFile builds a save path under the persistent data directory. OverrideEditorResolution
 * is a coroutine that waits one frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace RALREVAN
{
public sealed class DebugOptions : BaseBehaviour
{
	#region static
	private static DebugOptions s_instance;
	public static DebugOptions Get { get { return s_instance; } }

	/// <summary>
	/// Get is null before Awake and after OnDestroy; with several instances the last one awakened
	/// is returned until any of them is destroyed.
	/// </summary>
	private void Awake()    { s_instance = this; }
	private void OnDestroy(){ s_instance = null; }
	#endregion


	/// <summary>
	/// One named resolution profile. Enabled marks it, with separate player and editor sizes plus
	/// DPI, system memory and a profile name kept alongside; none of these are read in this class.
	/// </summary>
	[Serializable] public class ScreenResolutionOverride
	{
		public string	Name;
		public bool		Enabled;
		public int		Width;
		public int		Height;
		public int		EditorWidth;
		public int		EditorHeight;
		public int		DPI;
		public int		SystemMemory;
		public string	OverrideProfileName;
	}
	public ScreenResolutionOverride[] ScreenResolutionOverrides;
	
	public bool ShowCommandLineAtStartup;
	public bool OfflineMode;
	
	public bool IgnoreSaveSignature;
	
	public int  FrameRateOverride;
	
	public bool EverythingIsFree;
	
	public bool ShowFrameCounter;
	
	/// <summary>
	/// Range limits the inspector slider to 0 to 4; the field starts at 1.
	/// </summary>
	[Range(0.0f, 4.0f)]
	public float GlobalTimeScale = 1.0f;
	
	public string StartupTimeOffset;
	
	public bool  EnableDisconnectOnPause = false;
	
    public string FacebookIDOverride;

    public bool UseMTXManagerForStore;
	
	public bool ForceInvalidIAPReceipt;

	public bool DisableMultithreadedLoading;
	
	public bool WriteToLogFile;

    #region SaveGameOverride
    /// <summary>
    /// Because this is a struct, reading an element from the list yields a copy, so changing an
    /// entry needs it written back by index.
    /// </summary>
    [Serializable] public struct SaveGameOverride
    {
        public string SaveName;
        public string Description;
        public bool Active;
    }
    public List<SaveGameOverride> SaveGameOverrides = new List<SaveGameOverride>();
    #endregion

    public bool UseFileOverride;

    [FilePath]
    public string FileOverride;

	public string FeatureSetOverride;

	public string VersionNumber_SaveGame_PlatformOverride;
	
	/// <summary>
	/// Also a struct held in a list, so edits to an element must be written back by index;
	/// ExtraCount is a long.
	/// </summary>
	[Serializable] public struct DebugActions
	{
		public string ActionContext;
		public long   ExtraCount;
	}
	public bool UseExtraActions;
	public List<DebugActions> ExtraActions = new List<DebugActions>();

	public bool DoubleLocalizedText;

	public int TimeZoneOverride=-99;

	public int SplitNumberOverride = -1;

	public string SplitRegionOverride;

	public string LanguageOverride;
	
	public string AssetBundleServerOverride;
	
	[Serializable] public struct FacebookFriend
	{
		public string FacebookID;
		public string Name;
	}
	public List<FacebookFriend> FacebookFriends = new List<FacebookFriend>();
	
	public bool SuppressVFX;
	
	public bool DisableSave;

	public bool DisableRestoreFromSaveGame;

	public bool DisableAudio;

	public bool DisableAnalyticsLogs;
	
	public bool RunLocalizedTextDiff;

	public float MockDelayForAssetBundleDownloads;
	

	
	#region ActiveLogContexts
	/// <summary>
	/// Initialized inline so the list is non-null on a freshly added component before any inspector
	/// data is saved.
	/// </summary>
	public List<string> ActiveLogContexts = new List<string>();
	#endregion
	
	#region Server Errors
	/// <summary>
	/// Each server call has its own _Error and _Timeout toggle, while the single Timeout_Time value
	/// is shared by all of them. Every flag starts false.
	/// </summary>
	[Serializable] public class _ServerErrors
	{
		public float Timeout_Time;

		public bool GetServerTime_Error;
		public bool GetServerTime_Timeout;

		public bool LoginWithExistingUser_Error;
		public bool LoginWithExistingUser_Timeout;

		public bool LoginWithNewUser_Error;
		public bool LoginWithNewUser_Timeout;

		public bool LoginWithAuthenticator_Error;
		public bool LoginWithAuthenticator_Timeout;

		public bool QueryUser_Error;
		public bool QueryUser_Timeout;

		public bool QueryUsers_Error;
		public bool QueryUsers_Timeout;

		public bool UpdateUser_Error;
		public bool UpdateUser_Timeout;

		public bool AssociateUser_Error;
		public bool AssociateUser_Timeout;

		public bool MigrateExistingToCurrent_Error;
		public bool MigrateExistingToCurrent_Timeout;

		public bool MigrateToExistingAccount_Error;
		public bool MigrateToExistingAccount_Timeout;

		public bool GetSaveGameList_Error;
		public bool GetSaveGameList_Timeout;

		public bool MigrateToSaveGame_Error;
		public bool MigrateToSaveGame_Timeout;

		public bool GetGameState_Error;
		public bool GetGameState_Timeout;

		public bool SetGameState_Error;
		public bool SetGameState_Timeout;

		public bool GetRandomUsers_Error;
		public bool GetRandomUsers_Timeout;

		public bool WatchUserWorld_Error;
		public bool WatchUserWorld_Timeout;

		public bool EndWatchUserWorld_Error;
		public bool EndWatchUserWorld_Timeout;

		public bool WatchUsersStatus_Error;
		public bool WatchUsersStatus_Timeout;

		public bool EndWatchUsersStatus_Error;
		public bool EndWatchUsersStatus_Timeout;

		public bool GetMessages_Error;
		public bool GetMessages_Timeout;

		public bool SendMessage_Error;
		public bool SendMessage_Timeout;

		public bool DeleteMessages_Error;
		public bool DeleteMessages_Timeout;

		public bool GetCurrentUsersScores_Error;
		public bool GetCurrentUsersScores_Timeout;

		public bool GetUserLeaderboard_Error;
		public bool GetUserLeaderboard_Timeout;

		public bool SetUserLeaderboardScore_Error;
		public bool SetUserLeaderboardScore_Timeout;

		public bool GetFavoritesLeaderboard_Error;
		public bool GetFavoritesLeaderboard_Timeout;

		public bool UpdateFriendsLeaderboard_Error;
		public bool UpdateFriendsLeaderboard_Timeout;

		public bool GetFriendsLeaderboard_Error;
		public bool GetFriendsLeaderboard_Timeout;

		public bool GetClanLeaderboard_Error;
		public bool GetClanLeaderboard_Timeout;

		public bool UpdateClanScore_Error;
		public bool UpdateClanScore_Timeout;

		public bool GetSpecificClanScores_Error;
		public bool GetSpecificClanScores_Timeout;

		public bool GetClanChat_Error;
		public bool GetClanChat_Timeout;

		public bool PostClanChat_Error;
		public bool PostClanChat_Timeout;

		public bool AddClanJoinRequest_Error;
		public bool AddClanJoinRequest_Timeout;

		public bool AcceptJoinRequest_Error;
		public bool AcceptJoinRequest_Timeout;

		public bool RejectClanJoinRequest_Error;
		public bool RejectClanJoinRequest_Timeout;

		public bool CancelCurrentUsersClanJoinRequest_Error;
		public bool CancelCurrentUsersClanJoinRequest_Timeout;

		public bool RemoveUserFromClan_Error;
		public bool RemoveUserFromClan_Timeout;

		public bool LeaveClan_Error;
		public bool LeaveClan_Timeout;

		public bool UpdateClanUsersMemberType_Error;
		public bool UpdateClanUsersMemberType_Timeout;

		public bool GetClanUsersList_Error;
		public bool GetClanUsersList_Timeout;

		public bool GetClanJoinRequests_Error;
		public bool GetClanJoinRequests_Timeout;

		public bool GetClans_Error;
		public bool GetClans_Timeout;

		public bool CreateClan_Error;
		public bool CreateClan_Timeout;

		public bool UpdateClanData_Error;
		public bool UpdateClanData_Timeout;

		public bool ExchangeAuthIdsForUserIds_Error;
		public bool ExchangeAuthIdsForUserIds_Timeout;

		public bool VerifyIapReceiptIos_Error;
		public bool VerifyIapReceiptIos_Timeout;

		public bool VerifyIapReceiptAndroid_Error;
		public bool VerifyIapReceiptAndroid_Timeout;
	}
	public bool PromptForRequiredUpdate;
	public bool PromptForOptionalUpdate;
	/// <summary>
	/// Unity's serializer builds this [Serializable] class instance when the component is loaded,
	/// so on a scene object it is normally non-null.
	/// </summary>
	public _ServerErrors ServerErrors;
	#endregion

	

	/// <summary>
	/// Reads none of the overrides in this class and always returns the same path:
	/// persistentDataPath joined to SaveGame.json with a literal forward slash.
	/// </summary>
	public string GetSaveGameFile()
	{
		string strFile = "SaveGame.json";
		return Application.persistentDataPath + "/" + strFile;
	}

	/// <summary>
	/// Static coroutine that finishes after a single yield of CoroutineCaches.NextFrame; it must be
	/// driven by StartCoroutine for that wait to happen.
	/// </summary>
	public static IEnumerator OverrideEditorResolution()
	{
		yield return CoroutineCaches.NextFrame;
	}
}
}
